// Part of the stand-in for the content server's SOAP web service: reads the content folder
// (FENTEVEX_CONTENIDO, or "contenido" beside the assembly) that holds the server's whole state.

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
    internal static class Contenido
    {
        internal const string VariableEntorno = "FENTEVEX_CONTENIDO";

        private static readonly Regex RegexEtiquetas = new Regex("<[^>]+>", RegexOptions.Compiled);
        private static readonly Regex RegexReferencias = new Regex(
            "\\b(?:src|href)\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)')",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex RegexEsquema = new Regex("^[A-Za-z][A-Za-z0-9+.\\-]*:", RegexOptions.Compiled);

        /// <summary>The content folder currently configured (read on every call).</summary>
        internal static string Carpeta()
        {
            string valor = Environment.GetEnvironmentVariable(VariableEntorno);
            if (string.IsNullOrWhiteSpace(valor))
                valor = Path.Combine(AppContext.BaseDirectory, "contenido");
            return Path.GetFullPath(valor);
        }

        /// <summary>The content folder; throws WebException (server unreachable) when it does not exist.</summary>
        internal static string CarpetaExistente()
        {
            string carpeta = Carpeta();
            if (!Directory.Exists(carpeta))
                throw new WebException(
                    "No se pudo conectar con el servidor de contenidos (no existe la carpeta de contenido '" + carpeta + "').",
                    WebExceptionStatus.ConnectFailure);
            return carpeta;
        }

        internal static string Tipo(int MoN)
        {
            return MoN == 0 ? "Manual" : "Novedades";
        }

        internal static string RutaArticulo(string carpeta, string tipo, int id)
        {
            string idTexto = id.ToString(CultureInfo.InvariantCulture);
            return Path.Combine(carpeta, tipo, idTexto, idTexto + ".html");
        }

        internal static DateTime TruncarASegundos(DateTime fecha)
        {
            return new DateTime(fecha.Ticks - fecha.Ticks % TimeSpan.TicksPerSecond, fecha.Kind);
        }

        /// <summary>Index entries (Item for the manual, Novedad for news), anywhere in the file.</summary>
        private static IEnumerable<XElement> Entradas(string carpeta, int MoN)
        {
            string ruta = Path.Combine(carpeta, MoN == 0 ? "IndiceManual.xml" : "IndiceNovedades.xml");
            if (!File.Exists(ruta))
                return Enumerable.Empty<XElement>();
            XDocument doc;
            try
            {
                doc = XDocument.Load(ruta);
            }
            catch (XmlException)
            {
                // An unreadable index lists nothing.
                return Enumerable.Empty<XElement>();
            }
            return doc.Descendants(MoN == 0 ? "Item" : "Novedad").ToList();
        }

        private static bool IdDe(XElement entrada, out int id)
        {
            id = -1;
            XElement e = entrada.Element("Id");
            return e != null && int.TryParse(e.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
        }

        internal static bool IdEnIndice(string carpeta, int id, int MoN)
        {
            foreach (XElement entrada in Entradas(carpeta, MoN))
            {
                int actual;
                if (IdDe(entrada, out actual) && actual == id)
                    return true;
            }
            return false;
        }

        internal static Dictionary<int, string> TitulosIndice(string carpeta, int MoN)
        {
            Dictionary<int, string> titulos = new Dictionary<int, string>();
            foreach (XElement entrada in Entradas(carpeta, MoN))
            {
                int id;
                XElement titulo = entrada.Element("Titulo");
                if (IdDe(entrada, out id) && titulo != null && !titulos.ContainsKey(id))
                    titulos.Add(id, titulo.Value);
            }
            return titulos;
        }

        /// <summary>Text of an html page: tags removed, entities decoded.</summary>
        internal static string TextoPlano(string html)
        {
            return WebUtility.HtmlDecode(RegexEtiquetas.Replace(html, " "));
        }

        /// <summary>
        /// Relative paths (forward slashes, unescaped) that the html references with src/href and
        /// that stay inside the article folder, in order of appearance (duplicates included).
        /// Skips absolute URLs (any scheme, or starting with "//" or "/"), "#..." anchors, and
        /// anything starting with "../" or containing a ".." segment.
        /// </summary>
        internal static IEnumerable<string> ReferenciasRelativas(string html)
        {
            foreach (Match m in RegexReferencias.Matches(html))
            {
                string valor = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
                string rel = NormalizarReferencia(valor);
                if (rel != null)
                    yield return rel;
            }
        }

        private static string NormalizarReferencia(string valor)
        {
            string v = WebUtility.HtmlDecode(valor ?? "").Trim();
            if (v.Length == 0 || v.StartsWith("#") || v.StartsWith("/") || v.StartsWith("\\") || RegexEsquema.IsMatch(v))
                return null;
            int corte = v.IndexOfAny(new[] { '?', '#' });
            if (corte >= 0)
                v = v.Substring(0, corte);
            try
            {
                v = Uri.UnescapeDataString(v);
            }
            catch (UriFormatException)
            {
                return null;
            }
            v = v.Replace('\\', '/');
            if (v.StartsWith("/"))
                return null;

            List<string> partes = new List<string>();
            foreach (string parte in v.Split('/'))
            {
                if (parte.Length == 0 || parte == ".")
                    continue;
                if (parte == ".." || parte.IndexOf('\0') >= 0)
                    return null;
                partes.Add(parte);
            }
            if (partes.Count == 0)
                return null;
            return string.Join("/", partes);
        }
    }
}
