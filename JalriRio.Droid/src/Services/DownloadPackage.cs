using System;

namespace JalriRio.Droid.Services
{
    /// <summary>
    /// One article's download: the files to fetch (its .html first), where each one goes, and what
    /// the article page is told when DownloadManager has finished.
    /// </summary>
    public abstract class DownloadPackage : IDisposable
    {
        public string[] archivos;
        public Articulo articulo;
        /// <summary>
        /// Where the file being resolved goes; set by obtenerPathDownload.
        /// </summary>
        public string localPath;
        /// <summary>
        /// The html's URL folder, taken off the linked files' URLs to give their folders inside the
        /// article's folder.
        /// </summary>
        public string stripPath;

        public abstract string obtenerPathDownload(string archivo);
        public abstract void finDownload(string errorText, int fatalError);
        public abstract void Dispose();
    }
}
