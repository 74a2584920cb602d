/*
 * Renders NovedadItemWebView on Android with the same settings as the manual renderer: caches
 * cleared and disabled, pinch zoom allowed, zoom buttons hidden. It is registered through the
 * assembly ExportRenderer attribute.
 */
using Android.Webkit;
using JalriRio.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(JalriRio.NovedadItemWebView), typeof(JalriRio.Droid.NovedadItemWebViewRenderer))]
namespace JalriRio.Droid
{
    public class NovedadItemWebViewRenderer : WebViewRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // Returns early when no native WebView exists yet.
            if (Control == null) return;

            Control.ClearCache(true);
            Control.Settings.SetAppCacheEnabled(false);
            Control.Settings.CacheMode = CacheModes.NoCache;
            // Built-in zoom keeps pinch gestures while DisplayZoomControls hides the buttons.
            Control.Settings.SetSupportZoom(true);
            Control.Settings.BuiltInZoomControls = true;
            Control.Settings.DisplayZoomControls = false;
        }
    }
}
