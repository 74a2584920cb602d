/*
 * Resolves local paths under Documents/Descargas/Novedades/<id> for a news item's downloaded files
 * and reports completion to whichever news page shows that item. An .html file must come first: it
 * is stored under the item title and sets stripPath, the URL directory that the remaining
 * resources strip off to get their relative folders. comprobarRuta rejects any path that leaves
 * the item folder by throwing IOException. Dispose nulls the file list and the item.
 */
using JalriRio.Droid.Services;
using System;
using System.IO;
using Xamarin.Forms;

namespace JalriRio.Droid.Services
{
    public class DownloadPackNovedad : DownloadPackage
    {
        public DownloadPackNovedad(string[] _archivos, Novedad novedad)
        {
            archivos = _archivos;
            this.articulo = novedad;
        }

        /// <summary>
        /// Keeps the per-instance order rule: stripPath is only set by the .html branch, so
        /// resources resolved in a later call rely on it.
        /// </summary>
        public override string obtenerPathDownload(string archivo)
        {
            string pathNov = System.IO.Path.Combine(
             System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
             "Descargas", "Novedades", articulo.id + "");

            if (Path.GetExtension(archivo) == ".html")
            {
                localPath = Path.Combine(pathNov, articulo.titulo);
                comprobarRuta(pathNov, localPath);
                stripPath = Path.GetDirectoryName(archivo);
                stripPath = stripPath.Replace("http:/", "http://").Replace("https:/", "https://");
            }
            else
            {
                // A URL outside stripPath keeps its full text, so its host-based segments become
                // nested folders, all still checked against pathNov.
                localPath = Path.GetDirectoryName(archivo.Replace(stripPath, ""));
                System.Console.WriteLine("locapPath Replaced is : " + localPath);
                System.Console.WriteLine("archivo is : " + archivo);
                string[] dirs = localPath.Split('/');
                string current_folder = "";
                // Folders are checked against pathNov before creation, so a ".." segment that
                // escapes throws before anything is written.
                foreach (var dir in dirs)
                {
                    current_folder = Path.Combine(current_folder, dir);
                    string _folder_path = Path.Combine(pathNov, current_folder);
                    comprobarRuta(pathNov, _folder_path);
                    if (!Directory.Exists(_folder_path))
                    {
                        Directory.CreateDirectory(_folder_path);
                    }
                    localPath = Path.Combine(_folder_path, Path.GetFileName(archivo));
                }
                comprobarRuta(pathNov, localPath);
            }
            return localPath;
        }

        private static void comprobarRuta(string basePath, string path)
        {
            // Comparing full paths with a trailing separator means pathNov itself passes, while
            // .../7x does not pass as inside .../7.
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.Ordinal))
            {
                throw new IOException("Ruta fuera de la carpeta de descarga: " + path);
            }
        }

        /// <summary>
        /// The top page is tried first; if it is not this item's page, the page stored as the
        /// current news item page is tried, so completion still reaches it when another page sits
        /// above it.
        /// </summary>
        public override void finDownload(string errorText, int fatalError)
        {
            if (PagesController.getPController().getLastPage().GetType() == typeof(novedadesItem))
            {
                novedadesItem novPage = (novedadesItem)PagesController.getPController().getLastPage();
                if (novPage.nov.id == articulo.id)
                {
                    Device.BeginInvokeOnMainThread(delegate {
                        novPage.stopLoading(errorText, fatalError);
                    });
                    // Returning here keeps the fallback from calling stopLoading a second time
                    // when both checks find the same page.
                    return;
                }
            }
            if (PagesController.getPController().getCurrentNovedadItemPage() != null)
            {
                novedadesItem novPage = PagesController.getPController().getCurrentNovedadItemPage();
                if (novPage.nov.id == articulo.id)
                {
                    Device.BeginInvokeOnMainThread(delegate {
                        novPage.stopLoading(errorText, fatalError);
                    });
                }
            }
        }

        /// <summary>
        /// Clears the references so the file list and item are not kept alive by this package.
        /// </summary>
        public override void Dispose()
        {
            archivos = null;
            articulo = null;
        }
    }
}
