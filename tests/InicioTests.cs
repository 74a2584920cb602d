using System;
using System.IO;
using System.Linq;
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
            Assert.True(Host.Run(() => Elemento<StackLayout>(menu, "stackIconos").IsVisible && !Elemento<ActivityIndicator>(menu, "loadIndicator").IsRunning));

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
        public void DormirGuardaLosAjustesYReanudarLosVuelveALeer()
        {
            Iniciar(mbDescargas: 40);
            DataParserController.getDataParserController().setMBDescargas(75);

            Host.Pausar();
            Assert.Equal("75", XDocument.Load(Ruta("Settings.xml")).Root.Element("MBDescargas").Value);

            var settings = XDocument.Load(Ruta("Settings.xml"));
            settings.Root.Element("MBDescargas").Value = "20";
            settings.Save(Ruta("Settings.xml"));
            Host.Reanudar();
            Assert.Equal(20, DataParserController.getDataParserController().obtenerAsignacionMBDescargas());
        }
    }
}
