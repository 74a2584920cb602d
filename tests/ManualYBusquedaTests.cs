using System.IO;
using System.Linq;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace JalriRio.Tests
{
    public class ManualYBusquedaTests : PruebaApp
    {
        static string[] Filas(ListView lista)
        {
            // A row reads as its indice, a space and its title, or the bare title when indice is
            // null, as in "2 Gestión de procesos" against "Política de calidad".
            return Host.Run(() => lista.ItemsSource.Cast<Nodo>().Select(n => (n.indice == null ? "" : n.indice + " ") + n.titulo).ToArray());
        }

        [Fact]
        public void LasSeccionesDelManualSeDesplieganYRepliegan()
        {
            Iniciar();
            Tocar(Elemento<View>(Pagina<menuInicioPage>(), "iconMan"));
            var lista = Elemento<ListView>(Pagina<manualesPage>(), "listViewManual");
            Assert.Equal(new[] { "Política de calidad", "2 Gestión de procesos", "3 Mejora continua" }, Filas(lista));

            Tocar(lista, i => ((Nodo)i).titulo == "Gestión de procesos");
            Tocar(lista, i => ((Nodo)i).titulo == "Auditorías");
            // Sections carry an index; opening 2 and then 2.3 inserts each one's children just
            // below it, and closing 2 next removes 2.3's children too.
            Assert.Equal(new[] { "Política de calidad", "2 Gestión de procesos", "Control de documentos", "Equipos de medición", "2.3 Auditorías", "Auditorías internas", "3 Mejora continua" }, Filas(lista));

            Tocar(lista, i => ((Nodo)i).titulo == "Gestión de procesos");
            Assert.Equal(new[] { "Política de calidad", "2 Gestión de procesos", "3 Mejora continua" }, Filas(lista));

            Tocar(lista, i => ((Nodo)i).titulo == "Mejora continua");
            Tocar(lista, i => ((Nodo)i).titulo == "Satisfacción del cliente");
            Assert.Equal("Satisfacción del cliente", Pagina<manualItemPage>().Title);
        }

        static ListView Resultados(buscadorPage pagina)
        {
            var lista = Elemento<ListView>(pagina, "listViewBuscador");
            // Results are complete only once the indicator has stopped and the list has a source.
            Assert.True(Esperar(() => !Elemento<ActivityIndicator>(pagina, "loadIndicator").IsRunning && lista.ItemsSource != null));
            return lista;
        }

        [Fact]
        public void LaBusquedaCubreManualYNovedadesDesdeElInicioYSoloElManualDesdeElManual()
        {
            Iniciar(mbDescargas: 50);
            Tocar(Elemento<View>(Pagina<menuInicioPage>(), "iconBuscar"));
            var buscador = Pagina<buscadorPage>();
            Buscar(Elemento<SearchBar>(buscador, "SBarBuscador"), "envasado");
            Assert.Equal(new[] { "Nueva línea de envasado" }, Titulos(Resultados(buscador)));
            // Left while it downloads, with the news section never opened: the download ends quietly.
            Tocar(Resultados(buscador), i => true, Host.Run(() => Application.Current.MainPage.Navigation));
            // The news download finishes in the background even though its page was left.
            Assert.True(Esperar(() => File.Exists(Ruta("Descargas", "Novedades", "101", "Images", "foto.png"))));
            Pagina<buscadorPage>();
            Buscar(Elemento<SearchBar>(buscador, "SBarBuscador"), "calibración");
            Assert.Equal(new[] { "Equipos de medición" }, Titulos(Resultados(buscador)));
            Tocar(Resultados(buscador), i => true);
            Assert.Equal("Equipos de medición", Pagina<manualItemPage>().Title);
            VolverAlInicio();

            Tocar(Elemento<View>(Pagina<menuInicioPage>(), "iconMan"));
            var manual = Pagina<manualesPage>();
            Clic(manual, "buscarClick");
            Buscar(Elemento<SearchBar>(manual, "SBarManual"), "envasado");
            buscador = Pagina<buscadorPage>();
            // "envasado" matches only a news item, so a manual-only search returns nothing.
            Assert.Empty(Titulos(Resultados(buscador)));
            Assert.Contains("No se encontraron documentos", Host.Describir());
        }
    }
}
