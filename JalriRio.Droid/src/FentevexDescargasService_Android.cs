/*
 * Handles the Android side of downloading and storing content. It keeps the two index files and
 * ArchivosFechas.xml in the app's personal folder, and each article's files in
 * Descargas/Manual/<id> or Descargas/Novedades/<id>. Each remote operation creates a new
 * FentevexWebService client with the same AuthHeader, so no session state is shared between calls.
 * A startup flow would prepare folders with crearCarpetaDescargas, ask chequearFechaNovedades or
 * chequearFechaManual whether the stored copy is current, then fetch the index with
 * descargarNovedadesXml or descargarManualXml. The only state shared between methods is the
 * webClient field used by the download helpers.
 */
using System;
using System.IO;
using System.Net;
using System.ComponentModel;
using JalriRio.Droid.FentevexWebService;
using JalriRio.Droid;
using JalriRio.Droid.Services;
using System.Xml.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.Content.Res;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

[assembly: Dependency(typeof(JalriRio.Droid.FentevexDescargasService_Android))]
namespace JalriRio.Droid 
{
    /// <summary>
    /// The assembly attribute registers this class with the Xamarin.Forms DependencyService, so
    /// shared code gets it through IFentevexDescargasService. Apart from webClient, every path is
    /// rebuilt from the personal folder on each call.
    /// </summary>
    public class FentevexDescargasService_Android : Java.Lang.Object, IFentevexDescargasService
    {

        /// <summary>
        /// Assigned anew by descargarArchivo and disposed by the completion handlers.
        /// descargarArchivoBackground and the handlers act on whichever instance is currently
        /// stored here.
        /// </summary>
        private WebClient webClient;

        public FentevexDescargasService_Android() { }

        /// <summary>
        /// The article's titulo is used directly as the file name inside the node's id folder, so
        /// this checks for the downloaded page itself, not just the folder.
        /// </summary>
        public bool existeArchivo(NodoItem nodo)
        {
            return File.Exists(Path.Combine(getDirectoryNodo(nodo), nodo.titulo));
        }

        public bool existeArchivo(Novedad nov)
        {
            return File.Exists(Path.Combine(getDirectoryNovedad(nov), nov.titulo));
        }

        public void crearCarpetaDescargas()
        {
            // Root of all downloaded articles. The Manual and Novedades subfolders below it are
            // the two values crearCarpetaId, getIdDescargas and eliminarArchivo choose between.
            string dirDescargas = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Descargas");

            try
            {
                // Each level is checked separately, so calling this on every start is harmless and
                // only missing folders are created.
                if (!Directory.Exists(dirDescargas))
                {
                    System.IO.Directory.CreateDirectory(dirDescargas);
                }
                if (!Directory.Exists(System.IO.Path.Combine(dirDescargas, "Manual")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dirDescargas, "Manual"));
                }
                if (!Directory.Exists(System.IO.Path.Combine(dirDescargas, "Novedades")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dirDescargas, "Novedades"));
                }
            }
            catch (DirectoryNotFoundException e)
            {
                // Directory.CreateDirectory creates missing parents and does nothing for folders
                // that already exist, so repeating all three creations here is harmless. An
                // exception thrown here propagates and skips CopiarEstilos.
                System.IO.Directory.CreateDirectory(dirDescargas);
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dirDescargas, "Manual"));
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dirDescargas, "Novedades"));
            }

            // Runs on every call, after the folders exist.
            CopyDocuments.CopiarEstilos();
        }

        /// <summary>
        /// MoN is the subfolder name itself ("Manual" or "Novedades"), not the 0/1 code used
        /// elsewhere. For example, id 42 with "Manual" gives Descargas/Manual/42 and
        /// Descargas/Manual/42/Images.
        /// </summary>
        private void crearCarpetaId(int id, string MoN)
        {
            string dirId = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Descargas", MoN, id.ToString());

            // An existing id folder returns early, so an Images folder deleted on its own is not
            // recreated here.
            if (Directory.Exists(dirId))
                return;
            
            System.IO.Directory.CreateDirectory(dirId);
            System.IO.Directory.CreateDirectory(Path.Combine(dirId, "Images"));
        }

        public void cerrarAPP() {
            ((Android.App.Activity)Forms.Context).FinishAffinity();    
        }

        public bool existeIndiceManual()
        {
            // Only checks that the file exists. A truncated or malformed index still counts as
            // present.
            return File.Exists(getPathDescargaManualXml());
        }

        public bool existeIndiceNovedades()
        {
            return File.Exists(getPathDescargaNovedadesXml());
        }

        /// <summary>
        /// The stored news date comes from ArchivosFechas.xml; a missing or unreadable
        /// FechaXMLNovedades value falls back to DateTime.MinValue, which is sent to the service as
        /// is.
        /// </summary>
        public int chequearFechaNovedades() {
            DateTime fechaDispositivo;
            try
            {
                XDocument dispositivoXml = XDocument.Load(getPathFechas());
                DateTime fecha;
                // A missing file or element, or a date in another layout, throws here and falls back
                // to DateTime.MinValue below, so the index is downloaded again and its date rewritten.
                if (dispositivoXml.Element("Fechas").Element("FechaXMLNovedades").Value != null && dispositivoXml.Element("Fechas").Element("FechaXMLNovedades").Value != "")
                    fecha = DateTime.ParseExact(dispositivoXml.Element("Fechas").Element("FechaXMLNovedades").Value,
                        "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                else
                    fecha = DateTime.MinValue;
                fechaDispositivo = fecha;
            }catch(Exception e)
            {
                fechaDispositivo = DateTime.MinValue;
            }  
            
            // Five-second timeout, so a slow network gives -1 instead of blocking startup for
            // long.
            FentevexWebService.FentevexWebService ws = new FentevexWebService.FentevexWebService();
            ws.Timeout = 5000;

            // The device date is published before the network call, so DataParserController has it
            // even when the check fails.
            DataParserController.getDataParserController().fechaNovedades = fechaDispositivo;

            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            ws.AuthHeaderValue = header;
            Boolean result;

            try
            {
                result = ws.chequearFechaNovedades(fechaDispositivo);
            }
            catch(Exception e)
            {
                // Any failure, including a timeout, is reported as -1 rather than thrown.
                return -1;
            }

            // The service's true maps to 0 and false maps to 1, so callers must distinguish three
            // results: -1, 0 and 1.
            if (result)
                return 0;
            else
                return 1;
        }

        public int chequearFechaManual()
        {
            // The manual index's freshness is its file write time, not a value in
            // ArchivosFechas.xml. Formatting to text and parsing back drops the fraction of a
            // second, e.g. 10:15:30.742 becomes 10:15:30. This line is outside any try, so its
            // exceptions reach the caller.
            DateTime fechaDispositivo = DateTime.ParseExact(File.GetLastWriteTime(getPathDescargaManualXml()).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            DataParserController.getDataParserController().fechaManual = fechaDispositivo;

            FentevexWebService.FentevexWebService ws = new FentevexWebService.FentevexWebService();
            ws.Timeout = 5000; 

            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            ws.AuthHeaderValue = header;
            Boolean result;
            
            try
            {
                result = ws.chequearFechaManual(fechaDispositivo);
                // Dispose runs only when the call succeeds.
                ws.Dispose();
            }
            catch(Exception e)
            {
                return -1;
            }

            if (result)
                return 0;
            else
                return 1;
        }   

        public void descargarManualXml()
        {
            string xmlUrl = "";
            FentevexWebService.FentevexWebService ws = new FentevexWebService.FentevexWebService();
            // Ten seconds here, against five for the date checks, because the URL lookup precedes
            // a file transfer.
            ws.Timeout = 10000;
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            ws.AuthHeaderValue = header;

            try
            {
                xmlUrl = ws.getUrlManual();
            }
            catch (Exception e)
            {
                // The alert is posted to the UI thread because this runs on a worker. The current
                // news item page is tried first, and if that throws the last page shows it
                // instead.
                Device.BeginInvokeOnMainThread( () => {
                    try
                    {
                        Page currentPage = PagesController.getPController().getCurrentNovedadItemPage();
                        currentPage.DisplayAlert("Indice", "Error al descargar el índice. Verifique su conexión a Internet.", "Ok");
                    }
                    catch(Exception ext)
                    { 
                        PagesController.getPController().getLastPage().DisplayAlert("Indice", "Error al descargar el índice. Verifique su conexión a Internet.", "Ok");

                    }
                });
            }

            // After a failed lookup xmlUrl stays empty, so this return also covers the error path.
            // A "-1" from the service likewise means nothing is downloaded.
            if (xmlUrl == "" || xmlUrl == "-1")
                return;

            // The result is not checked because the manual's date comes from the file's write
            // time. A completed write is enough to mark it current.
            descargarArchivo(xmlUrl, "IndiceManual.xml");
            // Reached only when a URL was obtained; the early returns skip it.
            ws.Dispose();
        }

        public void descargarNovedadesXml()
        {
            string xmlUrl = "";
            FentevexWebService.FentevexWebService ws = new FentevexWebService.FentevexWebService();
            ws.Timeout = 10000;
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            ws.AuthHeaderValue = header;

            try
            {
                xmlUrl = ws.getUrlNovedades();
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() => {
                    try
                    {
                        Page currentPage = PagesController.getPController().getCurrentNovedadItemPage();
                        currentPage.DisplayAlert("Indice", "Error al descargar el índice. Verifique su conexión a Internet.", "Ok");
                    }
                    catch (Exception ext)
                    {
                        PagesController.getPController().getLastPage().DisplayAlert("Indice", "Error al descargar el índice. Verifique su conexión a Internet.", "Ok");

                    }
                });
            }

            // Same empty or "-1" rule as descargarManualXml.
            if (xmlUrl == "" || xmlUrl == "-1")
                return;

            // descargarArchivo downloads the whole file before returning (this runs on a worker
            // thread). The date below is saved only when the index arrived and the date could be
            // read, so otherwise the next start downloads the index again.
            if (!descargarArchivo(xmlUrl, "IndiceNovedades.xml"))
                return;
            DateTime fechaX;
            try
            {
                // The server date is read after the download, so the stored date describes the
                // index actually received.
                fechaX = ws.getFechaNovedades();
            }
            catch (Exception e)
            {
                return;
            }
            try { 
                XDocument archivosFechasXml = XDocument.Load(getPathFechas());
                // Adds the element when the file lacks it. The next line then sets the value in
                // both cases.
                if (archivosFechasXml.Element("Fechas").Element("FechaXMLNovedades") == null)
                    archivosFechasXml.Element("Fechas").Add(new XElement("FechaXMLNovedades", fechaX.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)));
                // Must use the same layout as the ParseExact in chequearFechaNovedades, e.g.
                // "05/03/2021 14:07:09". Any other layout makes every check fall back to
                // DateTime.MinValue.
                archivosFechasXml.Element("Fechas").Element("FechaXMLNovedades").Value = fechaX.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                guardarArchivoXml(getPathFechas(), archivosFechasXml);
            }
            catch (FileNotFoundException e)
            {
                DataParserController.getDataParserController().crearArchivoFechas();
            }
            // Skipped by every early return above.
            ws.Dispose();
        }

        public void descargarManualArchivo(NodoItem nodo)
        {
            // No Timeout is set here, so the client's default applies. Exceptions from the service
            // reach the caller.
            FentevexWebService.FentevexWebService ws = new FentevexWebService.FentevexWebService();
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            ws.AuthHeaderValue = header;
            // The second argument selects the content type: 0 for manual, 1 for news, as in
            // obtenerUrl and buscarArticulos.
            string[] urls = ws.obtenerArchivosADescargar(nodo.id, 0);
            // The id folder and its Images child are created before queuing, so the download pack
            // has its target folders when it runs.
            crearCarpetaId(nodo.id, "Manual");
            DownloadManager.descargar(new DownloadPackManual(urls, nodo));
        }

        public void descargarNovedadArchivo(Novedad nov)
        {
            FentevexWebService.FentevexWebService ws = new FentevexWebService.FentevexWebService();
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            ws.AuthHeaderValue = header;
            // Same call with 1, so the file list comes from the news side.
            string[] urls = ws.obtenerArchivosADescargar(nov.id, 1);
            crearCarpetaId(nov.id, "Novedades");
            DownloadManager.descargar(new DownloadPackNovedad(urls, nov));
        }

        private void descargarArchivoBackground(string url, string localPath)
        {
            Uri uri = new Uri(url);
            // Handlers are added on each call. Calling this twice on the same webClient instance
            // makes each handler fire twice per event.
            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(client_FinDescarga);
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_Descargando);
            try
            {
                // Errors while starting the request are swallowed. Errors during the transfer are
                // reported through DownloadFileCompleted instead.
                webClient.DownloadFileAsync(uri, localPath);//guardar archivo
            }
            catch (Exception e)
            {
            }
        }

        private void client_Descargando(object sender, DownloadProgressChangedEventArgs e)
        {
            // The manual page's spinner is updated only when it is the top page. The news item
            // page below is updated on every progress event.
            Xamarin.Forms.Page current = PagesController.getPController().getLastPage();
            if (current.GetType() == typeof(manualItemPage))
            {
                ((manualItemPage)current).loading();
            }

            PagesController.getPController().getCurrentNovedadItemPage().loading();

        }

        private void client_FinDescarga(object sender, AsyncCompletedEventArgs e)
        {
            var c = PagesController.getPController().getCurrentNovedadItemPage();

            // The client is disposed only when the download was cancelled.
            if (e.Cancelled)
                webClient.Dispose();
        }

        private void pruebaDownload(object sender, AsyncCompletedEventArgs e)
        {
            // Clears the busy flag on the last page, then disposes the shared client.
            PagesController.getPController().getLastPage().IsBusy = false;
            webClient.Dispose();
        }

        /// <summary>
        /// Each call replaces the shared webClient field and waits for the whole file, so callers
        /// must be off the UI thread. The file is written only once all of it arrived, so a failed
        /// download keeps the previous copy; the result says whether it arrived.
        /// </summary>
        private bool descargarArchivo(string url, string fileName)
        {
            string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string pathFile = Path.Combine(dir, fileName);

            // Replaces the shared field, so a handler still attached to an earlier instance will
            // dispose the new one when it calls webClient.Dispose().
            webClient = new WebClient();
            Uri uri = new Uri(url);

            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
            try
            {
                // Any failure of the request or the transfer is caught here.
                File.WriteAllBytes(pathFile, webClient.DownloadData(uri));//guardar archivo
                return true;
            }
            catch (Exception e)
            {
                // Same UI-thread alert pattern as the index methods, with a fallback to the last
                // page.
                Device.BeginInvokeOnMainThread(() => {
                    try
                    {
                        Page currentPage = PagesController.getPController().getCurrentNovedadItemPage();
                        currentPage.DisplayAlert("Descarga", "Error al descargar. Verifique su conexión a Internet.", "Ok");
                        
                    }
                    catch (Exception ext)
                    {
                        PagesController.getPController().getLastPage().DisplayAlert("Descarga", "Error al descargar. Verifique su conexión a Internet.", "Ok");
                    }
                });
                return false;
            }
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Converts bytes to MB by dividing twice by 1024. For example, 1,572,864 of 3,145,728
            // bytes gives "1.5MB de 3MB", with the decimal separator taken from the current
            // culture.
            string download = double.Parse(e.BytesReceived.ToString()) / 1024 / 1024 + "MB de " + double.Parse(e.TotalBytesToReceive.ToString()) / 1024 / 1024 + "MB";
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Disposes whatever client the field holds when the event fires.
            webClient.Dispose();
        }

        public void guardarArchivoXml(string path, XDocument xdoc)
        {
            // XDocument.Save overwrites the file at path or creates it.
            xdoc.Save(path);
        }

        public double getMBDescargados()
        {
            
            long tam = 0;
            
            // Only folders whose name is all digits, i.e. article id folders at any depth, are
            // counted. Their contents, including Images, are summed through AllDirectories.
            List<string> directorios = Directory.EnumerateDirectories(getPathDescargas(), "*.*", SearchOption.AllDirectories).Where(f => Regex.IsMatch(f, @"[\\/]\d+$")).ToList();

            foreach(string dir in directorios) { 
                List<string> files = Directory.EnumerateFiles(dir, "*.*", SearchOption.AllDirectories).ToList();
                foreach(string file in files)
                {
                    FileInfo info = new FileInfo(file);
                    tam += info.Length;
                }
                
            }
            // Integer division truncates at each step, e.g. 1,572,864 bytes becomes 1536 KB and
            // then 1 MB. The double returned is therefore always a whole number.
            tam /= 1024;
            tam /= 1024;

            return tam;
        }

        public string getPathDescargas()
        {
            // Every path getter below roots at the personal folder. None of them checks whether
            // the file or folder exists.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Descargas");
        }

        public string getPathDescargaManualXml()
        {
            string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return Path.Combine(dir, "IndiceManual.xml");
        }

        public string getPathDescargaNovedadesXml()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(dir, "IndiceNovedades.xml");
        }

        public string getPathFechas()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(dir, "ArchivosFechas.xml");
        }

        public string getPathFavoritos()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(dir, "Favoritos.xml");
        }

        public string getPathArticulosVistos()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(dir, "ArticulosVistos.xml");
        }

        public string getPathDescargados()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(dir, "Descargados.xml");
        }

        public string getPathSettings()
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(dir, "Settings.xml");
        }

        public string getUrlItemManual(NodoItem nodo)
        {
            FentevexWebService.FentevexWebService webService = new FentevexWebService.FentevexWebService();
            webService.Timeout = 5000;
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            webService.AuthHeaderValue = header;

            // Exceptions and timeouts from the service are not caught and reach the caller.
            return webService.obtenerUrl(nodo.id, 0);
        }

        public string getUrlItemNovedad(Novedad nov)
        {
            FentevexWebService.FentevexWebService webService = new FentevexWebService.FentevexWebService();
            webService.Timeout = 5000;
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            webService.AuthHeaderValue = header;

            return webService.obtenerUrl(nov.id, 1);
        }

        public int getIdArticuloFromUrl(string url, int MoN)
        {
            FentevexWebService.FentevexWebService webService = new FentevexWebService.FentevexWebService();
            webService.Timeout = 5000;
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            webService.AuthHeaderValue = header;

            // MoN is passed through unchanged and uses the service's 0 for manual and 1 for news.
            return webService.obtenerIdArticuloFromUrl(url, MoN);
        }

        public string getPathFileNodo(NodoItem nodo)
        {
            // Builds a file URI for the downloaded page, at the same location existeArchivo
            // checks.
            return "file:///" + Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Descargas", "Manual", nodo.id.ToString(), nodo.titulo);
        }

        public string getPathFileNovedad(Novedad nov)
        {
            return "file:///" + Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Descargas", "Novedades", nov.id.ToString(), nov.titulo);
        }

        public string getDirectoryNodo(NodoItem nodo)
        {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Descargas", "Manual", nodo.id.ToString());
        }

        public string getDirectoryNovedad(Novedad nov)
        {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Descargas", "Novedades", nov.id.ToString());
        }

        public string getStringHtmlNodo(NodoItem nodo)
        {
            // Reads the whole page into memory. It throws if the file is absent, so callers check
            // existeArchivo first.
            return File.ReadAllText(Path.Combine(getDirectoryNodo(nodo), nodo.titulo));
        }

        public string getStringHtmlNovedad(Novedad nov)
        {
            return File.ReadAllText(Path.Combine(getDirectoryNovedad(nov), nov.titulo));
        }

        public List<int> getIdDescargas(int MoN)
        {
            string carpeta;
            // 0 selects Manual. Any other value, including -1, selects Novedades.
            if (MoN == 0)
                carpeta = "Manual";
            else
                carpeta = "Novedades";

            // The digits-only filter skips non-article folders such as css. A name longer than
            // Int32 allows would make Convert.ToInt32 throw OverflowException.
            List<string> directorios = Directory.GetDirectories(Path.Combine(getPathDescargas(), carpeta)).Where(f => Regex.IsMatch(f, @"[\\/]\d+$")).ToList();

            List<int> ids = new List<int>();
            foreach (string dir in directorios)
            {
                DirectoryInfo info = new DirectoryInfo(dir);
                ids.Add(Convert.ToInt32(info.Name));
            }
            return ids;
        }

        public void eliminarArchivo(Articulo art, int MoN)
        {
            string carpeta;
            if (MoN == 0)
                carpeta = "Manual";
            else
                carpeta = "Novedades";

            // The whole id folder is removed, including Images and the page itself.
            string path = Path.Combine(getPathDescargas(), carpeta, art.id.ToString());

            try
            {
                // Any failure, including a folder that was never downloaded, is ignored, so the
                // caller gets no error.
                Directory.Delete(path, true);
            }catch(Exception e)
            {
                
            }
        }
        
        public ObservableCollection<Articulo> buscarArticulos(string txt, int MoN)
        {
            FentevexWebService.FentevexWebService webService = new FentevexWebService.FentevexWebService();
            FentevexWebService.AuthHeader header = new FentevexWebService.AuthHeader();
            header.username = "FentevexIndice";
            header.password = "<password>";
            webService.AuthHeaderValue = header;

            ObservableCollection<Articulo> result = new ObservableCollection<Articulo>();

            // -1 searches both kinds. News results come first in the collection and manual results
            // follow.
            if (MoN == 1 || MoN == -1)
            {
                string[] novs = webService.buscarArticulos(txt, 1);
                foreach (string id in novs)
                {
                    // The service returns ids only. Articles are resolved from the local indices,
                    // and ids missing there (null) are dropped silently.
                    NovedadHistorial nov = DataParserController.getDataParserController().obtenerNovedad(Convert.ToInt32(id));
                    if (nov != null)
                        result.Add(nov);
                }

            }
            if (MoN == 0 || MoN == -1)
            {
                string[] nodos = webService.buscarArticulos(txt, 0);
                foreach (string id in nodos)
                {
                    NodoItem nodo = DataParserController.getDataParserController().obtenerNodoItemManual(Convert.ToInt32(id));
                    if (nodo != null)
                        result.Add(nodo);
                }
            }
            return result;
        }

        public void setTamTipografiaArchivo(double tam)
        {
            string dirNovCss = Path.Combine(getPathDescargas(), "Novedades", "css");
            string dirManCss = Path.Combine(getPathDescargas(), "Manual", "css");

            string nombreArchivoTipografia = "";
            // Thresholds: 0 or less uses the small stylesheet, 2 or more the large one, anything
            // between the normal one. For example, 0.5 and 1 give Normal and 2.5 gives Grande.
            if (tam <= 0)
            {
                nombreArchivoTipografia = "estilosFentevexChico.css";
            }
            else if (tam >= 2)
            {
                nombreArchivoTipografia = "estilosFentevexGrande.css";
            }
            else
            {
                nombreArchivoTipografia = "estilosFentevexNormal.css";
            }

            try
            {
                // The chosen variant overwrites estilosFentevex.css, the stylesheet name pages
                // load. If the news copy throws, the manual copy is skipped and the error is
                // swallowed.
                File.Copy(Path.Combine(dirNovCss, nombreArchivoTipografia), Path.Combine(dirNovCss, "estilosFentevex.css"), true);
                // Runs only when the news copy succeeded, so the two content types can end up with
                // different sizes.
                File.Copy(Path.Combine(dirManCss, nombreArchivoTipografia), Path.Combine(dirManCss, "estilosFentevex.css"), true);
            }
            catch { }

        }
    }
}
