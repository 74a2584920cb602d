/*
 * Maps each downloaded URL of a manual item to a local file under Documents/Descargas/Manual/<id>,
 * creating folders as needed, and notifies the open manual page when the download ends. The .html
 * entry must be resolved first: it is saved under the item title and stores its URL directory in
 * stripPath, which later resources remove from their URLs to rebuild their relative folders. Every
 * computed path is checked by comprobarRuta to stay inside the item folder, and Dispose drops the
 * file list and item.
 */
using JalriRio.Droid.Services;
using System;
using System.IO;
using Xamarin.Forms;

namespace JalriRio.Droid.Services
{
    public class DownloadPackManual : DownloadPackage
    {
        public DownloadPackManual(string[] _archivos, NodoItem man)
        {
            archivos = _archivos;
            this.articulo = man;
        }

        /// <summary>
        /// Only the page on top of PagesController is notified, and only if it shows this same item
        /// id; otherwise the result is discarded. stopLoading is posted to the UI thread.
        /// </summary>
        public override void finDownload(string errorText, int fatalError)
        {
            Page lastPage = PagesController.getPController().getLastPage();
            if (lastPage.GetType() == typeof(manualItemPage))
            {
                manualItemPage manPage = (manualItemPage)lastPage;
                if (manPage.nodoItem.id == articulo.id)
                {
                    Device.BeginInvokeOnMainThread(delegate {
                        manPage.stopLoading(errorText, fatalError);
                    });
                }
            }
        }

        public override void Dispose()
        {
            archivos = null;
            articulo = null;
        }

        public override string obtenerPathDownload(string archivo)
        {
            string pathMan = System.IO.Path.Combine(
             System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
             "Descargas", "Manual", articulo.id + "");

            if (Path.GetExtension(archivo) == ".html")
            {
                localPath = Path.Combine(pathMan, articulo.titulo);
                comprobarRuta(pathMan, localPath);
                stripPath = Path.GetDirectoryName(archivo);
                stripPath = stripPath.Replace("http:/", "http://").Replace("https:/", "https://");
            }
            else
            {
                localPath = Path.GetDirectoryName(archivo.Replace(stripPath, ""));
                System.Console.WriteLine("locapPath Replaced is : "+localPath);
                System.Console.WriteLine("archivo is : "+ archivo);
                string[] dirs = localPath.Split('/');
                string current_folder = "";
                foreach (var dir in dirs)
                {
                    current_folder = Path.Combine(current_folder, dir);
                    string _folder_path = Path.Combine(pathMan, current_folder);
                    comprobarRuta(pathMan, _folder_path);
                    if (!Directory.Exists(_folder_path))
                    {
                        Directory.CreateDirectory(_folder_path);
                    }
                    localPath = Path.Combine(_folder_path, Path.GetFileName(archivo));
                }              
                comprobarRuta(pathMan, localPath);
            }
            return localPath;
        }

        private static void comprobarRuta(string basePath, string path)
        {
            // GetFullPath resolves any .. segments, and the trailing separator on both sides keeps
            // a sibling such as .../12b from passing as inside .../12.
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.Ordinal))
            {
                throw new IOException("Ruta fuera de la carpeta de descarga: " + path);
            }
        }
    }
}
