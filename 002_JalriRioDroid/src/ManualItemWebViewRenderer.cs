using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using JalriRio.Droid;
using JalriRio.ListViewItem;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace JalriRio.Droid
{
    /// <summary>
    /// Android renderer for manual pages: every page load skips the WebView cache, and pinch zoom
    /// works without on-screen zoom buttons.
    /// </summary>
    public class ManualItemWebViewRenderer : WebViewRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Control is null until the base class has created the native WebView, so settings can
            // only be applied after it exists.
            if (Control == null) return;

            Control.ClearCache(true);
            Control.Settings.SetAppCacheEnabled(false);
            Control.Settings.CacheMode = CacheModes.NoCache;
            Control.Settings.SetSupportZoom(true);
            Control.Settings.BuiltInZoomControls = true;
            Control.Settings.DisplayZoomControls = false;
        }
    }
}
