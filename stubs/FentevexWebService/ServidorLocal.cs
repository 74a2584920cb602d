// Part of the stand-in for the content server's SOAP web service: a small HTTP file server,
// started lazily once per process on 127.0.0.1 and a free port, that serves the files of the
// CURRENT content folder (re-read on every request). It listens on nothing but 127.0.0.1.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace JalriRio.Droid.FentevexWebService
{
    internal static class ServidorLocal
    {
        private static readonly object Candado = new object();
        private static HttpListener listener;
        private static int puerto;

        /// <summary>Port of the local server, starting it on first use.</summary>
        internal static int Puerto
        {
            get
            {
                Iniciar();
                return puerto;
            }
        }

        /// <summary>http://127.0.0.1:&lt;port&gt;/&lt;relative path&gt; (segments escaped where needed).</summary>
        internal static string Url(string rutaRelativa)
        {
            string[] partes = rutaRelativa.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < partes.Length; i++)
                partes[i] = Uri.EscapeDataString(partes[i]);
            return "http://127.0.0.1:" + Puerto.ToString(CultureInfo.InvariantCulture) + "/" + string.Join("/", partes);
        }

        private static void Iniciar()
        {
            lock (Candado)
            {
                if (listener != null)
                    return;

                Exception ultimo = null;
                for (int intento = 0; intento < 10; intento++)
                {
                    int libre = PuertoLibre();
                    HttpListener l = new HttpListener();
                    l.Prefixes.Add("http://127.0.0.1:" + libre.ToString(CultureInfo.InvariantCulture) + "/");
                    try
                    {
                        l.Start();
                    }
                    catch (Exception e)
                    {
                        // Someone took the port between probing and binding: try another.
                        ultimo = e;
                        try { l.Close(); } catch { }
                        continue;
                    }
                    listener = l;
                    puerto = libre;
                    Thread hilo = new Thread(Atender);
                    hilo.IsBackground = true;
                    hilo.Name = "FentevexWebService servidor local";
                    hilo.Start(l);
                    return;
                }
                throw new WebException("No se pudo iniciar el servidor local de contenidos.", ultimo);
            }
        }

        private static int PuertoLibre()
        {
            TcpListener sonda = new TcpListener(IPAddress.Loopback, 0);
            sonda.Start();
            try
            {
                return ((IPEndPoint)sonda.LocalEndpoint).Port;
            }
            finally
            {
                sonda.Stop();
            }
        }

        private static void Atender(object estado)
        {
            HttpListener l = (HttpListener)estado;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    if (!l.IsListening)
                        return;
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Responder(ctx));
            }
        }

        private static void Responder(HttpListenerContext ctx)
        {
            HttpListenerResponse resp = ctx.Response;
            try
            {
                string metodo = ctx.Request.HttpMethod;
                if (metodo != "GET" && metodo != "HEAD")
                {
                    Texto(resp, 405, "Method Not Allowed");
                    return;
                }

                string ruta = RutaArchivo(RutaCruda(ctx.Request));
                if (ruta == null)
                {
                    Texto(resp, 404, "Not Found");
                    return;
                }

                byte[] datos;
                try
                {
                    datos = File.ReadAllBytes(ruta);
                }
                catch (Exception)
                {
                    Texto(resp, 404, "Not Found");
                    return;
                }

                resp.StatusCode = 200;
                resp.ContentType = TipoContenido(ruta);
                resp.ContentLength64 = datos.Length;
                if (metodo == "GET")
                    resp.OutputStream.Write(datos, 0, datos.Length);
            }
            catch (Exception)
            {
                // The client went away or the response failed; nothing else to do.
            }
            finally
            {
                try { resp.Close(); } catch { }
            }
        }

        /// <summary>
        /// The path exactly as the client sent it (before any "." / ".." folding that Uri does),
        /// without query or fragment, so that any ".." in the request can be refused.
        /// </summary>
        private static string RutaCruda(HttpListenerRequest req)
        {
            string crudo = req.RawUrl ?? "";
            int corte = crudo.IndexOfAny(new[] { '?', '#' });
            if (corte >= 0)
                crudo = crudo.Substring(0, corte);
            int esquema = crudo.IndexOf("://", StringComparison.Ordinal);
            if (esquema >= 0)
            {
                // Absolute-form request target: keep only the path.
                int barra = crudo.IndexOf('/', esquema + 3);
                crudo = barra >= 0 ? crudo.Substring(barra) : "/";
            }
            return crudo;
        }

        /// <summary>
        /// Full path of the requested file inside the current content folder, or null when the
        /// folder or file does not exist or the path tries to leave the folder.
        /// </summary>
        private static string RutaArchivo(string rutaUrl)
        {
            string carpeta = Contenido.Carpeta();
            if (!Directory.Exists(carpeta))
                return null;

            List<string> partes = new List<string>();
            foreach (string crudo in (rutaUrl ?? "").Split('/'))
            {
                if (crudo.Length == 0)
                    continue;
                string parte;
                try
                {
                    parte = Uri.UnescapeDataString(crudo);
                }
                catch (UriFormatException)
                {
                    return null;
                }
                if (parte == "." || parte == ".." || parte.IndexOf('/') >= 0 || parte.IndexOf('\\') >= 0 ||
                    parte.IndexOf('\0') >= 0 || parte.IndexOf(':') >= 0)
                    return null;
                partes.Add(parte);
            }
            if (partes.Count == 0)
                return null;

            string raiz = Path.GetFullPath(carpeta).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string completa = Path.GetFullPath(Path.Combine(raiz, Path.Combine(partes.ToArray())));
            if (!completa.StartsWith(raiz, StringComparison.Ordinal))
                return null;
            if (!File.Exists(completa))
                return null;
            return completa;
        }

        private static void Texto(HttpListenerResponse resp, int estado, string mensaje)
        {
            byte[] cuerpo = Encoding.UTF8.GetBytes(mensaje);
            resp.StatusCode = estado;
            resp.ContentType = "text/plain; charset=utf-8";
            resp.ContentLength64 = cuerpo.Length;
            resp.OutputStream.Write(cuerpo, 0, cuerpo.Length);
        }

        private static string TipoContenido(string ruta)
        {
            switch (Path.GetExtension(ruta).ToLowerInvariant())
            {
                case ".html":
                case ".htm": return "text/html; charset=utf-8";
                case ".xml": return "text/xml; charset=utf-8";
                case ".css": return "text/css; charset=utf-8";
                case ".js": return "application/javascript";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".svg": return "image/svg+xml";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }
    }
}
