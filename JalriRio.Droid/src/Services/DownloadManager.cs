using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JalriRio.Droid.Services
{
    /// <summary>
    /// Downloads a package's files in order, off the UI thread. A failing .html is fatal and ends
    /// the download; any other failing file is a partial error named in errorText. The finished
    /// package is handed back on the main thread, after the push of the page that started it.
    /// </summary>
    public static class DownloadManager
    {
        public static void descargar(DownloadPackage pack)
        {
            Task.Run(() =>
            {
                string errorText = "";
                int fatalError = 0;
                using (WebClient webClient = new WebClient())
                {
                    foreach (string archivo in pack.archivos)
                    {
                        try
                        {
                            webClient.DownloadFile(archivo, pack.obtenerPathDownload(archivo));
                        }
                        catch (Exception e)
                        {
                            if (Path.GetExtension(archivo) == ".html")
                            {
                                fatalError = 1;
                                errorText = archivo + ": " + e.Message;
                                break;
                            }
                            errorText += archivo + ": " + e.Message + "\n";
                        }
                    }
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    pack.finDownload(errorText, fatalError);
                    pack.Dispose();
                });
            });
        }
    }
}
