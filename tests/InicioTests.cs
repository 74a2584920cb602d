using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace JalriRio.Tests
{
    public class InicioTests : PruebaApp
    {
        [Fact]
        public void ElPrimerInicioPreparaLaCarpetaYDescargaLosIndices_ElSegundoNoLosVuelveADescargar()
        {
            var actividad = Iniciar();

            Assert.False(actividad.IsFinishing);
            foreach (string xml in new[] { "Favoritos.xml", "ArticulosVistos.xml", "Descargados.xml", "ArchivosFechas.xml", "Settings.xml" })
                Assert.True(File.Exists(Ruta(xml)), xml);
            Assert.True(File.Exists(Ruta("Descargas", "Manual", "css", "estilosFentevexNormal.css")));
            Assert.True(File.Exists(Ruta("Descargas", "Novedades", "css", "estilosFentevexGrande.css")));
            Assert.Equal("ManualFentevex", XDocument.Load(Ruta("IndiceManual.xml")).Root.Name);
            Assert.Equal("NovedadesFentevex", XDocument.Load(Ruta("IndiceNovedades.xml")).Root.Name);
            Assert.NotEqual("", XDocument.Load(Ruta("ArchivosFechas.xml")).Root.Element("FechaXMLNovedades").Value);
            var menu = Pagina<menuInicioPage>();
            // The menu is ready only once its icons are visible and its loading indicator has
            // stopped.
            Assert.True(Host.Run(() => Elemento<StackLayout>(menu, "stackIconos").IsVisible && !Elemento<ActivityIndicator>(menu, "loadIndicator").IsRunning));

            // Unchanged write times after the second start show the indexes were not downloaded
            // again.
            DateTime manual = File.GetLastWriteTime(Ruta("IndiceManual.xml")), novedades = File.GetLastWriteTime(Ruta("IndiceNovedades.xml"));
            Iniciar();
            Assert.Equal(manual, File.GetLastWriteTime(Ruta("IndiceManual.xml")));
            Assert.Equal(novedades, File.GetLastWriteTime(Ruta("IndiceNovedades.xml")));
            Assert.DoesNotContain(Host.Dialogos, d => d.Contains("Indice"));
        }

        [Fact]
        public void SinServidorNiIndicesAvisaYCierraLaApp()
        {
            Environment.SetEnvironmentVariable("FENTEVEX_CONTENIDO", Path.Combine(Path.GetTempPath(), "sin-servidor"));

            var actividad = Iniciar();

            Assert.True(Dialogo("Error: No se pudieron descargar los archivos requeridos"));
            Assert.True(Esperar(() => actividad.IsFinishing));
        }

        [Fact]
        public void UnaActualizacionDeIndicesQueNoLlegaConservaLosAnterioresYSeReintentaAlIniciarDeNuevo()
        {
            Iniciar();
            string contenido = CopiarContenido();
            // The edited news title lets a later download be told apart from the kept local index.
            File.WriteAllText(Path.Combine(contenido, "IndiceNovedades.xml"), File.ReadAllText(Path.Combine(contenido, "IndiceNovedades.xml")).Replace("Nueva línea de envasado", "Novedad nueva"));
            foreach (string indice in new[] { "IndiceManual.xml", "IndiceNovedades.xml" })
                File.SetLastWriteTime(Path.Combine(contenido, indice), DateTime.Now.AddMinutes(1));

            // The server gives the index URLs, then the connection to its files drops.
            var sinConexion = new TcpListener(IPAddress.Loopback, 0);
            sinConexion.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)sinConexion.LocalEndpoint).Port);
            // Starting and at once stopping a listener on port 0 leaves a free loopback port that
            // refuses connections; as default proxy it makes those requests fail.
            sinConexion.Stop();
            try
            {
                Assert.False(Iniciar().IsFinishing);
                Assert.True(Dialogo("Descarga: Error al descargar"));
            }
            finally
            {
                // Restored even when an assertion fails, so later tests reach the content again.
                WebRequest.DefaultWebProxy = proxy;
            }
            Assert.Equal("ManualFentevex", XDocument.Load(Ruta("IndiceManual.xml")).Root.Name);
            // The old news index, without the edited title, is still in place.
            Assert.Contains("Nueva línea de envasado", File.ReadAllText(Ruta("IndiceNovedades.xml")));

            Iniciar();
            // With the proxy restored, the next start fetches the newer index.
            Assert.Contains("Novedad nueva", File.ReadAllText(Ruta("IndiceNovedades.xml")));
        }

        [Fact]
        public void LaFechaDeNovedadesSinSuElementoOConOtroSeparadorDeFechasNoDetieneElInicio()
        {
            // A date file holding only FechaXMLManual, with no FechaXMLNovedades element.
            new XDocument(new XElement("Fechas", new XElement("FechaXMLManual"))).Save(Ruta("ArchivosFechas.xml"));
            Assert.False(Iniciar().IsFinishing);

            CultureInfo cultura = CultureInfo.DefaultThreadCurrentCulture;
            // German culture writes dates with dots, as in 15.03.2024, not slashes.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.False(Iniciar().IsFinishing);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = cultura;
            }
            // ParseExact throws unless the stored date is in dd/MM/yyyy HH:mm:ss whatever the
            // thread culture was, so this line is the assertion.
            DateTime.ParseExact(XDocument.Load(Ruta("ArchivosFechas.xml")).Root.Element("FechaXMLNovedades").Value, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void DormirGuardaLosAjustesYReanudarLosVuelveALeer()
        {
            Iniciar(mbDescargas: 40);
            // Changes the allowance in memory only, from 40 to 75.
            DataParserController.getDataParserController().setMBDescargas(75);

            // Pausing puts the app to sleep, and sleep writes the setting out.
            Host.Pausar();
            Assert.Equal("75", XDocument.Load(Ruta("Settings.xml")).Root.Element("MBDescargas").Value);

            var settings = XDocument.Load(Ruta("Settings.xml"));
            settings.Root.Element("MBDescargas").Value = "20";
            settings.Save(Ruta("Settings.xml"));
            // Resuming rereads the file, so the hand-edited 20 replaces 75.
            Host.Reanudar();
            Assert.Equal(20, DataParserController.getDataParserController().obtenerAsignacionMBDescargas());
        }
    }
}
