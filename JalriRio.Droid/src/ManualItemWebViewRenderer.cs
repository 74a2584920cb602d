/*
 * Renders ManualItemWebView on Android as a native WebView with all caching off and pinch zoom on
 * but no on-screen zoom buttons; the assembly ExportRenderer attribute registers it.
 */
using Android.Webkit;
using JalriRio.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(JalriRio.ManualItemWebView), typeof(JalriRio.Droid.ManualItemWebViewRenderer))]
namespace JalriRio.Droid
{
    public class ManualItemWebViewRenderer : WebViewRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // Without a native view there are no settings to change.
            if (Control == null) return;

            // Passing true also deletes cached disk files, so pages load fresh.
            Control.ClearCache(true);
            Control.Settings.SetAppCacheEnabled(false);
            Control.Settings.CacheMode = CacheModes.NoCache;
            Control.Settings.SetSupportZoom(true);
            Control.Settings.BuiltInZoomControls = true;
            Control.Settings.DisplayZoomControls = false;
        }
    }
}
