// Stand-in for the content server's SOAP web service (FentevexWebService), which cannot be reached
// here. It computes every answer from a content folder (the setting FENTEVEX_CONTENIDO, or the
// sample content "contenido" beside this assembly) and serves that folder's files over a small HTTP
// server that listens only on 127.0.0.1. Nothing else is contacted; the AuthHeader is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace JalriRio.Droid.FentevexWebService
{
    public class AuthHeader
    {
        public string username;
        public string password;
    }

    /// <summary>
    /// MoN 0 is the manual (Manual/, IndiceManual.xml), 1 the news (Novedades/, IndiceNovedades.xml).
    /// An article's html is &lt;kind&gt;/&lt;id&gt;/&lt;id&gt;.html. A content folder that does not exist
    /// makes every call throw WebException, as an unreachable server does.
    /// </summary>
    public class FentevexWebService : IDisposable
    {
        public int Timeout { get; set; }
        public AuthHeader AuthHeaderValue { get; set; }

        public void Dispose()
        {
        }

        public string getUrlManual() { return urlIndice("IndiceManual.xml"); }
        public string getUrlNovedades() { return urlIndice("IndiceNovedades.xml"); }

        /// <summary>True when the server's index is newer than fecha, in whole seconds.</summary>
        public bool chequearFechaManual(DateTime fecha) { return fechaIndice("IndiceManual.xml") > fecha; }
        public bool chequearFechaNovedades(DateTime fecha) { return fechaIndice("IndiceNovedades.xml") > fecha; }
        public DateTime getFechaNovedades() { return fechaIndice("IndiceNovedades.xml"); }

        /// <summary>
        /// The article's html URL (for an id in the index, whether or not the file is there), then
        /// the files its html references inside the article's folder.
        /// </summary>
        public string[] obtenerArchivosADescargar(int id, int MoN)
        {
            string tipo = MoN == 0 ? "Manual" : "Novedades";
            if (!entradas(MoN).Any(e => (int)e.Element("Id") == id))
                return new string[0];
            var archivos = new List<string> { url(tipo + "/" + id + "/" + id + ".html") };
            string html = rutaHtml(id, MoN);
            if (File.Exists(html))
                foreach (Match m in Regex.Matches(File.ReadAllText(html), "(?:src|href)=\"([^\"]+)\""))
                {
                    string referencia = m.Groups[1].Value;
                    if (!referencia.Contains(":") && !referencia.StartsWith("/") && !referencia.StartsWith("..") && !referencia.StartsWith("#"))
                        archivos.Add(url(tipo + "/" + id + "/" + referencia));
                }
            return archivos.Distinct().ToArray();
        }

        public string obtenerUrl(int id, int MoN)
        {
            return File.Exists(rutaHtml(id, MoN)) ? url((MoN == 0 ? "Manual/" : "Novedades/") + id + "/" + id + ".html") : "";
        }

        public int obtenerIdArticuloFromUrl(string url, int MoN)
        {
            carpeta();
            Match m = Regex.Match(url ?? "", "/" + (MoN == 0 ? "Manual" : "Novedades") + "/(\\d+)/");
            return m.Success ? int.Parse(m.Groups[1].Value) : -1;
        }

        /// <summary>Ids of the articles whose text holds txt, ignoring case.</summary>
        public string[] buscarArticulos(string txt, int MoN)
        {
            return entradas(MoN).Select(e => (int)e.Element("Id"))
                .Where(id => File.Exists(rutaHtml(id, MoN)) &&
                    Regex.Replace(File.ReadAllText(rutaHtml(id, MoN)), "<[^>]+>", " ").IndexOf(txt ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0)
                .OrderBy(id => id).Select(id => id.ToString()).ToArray();
        }

        static string carpeta()
        {
            string valor = Environment.GetEnvironmentVariable("FENTEVEX_CONTENIDO");
            string dir = string.IsNullOrEmpty(valor) ? Path.Combine(AppContext.BaseDirectory, "contenido") : valor;
            if (!Directory.Exists(dir))
                throw new WebException("No se pudo conectar con el servidor de contenidos.", WebExceptionStatus.ConnectFailure);
            return dir;
        }

        static string rutaHtml(int id, int MoN)
        {
            return Path.Combine(carpeta(), MoN == 0 ? "Manual" : "Novedades", id.ToString(), id + ".html");
        }

        static IEnumerable<XElement> entradas(int MoN)
        {
            string indice = Path.Combine(carpeta(), MoN == 0 ? "IndiceManual.xml" : "IndiceNovedades.xml");
            return File.Exists(indice) ? XDocument.Load(indice).Descendants(MoN == 0 ? "Item" : "Novedad").ToList() : new List<XElement>();
        }

        static string urlIndice(string nombre)
        {
            return File.Exists(Path.Combine(carpeta(), nombre)) ? url(nombre) : "-1";
        }

        /// <summary>The index's last write, in whole seconds as the app sends its dates; MinValue when there is none.</summary>
        static DateTime fechaIndice(string nombre)
        {
            string ruta = Path.Combine(carpeta(), nombre);
            if (!File.Exists(ruta))
                return DateTime.MinValue;
            DateTime fecha = File.GetLastWriteTime(ruta);
            return fecha.AddTicks(-(fecha.Ticks % TimeSpan.TicksPerSecond));
        }

        // ---- The HTTP server for the content folder's files ----

        static string prefijo;
        static readonly object candado = new object();

        static string url(string rutaRelativa)
        {
            lock (candado)
            {
                if (prefijo == null)
                {
                    var sonda = new TcpListener(IPAddress.Loopback, 0);
                    sonda.Start();
                    int puerto = ((IPEndPoint)sonda.LocalEndpoint).Port;
                    sonda.Stop();
                    var servidor = new HttpListener();
                    servidor.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
                    servidor.Start();
                    new Thread(() => { while (true) try { servir(servidor.GetContext()); } catch (HttpListenerException) { } }) { IsBackground = true }.Start();
                    prefijo = "http://127.0.0.1:" + puerto + "/";
                }
            }
            return prefijo + string.Join("/", rutaRelativa.Split('/').Select(Uri.EscapeDataString));
        }

        /// <summary>Answers with the file of the current content folder, or 404.</summary>
        static void servir(HttpListenerContext contexto)
        {
            var respuesta = contexto.Response;
            try
            {
                string relativa = Uri.UnescapeDataString(contexto.Request.Url.AbsolutePath).TrimStart('/');
                string ruta = Path.Combine(carpeta(), relativa);
                if (relativa.Contains("..") || !File.Exists(ruta))
                {
                    respuesta.StatusCode = 404;
                }
                else
                {
                    byte[] datos = File.ReadAllBytes(ruta);
                    respuesta.ContentLength64 = datos.Length;
                    respuesta.OutputStream.Write(datos, 0, datos.Length);
                }
            }
            catch (WebException)
            {
                respuesta.StatusCode = 404;
            }
            respuesta.Close();
        }
    }
}
