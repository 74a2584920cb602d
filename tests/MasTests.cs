/*
 * Exercises each option of the start menu's Más action sheet from end to end. Each test starts
 * from an emptied app folder. It either seeds the XML files the app reads (Favoritos.xml,
 * ArticulosVistos.xml, Descargados.xml, Settings.xml) or downloads real articles first, then
 * starts the app and answers the action sheet. It then taps through the pages and checks both what
 * the screen shows and what the app wrote back to disk. Checks that depend on later work go
 * through Esperar or Pagina, which poll until their condition holds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace JalriRio.Tests
{
    /// <summary>The start menu's Más: favourites, history, settings, downloads and help.</summary>
    public class MasTests : PruebaApp
    {
        [Fact]
        public void FavoritosSeListanAbrenSeleccionanYBorran()
        {
            Iniciar();
            // Two manual favourites and one news favourite. The list is expected to show the
            // manual ones first, in file order, then the news one.
            new XDocument(new XElement("Favoritos",
                new XElement("FavoritosManual", new XElement("Id", 1), new XElement("Id", 2)),
                new XElement("FavoritosNovedades", new XElement("Id", 101)))).Save(Ruta("Favoritos.xml"));

            var pagina = AbrirMas<favoritosPage>("Favoritos");
            var lista = Elemento<ListView>(pagina, "listViewFavoritos");
            Assert.True(Esperar(() => lista.ItemsSource != null));
            Assert.Equal(new[] { "Política de calidad", "Control de documentos", "Nueva línea de envasado" }, Titulos(lista));
            // A news favourite opens the news article page rather than a manual page.
            Tocar(lista, i => ((Articulo)i).titulo == "Nueva línea de envasado");
            Pagina<novedadesItem>();
            Volver();

            // Pagina waits until the favourites page is back on screen before its toolbar is used.
            Tocar(Pagina<favoritosPage>(), "Activar Modo Selección");
            Tocar(pagina, "Todos");
            Assert.Equal("3 Seleccionados", pagina.Title);
            // Ninguno clears the selection, so the row tap below selects one row instead of
            // opening it, giving a count of 1.
            Tocar(pagina, "Ninguno");
            Tocar(lista, i => ((Articulo)i).titulo == "Control de documentos");
            Assert.Equal("1 Seleccionados", pagina.Title);
            Tocar(pagina, "Eliminar Selección");
            Assert.Equal(new[] { "Política de calidad", "Nueva línea de envasado" }, Titulos(lista));
            // Removing the row for id 2 rewrites the file, and the manual favourites keep only id
            // 1.
            Assert.Equal(new[] { "1" }, XDocument.Load(Ruta("Favoritos.xml")).Descendants("FavoritosManual").Elements("Id").Select(e => e.Value));
            Tocar(pagina, "Cancelar");
            // Cancelar leaves selection mode and restores the plain title.
            Assert.Equal("Favoritos", pagina.Title);

            Tocar(pagina, "Activar Modo Selección");
            Tocar(pagina, "Todos");
            Tocar(pagina, "Eliminar Selección");
            // Deleting every row leaves no id anywhere in the file and shows the no-results panel.
            Assert.Empty(XDocument.Load(Ruta("Favoritos.xml")).Descendants("Id"));
            Assert.True(Elemento<StackLayout>(pagina, "panelNoResultados").IsVisible);
        }

        [Fact]
        public void ElHistorialMuestraLoVistoPrimeroLoUltimoYSeBorraTrasConfirmar()
        {
            Iniciar();
            // Each entry's seen date is written in the current culture's format, on the given day
            // of the same month.
            Func<int, int, XElement> visto = (id, dia) => new XElement("Articulo", new XElement("Id", id), new XElement("FechaVisto", new DateTime(2026, 12, dia).ToString(CultureInfo.CurrentCulture)));
            // Days 3 and 10 in the manual and day 5 in news give the expected order id 3, id 202,
            // id 1: newest first across both sources.
            new XDocument(new XElement("Vistos",
                new XElement("VistosManual", visto(1, 3), visto(3, 10)),
                new XElement("VistosNovedades", visto(202, 5)))).Save(Ruta("ArticulosVistos.xml"));

            var pagina = AbrirMas<historialPage>("Historial");
            var lista = Elemento<ListView>(pagina, "listViewHistorial");
            Assert.True(Esperar(() => lista.ItemsSource != null));
            Assert.Equal(new[] { "Equipos de medición", "Campaña de invierno", "Política de calidad" }, Titulos(lista));
            Tocar(lista, i => ((Articulo)i).titulo == "Campaña de invierno");
            Pagina<novedadesItem>();
            Volver();

            // The yes answer is queued before the tap so the confirmation dialog gets it when it
            // appears. Dialogo then checks that the dialog text contained ELIMINAR.
            Responder(true);
            Tocar(Pagina<historialPage>(), "Eliminar Historial");
            Assert.True(Dialogo("ELIMINAR"));
            Assert.True(Esperar(() => Titulos(lista).Length == 0));
            Assert.Empty(XDocument.Load(Ruta("ArticulosVistos.xml")).Descendants("Id"));
        }

        [Fact]
        public void AjusteDeDescargasMuestraElUsoYGuardaLaAsignacionAlSalir()
        {
            // The 40 MB allowance goes into Settings.xml. A 10 MiB file under Manual/1, plus its
            // record in Descargados.xml, gives the used space.
            Iniciar(mbDescargas: 40);
            Directory.CreateDirectory(Ruta("Descargas", "Manual", "1"));
            File.WriteAllBytes(Ruta("Descargas", "Manual", "1", "Política de calidad"), new byte[10 * 1024 * 1024]);
            new XDocument(new XElement("Descargados", new XElement("DescargadosManual", new XElement("Articulo", new XElement("Id", 1), new XElement("FechaAgregado", "15/03/2024 09:30:00"))), new XElement("DescargadosNovedades"))).Save(Ruta("Descargados.xml"));

            var ajustes = AbrirMas<ajustesPage>("Ajustes");
            Tocar(Elemento<ListView>(ajustes, "listViewAjustes"), i => ((Ajuste)i).titulo == "Descargas");
            var pagina = Pagina<ajustesDescargasPage>();
            var slider = Elemento<Slider>(pagina, "slider");
            Assert.Equal(40, Host.Run(() => slider.Value));
            Assert.True(Esperar(() => Elemento<Label>(pagina, "utilizacionActual").Text == "10 MB"));
            // Progress is used space over allowance: 10 / 40 = 0.25.
            Assert.Equal(0.25, Host.Run(() => Elemento<ProgressBar>(pagina, "progressUtilizacion").Progress));

            // 123.456 is shown with one decimal as 123.5, and that rounded value is what reaches
            // Settings.xml.
            Host.Run(() => slider.Value = 123.456);
            Assert.Equal("123.5 MB", Host.Run(() => Elemento<Label>(pagina, "labelSlider").Text));
            Volver();
            // The allowance is saved only when the page is left, so the test waits after Volver.
            Assert.True(Esperar(() => XDocument.Load(Ruta("Settings.xml")).Root.Element("MBDescargas").Value == "123.5"));
        }

        [Fact]
        public void AjusteDeTipografiaMuestraElTamanoYCopiaSuEstiloAlSalir()
        {
            Iniciar();
            var ajustes = AbrirMas<ajustesPage>("Ajustes");
            Tocar(Elemento<ListView>(ajustes, "listViewAjustes"), i => ((Ajuste)i).titulo == "Tipografia");
            var pagina = Pagina<ajustesTipografiaPage>();
            var slider = Elemento<Slider>(pagina, "sliderTipografia");
            var etiqueta = Elemento<Label>(pagina, "labelSlider");
            var ejemplo = Elemento<Label>(pagina, "labelEjemplo");
            // Iniciar seeded TamTipografia 1, which reads as Normal.
            Assert.Equal("Normal", Host.Run(() => etiqueta.Text));

            // 0.2 gives Pequeña with a 12-point sample; 1.8 gives Grande with a 20-point one.
            Host.Run(() => slider.Value = 0.2);
            Assert.Equal(("Pequeña", 12.0), Host.Run(() => (etiqueta.Text, ejemplo.FontSize)));
            Host.Run(() => slider.Value = 1.8);
            Assert.Equal(("Grande", 20.0), Host.Run(() => (etiqueta.Text, ejemplo.FontSize)));
            Volver();

            // Leaving saves size 2 and copies the large stylesheet over the main stylesheet in
            // both the manual and the news css folders.
            Assert.True(Esperar(() => XDocument.Load(Ruta("Settings.xml")).Root.Element("TamTipografia").Value == "2"));
            string grande = File.ReadAllText(Ruta("Descargas", "Manual", "css", "estilosFentevexGrande.css"));
            Assert.Equal(grande, File.ReadAllText(Ruta("Descargas", "Manual", "css", "estilosFentevex.css")));
            Assert.Equal(grande, File.ReadAllText(Ruta("Descargas", "Novedades", "css", "estilosFentevex.css")));
        }

        [Fact]
        public void LasDescargasSeListanYLaSeleccionadaSeBorra()
        {
            // Política de calidad's image is missing on the server: a partial download, listed but not recorded.
            File.Delete(Path.Combine(CopiarContenido(), "Manual", "1", "Images", "foto.png"));
            // A 50 MB allowance lets opening an article download it. One article is at top level
            // and the other sits inside a section.
            Iniciar(mbDescargas: 50);
            VistaWeb<ManualItemWebView>(AbrirArticuloManual("Política de calidad"));
            VolverAlInicio();
            VistaWeb<ManualItemWebView>(AbrirArticuloManual("Gestión de procesos", "Control de documentos"));
            VolverAlInicio();

            var ajustes = AbrirMas<ajustesPage>("Ajustes");
            Tocar(Elemento<ListView>(ajustes, "listViewAjustes"), i => ((Ajuste)i).titulo == "Descargas");
            // The manage-downloads handler is called directly by name.
            Clic(Pagina<ajustesDescargasPage>(), "administrarDescargasClick");
            var pagina = Pagina<descargasPage>();
            var lista = Elemento<ListView>(pagina, "listViewDescargas");
            Assert.True(Esperar(() => lista.ItemsSource != null));
            // Only which titles are listed is checked, not their order.
            Assert.Equal(new[] { "Control de documentos", "Política de calidad" }, Titulos(lista).OrderBy(t => t));

            Tocar(pagina, "Activar Modo Selección");
            Tocar(lista, i => ((Articulo)i).titulo == "Control de documentos");
            Assert.Equal("1 Seleccionados", pagina.Title);
            Tocar(pagina, "Eliminar Selección");

            // Only the Control de documentos folder, Manual/2, and its record go. The partial
            // article keeps its folder and never had a record, so no id is left.
            Assert.Equal(new[] { "Política de calidad" }, Titulos(lista));
            Assert.True(Directory.Exists(Ruta("Descargas", "Manual", "1")));
            Assert.False(Directory.Exists(Ruta("Descargas", "Manual", "2")));
            Assert.Empty(XDocument.Load(Ruta("Descargados.xml")).Descendants("Id"));
        }

        [Fact]
        public void LaAyudaAbreSuPaginaEnLinea()
        {
            Iniciar();
            var ayuda = AbrirMas<ayudaPage>("Ayuda");

            // The handler is invoked directly and should push the online help page, whose web view
            // is expected to load a fixed address.
            Clic(ayuda, "verPaginaOnline");

            var enLinea = Pagina<ayudaOnlinePage>();
            Assert.Equal("https://appsvc.example/ayudaapp.html", ((UrlWebViewSource)Fuente(Primero<WebView>(enLinea))).Url);
        }
    }
}
