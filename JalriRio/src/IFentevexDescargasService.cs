/*
 * Declares the contract for a service over locally stored content: it checks whether index files
 * and item files exist, reports dates as ints, resolves file paths and URLs for NodoItem and
 * Novedad entries, downloads, saves and deletes files, and searches Articulo entries. Several
 * members take an int named MoN beside the item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using Xamarin.Forms;

namespace JalriRio
{
    public interface IFentevexDescargasService
    {
        bool existeIndiceManual();
        bool existeIndiceNovedades();
        int chequearFechaManual();
        int chequearFechaNovedades();
        /// <summary>
        /// Overloaded by parameter type, so a NodoItem or a Novedad selects the matching check at
        /// compile time.
        /// </summary>
        bool existeArchivo(NodoItem nodo);
        bool existeArchivo(Novedad nov);
        List<int> getIdDescargas(int MoN);

        string getPathDescargaManualXml();
        string getPathDescargaNovedadesXml();
        string getPathFavoritos();
        string getPathArticulosVistos();
        string getPathDescargados();
        string getPathFechas();
        string getPathSettings();
        double getMBDescargados();
        string getPathDescargas();

        string getUrlItemManual(NodoItem nodo);
        string getUrlItemNovedad(Novedad nov);
        int getIdArticuloFromUrl(string url, int MoN);
        string getPathFileNodo(NodoItem nodo);
        string getPathFileNovedad(Novedad nov);
        string getStringHtmlNodo(NodoItem nodo);
        string getStringHtmlNovedad(Novedad nov);
        void crearCarpetaDescargas();
        void eliminarArchivo(Articulo art, int MoN);
        void guardarArchivoXml(string path, XDocument xdoc);
        void descargarNovedadArchivo(Novedad nov);
        void descargarManualArchivo(NodoItem id);
        void descargarManualXml();
        void descargarNovedadesXml();
        /// <summary>
        /// Returns an ObservableCollection, which raises change notifications to views bound to it.
        /// </summary>
        ObservableCollection<Articulo> buscarArticulos(string txt, int MoN);
        void setTamTipografiaArchivo(double tamTipografia);
        void cerrarAPP();
    }
}
