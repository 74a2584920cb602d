// Stand-in for the Android host around the app: the main (UI) thread, the activity's life, the pages
// on screen, the dialogs and the renderers. It renders nothing and decides nothing the app decides.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace StandIn
{
    public static class Host
    {
        static readonly BlockingCollection<Action> cola = new BlockingCollection<Action>();
        static readonly Thread hiloPrincipal;
        static readonly object suscriptor = new object();
        static readonly HashSet<Page> enlazadas = new HashSet<Page>();
        static Application aplicacion;

        /// <summary>Answers for the next dialogs: a bool for an alert, a string for an action sheet. Empty: cancel / false.</summary>
        public static readonly ConcurrentQueue<object> Respuestas = new ConcurrentQueue<object>();
        /// <summary>Every dialog shown, as printed.</summary>
        public static readonly List<string> Dialogos = new List<string>();
        /// <summary>Exceptions thrown on the main thread and not caught by the app.</summary>
        public static readonly List<Exception> Errores = new List<Exception>();
        /// <summary>The renderer made for each element with an exported renderer that came on screen.</summary>
        public static readonly Dictionary<Element, IVisualElementRenderer> Renderers = new Dictionary<Element, IVisualElementRenderer>();
        public static global::Android.App.Activity Actividad { get; private set; }

        static Host()
        {
            hiloPrincipal = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new ContextoPrincipal());
                // On Android an uncaught exception on the main thread ends the app; this loop
                // records it in Errores and goes on with the next action.
                foreach (Action accion in cola.GetConsumingEnumerable())
                {
                    try
                    {
                        accion();
                    }
                    catch (Exception e)
                    {
                        lock (Errores) Errores.Add(e);
                        Console.Error.WriteLine("[error] " + e);
                    }
                }
            }) { IsBackground = true, Name = "main" };
            hiloPrincipal.Start();
            // No dialog is shown and nobody taps. The answer is the next bool queued in
            // Respuestas, or false (cancel) when none is queued, and it is logged before the
            // result is set on the main thread.
            MessagingCenter.Subscribe<Page, AlertArguments>(suscriptor, Page.AlertSignalName, (p, a) =>
            {
                bool respuesta = siguiente<bool>(false);
                anotar("[alerta] " + a.Title + ": " + a.Message + " -> " + (respuesta ? a.Accept : a.Cancel));
                Post(() => a.SetResult(respuesta));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(suscriptor, Page.ActionSheetSignalName, (p, a) =>
            {
                string respuesta = siguiente<string>(a.Cancel);
                anotar("[opciones] " + a.Title + ": " + string.Join(", ", a.Buttons) + " -> " + respuesta);
                Post(() => a.SetResult(respuesta));
            });
        }

        class ContextoPrincipal : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { cola.Add(() => d(state)); }
            public override void Send(SendOrPostCallback d, object state) { Run(() => d(state)); }
            public override SynchronizationContext CreateCopy() { return this; }
        }

        public static bool EnHiloPrincipal => Thread.CurrentThread == hiloPrincipal;

        public static void Post(Action accion)
        {
            cola.Add(accion);
        }

        /// <summary>Runs on the main thread and waits for it; an exception comes back to the caller.</summary>
        public static T Run<T>(Func<T> funcion)
        {
            if (EnHiloPrincipal)
                return funcion();
            T resultado = default(T);
            ExceptionDispatchInfo error = null;
            using (var hecho = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { resultado = funcion(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { hecho.Set(); }
                });
                hecho.Wait();
            }
            error?.Throw();
            return resultado;
        }

        public static void Run(Action accion)
        {
            Run(() => { accion(); return true; });
        }

        /// <summary>Polls the condition on the main thread until it holds or the seconds pass.</summary>
        public static bool Esperar(Func<bool> condicion, int segundos = 30)
        {
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            while (!Run(condicion))
            {
                if (DateTime.Now > limite)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Starts the activity the manifest marks as MainLauncher, as Android does.</summary>
        public static global::Android.App.Activity Iniciar()
        {
            // Android takes the launcher activity from the manifest. This picks the first class in
            // any loaded assembly whose ActivityAttribute has MainLauncher true, and it throws if
            // no class has it.
            Type tipo = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<global::Android.App.ActivityAttribute>()?.MainLauncher == true);
            lock (Dialogos) Dialogos.Clear();
            lock (Errores) Errores.Clear();
            Renderers.Clear();
            enlazadas.Clear();
            Run(() =>
            {
                Actividad = (global::Android.App.Activity)Activator.CreateInstance(tipo);
                Actividad.Finished += (s, e) => Console.WriteLine("[actividad] terminada: la app se cerró");
                Actividad.create(null);
            });
            return Actividad;
        }

        public static void Pausar() { Run(() => Actividad.pause()); }
        public static void Reanudar() { Run(() => Actividad.resume()); }

        static T siguiente<T>(T porDefecto)
        {
            object respuesta;
            if (Respuestas.TryPeek(out respuesta) && respuesta is T && Respuestas.TryDequeue(out respuesta))
                return (T)respuesta;
            return porDefecto;
        }

        static void anotar(string linea)
        {
            lock (Dialogos) Dialogos.Add(linea);
            Console.WriteLine(linea);
        }

        // ---- Pages on screen ----

        internal static void Mostrar(Application app)
        {
            aplicacion = app;
            app.ModalPushed += (s, e) =>
            {
                Ocultar(app.MainPage);
                Mostrar(e.Modal);
            };
            app.ModalPopped += (s, e) =>
            {
                Ocultar(e.Modal);
                Mostrar(Raiz());
            };
            Mostrar(app.MainPage);
        }

        static Page Raiz()
        {
            var modales = aplicacion.MainPage.Navigation.ModalStack;
            return modales.Count > 0 ? modales[modales.Count - 1] : aplicacion.MainPage;
        }

        /// <summary>The page the user sees: the top of the modal stack or the main page, down through its navigation and detail.</summary>
        public static Page PaginaVisible => Hoja(Raiz());

        static Page Hoja(Page p)
        {
            if (p is NavigationPage nav && nav.CurrentPage != null)
                return Hoja(nav.CurrentPage);
            if (p is MasterDetailPage md && md.Detail != null)
                return Hoja(md.Detail);
            return p;
        }

        /// <summary>Makes a page that comes on screen platform-enabled down to its visible page, sends it appearing and creates its renderers.</summary>
        static void Mostrar(Page p)
        {
            ((IVisualElementController)p).IsPlatformEnabled = true;
            ((IPageController)p).SendAppearing();
            if (p is NavigationPage nav)
            {
                if (enlazadas.Add(nav))
                {
                    nav.Pushed += (s, e) =>
                    {
                        var pila = nav.Navigation.NavigationStack;
                        if (pila.Count > 1)
                            Ocultar(pila[pila.Count - 2]);
                        Mostrar(e.Page);
                    };
                    nav.Popped += (s, e) =>
                    {
                        Ocultar(e.Page);
                        Mostrar(nav.CurrentPage);
                    };
                }
                Mostrar(nav.CurrentPage);
                return;
            }
            if (p is MasterDetailPage md)
            {
                if (enlazadas.Add(md))
                {
                    md.PropertyChanging += (s, e) => { if (e.PropertyName == "Detail" && md.Detail != null) Ocultar(md.Detail); };
                    md.PropertyChanged += (s, e) => { if (e.PropertyName == "Detail" && md.Detail != null) Mostrar(md.Detail); };
                }
                // The master is only marked platform-enabled: it gets no appearing and no
                // renderers here.
                if (md.Master != null)
                    ((IVisualElementController)md.Master).IsPlatformEnabled = true;
                if (md.Detail != null)
                    Mostrar(md.Detail);
                return;
            }
            crearRenderers(p);
        }

        static void Ocultar(Page p)
        {
            ((IPageController)p).SendDisappearing();
            Page hoja = Hoja(p);
            if (hoja != p)
                Ocultar(p is NavigationPage nav ? nav.CurrentPage : ((MasterDetailPage)p).Detail);
        }

        static Dictionary<Type, Type> exportados;

        static void crearRenderers(Element elemento)
        {
            if (exportados == null)
                exportados = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>())
                    .ToDictionary(a => a.Element, a => a.Renderer);
            Type tipo;
            // Only an element whose exact type has an ExportRenderer gets a renderer;
            // Xamarin.Forms on Android also gives every other element a default renderer.
            if (elemento is VisualElement ve && !Renderers.ContainsKey(elemento) && exportados.TryGetValue(elemento.GetType(), out tipo))
            {
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(tipo);
                Renderers[elemento] = renderer;
                renderer.SetElement(ve);
            }
            foreach (Element hijo in ((IElementController)elemento).LogicalChildren.ToList())
                crearRenderers(hijo);
        }

        // ---- What the screen shows ----

        static IEnumerable<Element> visibles(Element e)
        {
            if (e is VisualElement ve && !ve.IsVisible)
                yield break;
            yield return e;
            foreach (Element hijo in ((IElementController)e).LogicalChildren.ToList())
                foreach (Element v in visibles(hijo))
                    yield return v;
        }

        /// <summary>True while the visible page shows a running activity indicator.</summary>
        public static bool Cargando()
        {
            return visibles(PaginaVisible).OfType<ActivityIndicator>().Any(a => a.IsRunning);
        }

        /// <summary>The visible page's type, title and the texts of its visible labels and buttons.</summary>
        public static string Describir()
        {
            Page p = PaginaVisible;
            var textos = visibles(p).Select(e => (e as Label)?.Text ?? (e as Button)?.Text).Where(t => !string.IsNullOrEmpty(t));
            return p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\"") + ": " + string.Join(" | ", textos);
        }
    }
}
