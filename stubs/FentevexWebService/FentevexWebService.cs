// Stand-in for the content server's SOAP web service (FentevexWebService). The real server
// cannot be reached here, so this class computes every answer from a local content folder
// (the environment variable FENTEVEX_CONTENIDO, or the folder "contenido" beside this assembly)
// and serves that folder's files over a small local HTTP server that listens only on 127.0.0.1.
// Nothing else is contacted. The AuthHeader is accepted and never checked.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace JalriRio.Droid.FentevexWebService
{
    /// <summary>SOAP authentication header of the real service. The stand-in never checks it.</summary>
    public class AuthHeader
    {
        public string username;
        public string password;
    }

    /// <summary>
    /// Stand-in for the content server's SOAP client proxy. MoN selects the source: 0 = manual
    /// (Manual/, IndiceManual.xml), any other value = news (Novedades/, IndiceNovedades.xml).
    /// Every service method throws <see cref="WebException"/> when the content folder does not
    /// exist, as the real client does when the server is unreachable.
    /// </summary>
    public class FentevexWebService : IDisposable
    {
        private const string IndiceManual = "IndiceManual.xml";
        private const string IndiceNovedades = "IndiceNovedades.xml";

        public FentevexWebService()
        {
            Timeout = 100000;
        }

        /// <summary>Kept for compatibility; the stand-in answers locally and does not use it.</summary>
        public int Timeout { get; set; }

        public AuthHeader AuthHeaderValue { get; set; }

        public void Dispose()
        {
            // Nothing to release: the local HTTP server is shared by the whole process.
        }

        // ------------------------------------------------------------------ index URLs and dates

        public string getUrlManual()
        {
            return urlIndice(IndiceManual);
        }

        public string getUrlNovedades()
        {
            return urlIndice(IndiceNovedades);
        }

        public bool chequearFechaManual(DateTime fecha)
        {
            return indiceMasNuevo(IndiceManual, fecha);
        }

        public bool chequearFechaNovedades(DateTime fecha)
        {
            return indiceMasNuevo(IndiceNovedades, fecha);
        }

        /// <summary>
        /// Last-write time (local) of IndiceNovedades.xml truncated to whole seconds;
        /// DateTime.MinValue when the server has no news index.
        /// </summary>
        public DateTime getFechaNovedades()
        {
            string carpeta = Contenido.CarpetaExistente();
            string ruta = Path.Combine(carpeta, IndiceNovedades);
            if (!File.Exists(ruta))
                return DateTime.MinValue;
            return Contenido.TruncarASegundos(File.GetLastWriteTime(ruta));
        }

        // ------------------------------------------------------------------ articles

        /// <summary>
        /// URLs of the article's files: the html first (listed even if missing, when the id is in
        /// the index), then each relative file the html references inside the article folder, once
        /// each, in order of appearance. Empty when the id is not in the index.
        /// </summary>
        public string[] obtenerArchivosADescargar(int id, int MoN)
        {
            string carpeta = Contenido.CarpetaExistente();
            string tipo = Contenido.Tipo(MoN);

            if (!Contenido.IdEnIndice(carpeta, id, MoN))
                return new string[0];

            string idTexto = id.ToString(CultureInfo.InvariantCulture);
            string relHtml = tipo + "/" + idTexto + "/" + idTexto + ".html";
            List<string> urls = new List<string>();
            urls.Add(ServidorLocal.Url(relHtml));

            string rutaHtml = Contenido.RutaArticulo(carpeta, tipo, id);
            if (File.Exists(rutaHtml))
            {
                string html = File.ReadAllText(rutaHtml);
                HashSet<string> vistos = new HashSet<string>(StringComparer.Ordinal);
                vistos.Add(idTexto + ".html");
                foreach (string rel in Contenido.ReferenciasRelativas(html))
                {
                    if (vistos.Add(rel))
                        urls.Add(ServidorLocal.Url(tipo + "/" + idTexto + "/" + rel));
                }
            }
            return urls.ToArray();
        }

        /// <summary>URL of the article's html when that file exists on the server, else "".</summary>
        public string obtenerUrl(int id, int MoN)
        {
            string carpeta = Contenido.CarpetaExistente();
            string tipo = Contenido.Tipo(MoN);
            if (id < 0 || !File.Exists(Contenido.RutaArticulo(carpeta, tipo, id)))
                return "";
            string idTexto = id.ToString(CultureInfo.InvariantCulture);
            return ServidorLocal.Url(tipo + "/" + idTexto + "/" + idTexto + ".html");
        }

        /// <summary>
        /// The id in a URL of the form .../Manual/&lt;id&gt;/... (MoN 0) or .../Novedades/&lt;id&gt;/...
        /// (other MoN); -1 when the URL has none.
        /// </summary>
        public int obtenerIdArticuloFromUrl(string url, int MoN)
        {
            Contenido.CarpetaExistente();
            if (string.IsNullOrEmpty(url))
                return -1;
            string tipo = Contenido.Tipo(MoN);
            string ruta = url.Replace('\\', '/');
            Match m = Regex.Match(ruta, "/" + tipo + "/([0-9]+)/", RegexOptions.IgnoreCase);
            if (!m.Success)
                return -1;
            int id;
            if (!int.TryParse(m.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out id))
                return -1;
            return id;
        }

        /// <summary>
        /// Ids (as strings) of the articles whose html text (tags stripped, entities decoded) or
        /// index title contains txt, ignoring case, sorted ascending. Only articles that have an
        /// html file on the server are searched. Empty for a null or blank txt.
        /// </summary>
        public string[] buscarArticulos(string txt, int MoN)
        {
            string carpeta = Contenido.CarpetaExistente();
            if (string.IsNullOrWhiteSpace(txt))
                return new string[0];

            string tipo = Contenido.Tipo(MoN);
            string carpetaTipo = Path.Combine(carpeta, tipo);
            if (!Directory.Exists(carpetaTipo))
                return new string[0];

            Dictionary<int, string> titulos = Contenido.TitulosIndice(carpeta, MoN);
            List<int> encontrados = new List<int>();

            foreach (string dir in Directory.GetDirectories(carpetaTipo))
            {
                string nombre = Path.GetFileName(dir);
                int id;
                if (!Regex.IsMatch(nombre, "^[0-9]+$") ||
                    !int.TryParse(nombre, NumberStyles.None, CultureInfo.InvariantCulture, out id))
                    continue;
                string rutaHtml = Path.Combine(dir, nombre + ".html");
                if (!File.Exists(rutaHtml))
                    continue;

                string texto = Contenido.TextoPlano(File.ReadAllText(rutaHtml));
                string titulo;
                bool acierto = texto.IndexOf(txt, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    (titulos.TryGetValue(id, out titulo) && titulo.IndexOf(txt, StringComparison.OrdinalIgnoreCase) >= 0);
                if (acierto && !encontrados.Contains(id))
                    encontrados.Add(id);
            }

            encontrados.Sort();
            return encontrados.Select(i => i.ToString(CultureInfo.InvariantCulture)).ToArray();
        }

        // ------------------------------------------------------------------ helpers

        private static string urlIndice(string nombre)
        {
            string carpeta = Contenido.CarpetaExistente();
            if (!File.Exists(Path.Combine(carpeta, nombre)))
                return "-1";
            return ServidorLocal.Url(nombre);
        }

        private static bool indiceMasNuevo(string nombre, DateTime fecha)
        {
            string carpeta = Contenido.CarpetaExistente();
            string ruta = Path.Combine(carpeta, nombre);
            if (!File.Exists(ruta))
                return false;
            DateTime servidor = Contenido.TruncarASegundos(File.GetLastWriteTime(ruta));
            return servidor.Ticks > Contenido.TruncarASegundos(fecha).Ticks;
        }
    }
}
