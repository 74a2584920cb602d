// Stand-in for Android.Webkit: a WebView that renders nothing and keeps the settings the app's
// renderers give it.
using System;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        NoCache = 2
    }

    public class WebSettings
    {
        public bool AppCacheEnabled { get; private set; } = true;
        public bool SupportZoom { get; private set; } = true;
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;

        public void SetAppCacheEnabled(bool flag) { AppCacheEnabled = flag; }
        public void SetSupportZoom(bool support) { SupportZoom = support; }
    }

    public class WebView
    {
        public WebView(Android.Content.Context context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public bool CacheCleared { get; private set; }

        /// <summary>
        /// This only records the call in CacheCleared, whereas Android's WebView clears its
        /// resource cache.
        /// </summary>
        public void ClearCache(bool includeDiskFiles)
        {
            CacheCleared = true;
        }
    }
}
