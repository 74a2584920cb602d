/*
 * Drives the news section opened from the start menu. Its home list and side menu list the
 * companies, and a company page lists its news. A news article is downloaded, recorded and shown
 * in a web view, or opened from the home search. The side menu is the same object when the section
 * is reopened, so the first test checks that a selection then acts only on the new section. The
 * base class's Dispose fails a test if the app left an uncaught main-thread error, which is how a
 * quiet end to an abandoned download is checked.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalriRio.Droid;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace JalriRio.Tests
{
    public class NovedadesTests : PruebaApp
    {
        /// <summary>
        /// Matches a menu item by company name. The entry without a company has a null name and so
        /// matches only a null nombre.
        /// </summary>
        static bool Empresa(object item, string nombre)
        {
            return ((MenuItemEmpresa)item).Empresa?.nombre == nombre;
        }

        [Fact]
        public void LasNovedadesDeUnaEmpresaSeAbrenDesdeElInicioYDesdeElMenu()
        {
            Iniciar(mbDescargas: 50);
            var seccion = AbrirNovedades();
            var menu = seccion.menuPage.Menu;
            // The first entry has no company, followed by the two companies.
            Assert.Equal(new[] { null, "Fentevex Argentina", "Fentevex Uruguay" }, Host.Run(() => menu.ItemsSource.Cast<MenuItemEmpresa>().Select(i => i.Empresa?.nombre).ToArray()));

            Tocar(Primero<ListView>(Pagina<novedadesInicioPage>()), i => Empresa(i, "Fentevex Argentina"));
            var empresa = Pagina<novedadesEmpresaPage>();
            Assert.Equal("Fentevex Argentina", empresa.Title);
            Assert.Equal(new[] { "Nueva línea de envasado", "Certificación ISO 9001 renovada" }, Titulos(Primero<ListView>(empresa)));

            // A news article left while it downloads: its download ends quietly.
            Tocar(Primero<ListView>(empresa), i => ((Novedad)i).id == 102, Host.Run(() => seccion.Detail.Navigation));
            // The file is still expected to appear after the page was left, and the company page
            // is shown again.
            Assert.True(Esperar(() => File.Exists(Ruta("Descargas", "Novedades", "102", "Certificación ISO 9001 renovada"))));
            Pagina<novedadesEmpresaPage>();

            // Choosing a company in the side menu replaces the detail with that company's page.
            Tocar(menu, i => Empresa(i, "Fentevex Uruguay"));
            Assert.True(Esperar(() => Host.PaginaVisible.Title == "Fentevex Uruguay"));
            Assert.Equal(new[] { "Jornada de seguridad e higiene", "Campaña de invierno" }, Titulos(Primero<ListView>(Host.PaginaVisible)));

            // The first entry closes the section.
            Tocar(menu, i => ((MenuItemEmpresa)i).Empresa == null);
            Pagina<menuInicioPage>();

            // Opened again on the same menu, a selection navigates the new section alone.
            var otra = AbrirNovedades();
            // Reopening reuses the same menu object.
            Assert.Same(menu, otra.menuPage.Menu);
            var detalleAnterior = Host.Run(() => seccion.Detail);
            Tocar(menu, i => Empresa(i, "Fentevex Argentina"));
            Assert.True(Esperar(() => Host.PaginaVisible.Title == "Fentevex Argentina"));
            // The first section's detail is unchanged by the selection.
            Assert.Same(detalleAnterior, Host.Run(() => seccion.Detail));
            Tocar(menu, i => ((MenuItemEmpresa)i).Empresa == null);
            Pagina<menuInicioPage>();
        }

        [Fact]
        public void UnaNovedadSeLeeDentroDeLaSeccion()
        {
            Iniciar(mbDescargas: 50);
            AbrirNovedades();
            Tocar(Primero<ListView>(Pagina<novedadesInicioPage>()), i => Empresa(i, "Fentevex Argentina"));

            Tocar(Primero<ListView>(Pagina<novedadesEmpresaPage>()), i => ((Novedad)i).titulo == "Nueva línea de envasado");

            var pagina = Pagina<novedadesItem>();
            var vista = VistaWeb<NovedadItemWebView>(pagina);
            // With the allowance, the article is shown as inline HTML from its download.
            Assert.Contains("envasado", Assert.IsType<HtmlWebViewSource>(Fuente(vista)).Html);
            Assert.True(File.Exists(Ruta("Descargas", "Novedades", "101", "Images", "foto.png")));
            // The article is recorded both as downloaded and as seen, under the news entries.
            Assert.Contains(XDocument.Load(Ruta("Descargados.xml")).Descendants("DescargadosNovedades").Elements("Articulo"), a => (string)a.Element("Id") == "101");
            Assert.Contains(XDocument.Load(Ruta("ArticulosVistos.xml")).Descendants("VistosNovedades").Elements("Articulo"), a => (string)a.Element("Id") == "101");
            Assert.IsType<NovedadItemWebViewRenderer>(Host.Renderers[vista]);
        }

        [Fact]
        public void LaBusquedaDelInicioDeNovedadesAbreUnResultado()
        {
            // Started with the default zero allowance, and the search result is expected to open
            // as a URL source rather than inline HTML.
            Iniciar();
            AbrirNovedades();

            // An upper-case query is expected to find the lower-case title.
            Buscar(Primero<SearchBar>(Pagina<novedadesInicioPage>()), "ENVASADO");

            var buscador = Pagina<buscadorPage>();
            var lista = Elemento<ListView>(buscador, "listViewBuscador");
            // Waits for a non-empty source, since the list may first be filled empty.
            Assert.True(Esperar(() => lista.ItemsSource is System.Collections.IEnumerable items && items.Cast<object>().Any()));
            Assert.Equal(new[] { "Nueva línea de envasado" }, Titulos(lista));
            Tocar(lista, i => true);
            Assert.IsType<UrlWebViewSource>(Fuente(VistaWeb<NovedadItemWebView>(Pagina<novedadesItem>())));
        }
    }
}
