// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android.dll): Forms.Init,
// FormsApplicationActivity, WebViewRenderer and ExportRendererAttribute, with the called members only.
// It renders nothing; StandIn.Host does the host's part (main thread, pages on screen, dialogs).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            Element = handler;
            Renderer = target;
        }

        public Type Element { get; }
        public Type Renderer { get; }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new ServiciosPlataforma();
            Device.Info = new InfoDispositivo();
            DependencyService.Register<ISystemResourcesProvider, RecursosSistema>();
        }

        class RecursosSistema : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
        }

        class InfoDispositivo : DeviceInfo
        {
            /// <summary>
            /// Fixed at 1080 by 1920 with scale 3 in this stub, where Xamarin.Forms on Android
            /// reads the device's real display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class TickerQuieto : Ticker
        {
            /// <summary>
            /// Empty here, so the ticker never fires and Forms animations never advance, unlike
            /// Android, where the platform's animation timing drives it.
            /// </summary>
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        class ServiciosPlataforma : IPlatformServices
        {
            public bool IsInvokeRequired => !StandIn.Host.EnHiloPrincipal;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) { StandIn.Host.Post(action); }
            public Ticker CreateTicker() { return new TickerQuieto(); }
            public System.Reflection.Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
            public string GetHash(string input) { return GetMD5Hash(input); }
            public string GetMD5Hash(string input) { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant(); }
            public Color GetNamedColor(string name) { return Color.Default; }
            /// <summary>
            /// Gives a zero size for every view, unlike Xamarin.Forms, which measures the native
            /// control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) { return new SizeRequest(Size.Zero); }
            /// <summary>
            /// Throws in this stub, while Xamarin.Forms fetches the stream over HTTP.
            /// </summary>
            public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) { throw new NotSupportedException(); }
            public IIsolatedStorageFile GetUserStoreForApplication() { throw new NotSupportedException(); }
            /// <summary>
            /// Only prints the URI here, where Xamarin.Forms starts an Android intent to open it.
            /// </summary>
            public void OpenUriAction(Uri uri) { Console.WriteLine("[abrir] " + uri); }
            public void QuitApplication() { ((global::Android.App.Activity)Context).FinishAffinity(); }

            /// <summary>
            /// Android's default text sizes, in scaled units.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Caption: return 12;
                    default: return 16;
                }
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => StandIn.Host.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    /// <summary>
    /// Holds the native web view (Control) of a Xamarin.Forms WebView; it loads nothing.
    /// </summary>
    public class WebViewRenderer : IVisualElementRenderer
    {
        public global::Android.Webkit.WebView Control { get; private set; }
        public WebView Element { get; private set; }

        public void SetElement(VisualElement element)
        {
            WebView anterior = Element;
            Element = (WebView)element;
            OnElementChanged(new ElementChangedEventArgs<WebView>(anterior, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                Control = new global::Android.Webkit.WebView(Forms.Context);
            }
        }
    }

    /// <summary>
    /// Shows the application's pages through StandIn.Host and passes the activity's life to it:
    /// start on LoadApplication, sleep on pause, resume on resume.
    /// </summary>
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        Application application;

        public void LoadApplication(Application application)
        {
            this.application = application;
            StandIn.Host.Mostrar(application);
            application.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            application?.SendResume();
        }
    }
}
