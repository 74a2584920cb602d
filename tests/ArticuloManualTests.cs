/*
 * Tests opening one manual article, where the download allowance given at start decides the
 * content source. With zero megabytes the web view gets a URL on the local content server and
 * nothing is saved. With 50 megabytes the article's html and images are stored under
 * Descargas/Manual/<id>, recorded in Descargados.xml and shown from disk. The remaining cases
 * cover the prompt for an outdated copy, the banners shown when server files are missing, adding
 * the article to favourites, and the cache and zoom settings the renderer gives its native web
 * view.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalriRio.Droid;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace JalriRio.Tests
{
    public class ArticuloManualTests : PruebaApp
    {
        static XElement RegistroDescargado(int id)
        {
            // Returns the Articulo under DescargadosManual whose Id text equals the number, or
            // null when none matches, which is how the missing-html case shows article 2 was never
            // recorded.
            return XDocument.Load(Ruta("Descargados.xml")).Descendants("DescargadosManual").Elements("Articulo").FirstOrDefault(a => (string)a.Element("Id") == id.ToString());
        }

        [Fact]
        public void SinEspacioDeDescargaSeLeeEnLinea()
        {
            Iniciar(mbDescargas: 0);

            var pagina = AbrirArticuloManual("Política de calidad");

            var fuente = Fuente(VistaWeb<ManualItemWebView>(pagina)) as UrlWebViewSource;
            Assert.NotNull(fuente);
            Assert.StartsWith("http://127.0.0.1:", fuente.Url);
            // The port varies per run, so only the prefix and the Manual/<id>/<id>.html tail are
            // checked; article 1 gives /Manual/1/1.html.
            Assert.EndsWith("/Manual/1/1.html", fuente.Url);
            // A zero allowance means no local copy, so article 1's folder must not even be
            // created.
            Assert.False(Directory.Exists(Ruta("Descargas", "Manual", "1")));
            // Reading online still records the article in the viewed list.
            Assert.Contains(XDocument.Load(Ruta("ArticulosVistos.xml")).Descendants("VistosManual").Elements("Articulo"), a => (string)a.Element("Id") == "1");
        }

        [Fact]
        public void ConEspacioSeDescargaConSusArchivosYSeLeeDelDisco()
        {
            Iniciar(mbDescargas: 50);

            var pagina = AbrirArticuloManual("Política de calidad");

            var fuente = Fuente(VistaWeb<ManualItemWebView>(pagina)) as HtmlWebViewSource;
            Assert.NotNull(fuente);
            Assert.Contains("Fentevex se compromete", fuente.Html);
            // The base URL is the saved html file itself, named after the title, so relative links
            // such as Images/foto.png resolve to the downloaded copies.
            Assert.Equal("file:///" + Ruta("Descargas", "Manual", "1", "Política de calidad"), fuente.BaseUrl);
            Assert.True(File.Exists(Ruta("Descargas", "Manual", "1", "Images", "foto.png")));
            Assert.NotNull(RegistroDescargado(1));

            // Opened again with the server gone, it comes from disk.
            Environment.SetEnvironmentVariable("FENTEVEX_CONTENIDO", Path.Combine(Path.GetTempPath(), "sin-servidor"));
            Volver();
            Tocar(Elemento<ListView>(Pagina<manualesPage>(), "listViewManual"), i => ((Nodo)i).titulo == "Política de calidad");
            pagina = Pagina<manualItemPage>();
            Assert.IsType<HtmlWebViewSource>(Fuente(VistaWeb<ManualItemWebView>(pagina)));
            // No ERROR dialog shows the second opening was served from disk and needed nothing
            // from the missing content.
            Assert.DoesNotContain(Host.Dialogos, d => d.Contains("ERROR"));
        }

        [Fact]
        public void ElArticuloDesactualizadoOfreceDescargarloDeNuevo()
        {
            Iniciar(mbDescargas: 50);
            var pagina = AbrirArticuloManual("Política de calidad");
            VistaWeb<ManualItemWebView>(pagina);
            var descargados = XDocument.Load(Ruta("Descargados.xml"));
            // Backdating the saved copy makes it older than the server's date, 15/03/2024
            // 09:30:00, which the record takes after the update below.
            descargados.Descendants("FechaAgregado").First().Value = "01/01/2020 00:00:00";
            descargados.Save(Ruta("Descargados.xml"));
            VolverAlInicio();

            // The true answer accepts the ARTICULO DESACTUALIZADO prompt, so the article is
            // fetched again.
            Responder(true);
            pagina = AbrirArticuloManual("Política de calidad");

            Assert.True(Dialogo("ARTICULO DESACTUALIZADO"));
            Assert.True(Dialogo("ARTICULO ACTUALIZADO"));
            Assert.Equal("15/03/2024 09:30:00", RegistroDescargado(1).Element("FechaAgregado").Value);
            Assert.True(File.Exists(Ruta("Descargas", "Manual", "1", "Política de calidad")));
            Assert.IsType<HtmlWebViewSource>(Fuente(VistaWeb<ManualItemWebView>(pagina)));
        }

        [Fact]
        public void LosErroresDeDescargaMuestranSuAviso()
        {
            string contenido = CopiarContenido();
            // From a copy of the content, article 1 loses only an image and article 2 loses its
            // html, giving one partial and one fatal failure.
            File.Delete(Path.Combine(contenido, "Manual", "1", "Images", "foto.png"));
            File.Delete(Path.Combine(contenido, "Manual", "2", "2.html"));
            Iniciar(mbDescargas: 50);

            // A missing image: the article is shown with the partial-error banner.
            var pagina = AbrirArticuloManual("Política de calidad");
            Assert.IsType<HtmlWebViewSource>(Fuente(VistaWeb<ManualItemWebView>(pagina)));
            Assert.True(Esperar(() => Host.Describir().Contains("Error al descargar algunos archivos relacionados")));

            // A missing html: the fatal banner, and nothing is recorded.
            VolverAlInicio();
            pagina = AbrirArticuloManual("Gestión de procesos", "Control de documentos");
            Assert.True(Esperar(() => Host.Describir().Contains("Error al descargar el archivo html")));
            Assert.Null(RegistroDescargado(2));
        }

        [Fact]
        public void ElArticuloSeAgregaAFavoritosDesdeSuPagina()
        {
            Iniciar();
            var pagina = AbrirArticuloManual("Política de calidad");

            Tocar(pagina, "Favorito");

            Assert.True(Dialogo("Favorito agregado"));
            // Exactly one favourite id is stored.
            Assert.Equal(new[] { "1" }, XDocument.Load(Ruta("Favoritos.xml")).Descendants("FavoritosManual").Elements("Id").Select(e => e.Value));
        }

        [Fact]
        public void ElVisorDelArticuloNoUsaCacheYPermiteZoomSinBotones()
        {
            Iniciar();
            var pagina = AbrirArticuloManual("Política de calidad");
            var vista = VistaWeb<ManualItemWebView>(pagina);

            // Host.Renderers maps each view to the renderer built for it.
            var renderer = Assert.IsType<ManualItemWebViewRenderer>(Host.Renderers[vista]);
            var ajustes = renderer.Control.Settings;
            Assert.True(renderer.Control.CacheCleared);
            Assert.False(ajustes.AppCacheEnabled);
            Assert.Equal(Android.Webkit.CacheModes.NoCache, ajustes.CacheMode);
            Assert.True(ajustes.SupportZoom && ajustes.BuiltInZoomControls);
            // Zoom works by gesture while the on-screen zoom buttons stay hidden.
            Assert.False(ajustes.DisplayZoomControls);
        }
    }
}
