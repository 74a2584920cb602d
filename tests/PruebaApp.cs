using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using StandIn;
using Xamarin.Forms;
using Xunit;

// The app has singletons and one app folder: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalriRio.Tests
{
    /// <summary>
    /// Drives the app as its user and host do: starts MainActivity on the host stand-in with an
    /// emptied app folder, taps through the app's own handlers and answers its dialogs.
    /// </summary>
    public abstract class PruebaApp : IDisposable
    {
        protected static readonly string Carpeta;

        static PruebaApp()
        {
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Path.GetTempPath(), "jalririo-pruebas-" + Environment.ProcessId));
            Carpeta = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            Assembly.Load("JalriRioDroid");
        }

        protected PruebaApp()
        {
            foreach (string dir in Directory.GetDirectories(Carpeta))
                Directory.Delete(dir, true);
            foreach (string archivo in Directory.GetFiles(Carpeta))
                File.Delete(archivo);
            Environment.SetEnvironmentVariable("FENTEVEX_CONTENIDO", null);
            Host.Respuestas.Clear();
            // Each test is the app's own process: its singletons start empty.
            typeof(PagesController).GetField("pController", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(DataParserController).GetField("dParser", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>Nothing the app left uncaught on the main thread, which would crash it on Android.</summary>
        public void Dispose()
        {
            lock (Host.Errores) Assert.Empty(Host.Errores);
        }

        protected static string Ruta(params string[] partes)
        {
            return Path.Combine(new[] { Carpeta }.Concat(partes).ToArray());
        }

        /// <summary>Starts the app with this download allowance in its settings and waits for the start to end.</summary>
        protected static Android.App.Activity Iniciar(double mbDescargas = 0)
        {
            if (!File.Exists(Ruta("Settings.xml")))
                new XDocument(new XElement("Settings", new XElement("MBDescargas", mbDescargas), new XElement("TamTipografia", 1))).Save(Ruta("Settings.xml"));
            var actividad = Host.Iniciar();
            Assert.True(Host.Esperar(() => actividad.IsFinishing || !Host.Cargando()), "la app no terminó de arrancar");
            return actividad;
        }

        protected static bool Esperar(Func<bool> condicion)
        {
            return Host.Esperar(condicion);
        }

        /// <summary>Waits until the page on screen is a T and returns it.</summary>
        protected static T Pagina<T>() where T : Page
        {
            Assert.True(Host.Esperar(() => Host.PaginaVisible is T), "no se mostró " + typeof(T).Name + "; se ve " + Host.Run(() => Host.PaginaVisible.GetType().Name));
            return (T)Host.Run(() => Host.PaginaVisible);
        }

        protected static T Elemento<T>(Element pagina, string nombre)
        {
            return Host.Run(() => pagina.FindByName<T>(nombre));
        }

        protected static bool Dialogo(string texto)
        {
            return Host.Esperar(() => { lock (Host.Dialogos) return Host.Dialogos.Any(d => d.Contains(texto)); });
        }

        protected static void Responder(params object[] respuestas)
        {
            foreach (object r in respuestas)
                Host.Respuestas.Enqueue(r);
        }

        /// <summary>Taps a view through its tap gesture.</summary>
        protected static void Tocar(View vista)
        {
            Host.Run(() => vista.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(vista));
        }

        /// <summary>Taps the first row of the list whose item passes the test; with a navigation, goes back there in the same main-thread call.</summary>
        protected static void Tocar(ListView lista, Func<object, bool> cual, INavigation volverEn = null)
        {
            Assert.True(Host.Esperar(() => lista.ItemsSource != null && lista.ItemsSource.Cast<object>().Any(cual)), "la fila no está en la lista");
            Host.Run(() => { lista.NotifyRowTapped(lista.ItemsSource.Cast<object>().ToList().FindIndex(i => cual(i)), null); volverEn?.PopAsync(); });
        }

        protected static void Tocar(Page pagina, string textoBoton)
        {
            Host.Run(() => ((IMenuItemController)pagina.ToolbarItems.First(t => t.Text == textoBoton)).Activate());
        }

        protected static void Buscar(SearchBar barra, string texto)
        {
            Host.Run(() => { barra.Text = texto; ((ISearchBarController)barra).OnSearchButtonPressed(); });
        }

        /// <summary>Calls one of the page's own handlers, as its XAML or code wires it.</summary>
        protected static void Clic(Page pagina, string manejador)
        {
            MethodInfo metodo = pagina.GetType().GetMethod(manejador, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Host.Run(() => metodo.Invoke(pagina, metodo.GetParameters().Length == 0 ? null : new object[] { pagina, EventArgs.Empty }));
        }

        /// <summary>Points the content server at a copy of its sample content, for a test to change.</summary>
        protected static string CopiarContenido()
        {
            string origen = Path.Combine(AppContext.BaseDirectory, "contenido");
            string copia = Path.Combine(Path.GetTempPath(), "jalririo-contenido-" + Guid.NewGuid().ToString("N"));
            foreach (string archivo in Directory.GetFiles(origen, "*", SearchOption.AllDirectories))
            {
                string destino = Path.Combine(copia, Path.GetRelativePath(origen, archivo));
                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                File.Copy(archivo, destino);
            }
            Environment.SetEnvironmentVariable("FENTEVEX_CONTENIDO", copia);
            return copia;
        }

        /// <summary>From the start menu: Manual, then taps each title in turn (sections, then the article).</summary>
        protected static manualItemPage AbrirArticuloManual(params string[] ruta)
        {
            Tocar(Elemento<View>(Pagina<menuInicioPage>(), "iconMan"));
            var lista = Elemento<ListView>(Pagina<manualesPage>(), "listViewManual");
            foreach (string titulo in ruta)
                Tocar(lista, i => ((Nodo)i).titulo == titulo);
            return Pagina<manualItemPage>();
        }

        protected static T VistaWeb<T>(Page pagina) where T : WebView
        {
            Assert.True(Host.Esperar(() => Elemento<AbsoluteLayout>(pagina, "layout").Children.OfType<T>().Single().IsVisible), "el artículo no se mostró");
            return Host.Run(() => Elemento<AbsoluteLayout>(pagina, "layout").Children.OfType<T>().Single());
        }

        /// <summary>The first element of type T inside the page.</summary>
        protected static T Primero<T>(Element elemento) where T : Element
        {
            return Host.Run(() => dentro(elemento).OfType<T>().First());
        }

        static System.Collections.Generic.IEnumerable<Element> dentro(Element e)
        {
            foreach (Element hijo in ((IElementController)e).LogicalChildren)
            {
                yield return hijo;
                foreach (Element nieto in dentro(hijo))
                    yield return nieto;
            }
        }

        /// <summary>From the start menu: Novedades, which opens the news section on its home.</summary>
        protected static novedadesPage AbrirNovedades()
        {
            Tocar(Elemento<View>(Pagina<menuInicioPage>(), "iconNov"));
            Pagina<novedadesInicioPage>();
            return (novedadesPage)Host.Run(() => Application.Current.MainPage.Navigation.ModalStack.Last());
        }

        /// <summary>From the start menu: Más, answering its action sheet with this option.</summary>
        protected static T AbrirMas<T>(string opcion) where T : Page
        {
            Responder(opcion);
            Tocar(Elemento<View>(Pagina<menuInicioPage>(), "iconMas"));
            return Pagina<T>();
        }

        protected static void Volver()
        {
            Host.Run(() => Application.Current.MainPage.Navigation.PopAsync());
        }

        protected static void VolverAlInicio()
        {
            Host.Run(() => Application.Current.MainPage.Navigation.PopToRootAsync());
        }

        protected static WebViewSource Fuente(WebView vista)
        {
            return Host.Run(() => vista.Source);
        }

        protected static string[] Titulos(ListView lista)
        {
            return Host.Run(() => lista.ItemsSource.Cast<Articulo>().Select(a => a.titulo).ToArray());
        }
    }
}
