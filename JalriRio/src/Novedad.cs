/*
 * Holds news items grouped by company: Empresa is a plain record with an ObservableCollection of
 * Novedad entries, and Novedad is an Articulo that stores favorite, seen and downloaded state in
 * the same XML files as manual leaves but under their Novedades sections. Marking a news item as
 * seen for the first time also clears its esNovedad flag.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;

namespace JalriRio
{
    public class Empresa
    {
        public int id;
        public string nombre;
        public int orden;
        public string iconSource;
        /// <summary>
        /// Left null by the constructor until assigned elsewhere.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Novedad> novedades;
        public Empresa(int _id, string _nombre,int _orden, string iconSrc)
        {
            id = _id;
            nombre = _nombre;
            orden = _orden;
            // iconSrc must not be null, as ToLower is called on it; e.g. "Logo.PNG" is stored as
            // "logo.png".
            iconSource = iconSrc.ToLower();
        }
    }

    public class Novedad : Articulo
    {
        private bool _esNovedad;
        /// <summary>
        /// The setter raises no PropertyChanged, so views bound to it do not update when saveVisto
        /// clears it.
        /// </summary>
        public bool esNovedad { 
            get {
                return _esNovedad;
            }
            set {
                _esNovedad = value;
            }
        }

        public Novedad(int _id,string _titulo, string _desc, string _fecha)
        {
            id = _id;
            titulo = _titulo;
            desc = _desc;
            fecha = _fecha;
        }

        public Novedad()
        {
        }

        public void saveFavorito()
        {
            if (fav)
            {
                return;
            }
            fav = true;
            string path = DependencyService.Get<IFentevexDescargasService>().getPathFavoritos();
            var doc = XDocument.Load(path);
            XElement elem = new XElement("Id", id.ToString());
            // Same Favoritos file as NodoItem, but the id goes under FavoritosNovedades, so news
            // ids and manual ids are kept in separate lists.
            doc.Element("Favoritos").Element("FavoritosNovedades").Add(elem);
            DependencyService.Get<IFentevexDescargasService>().guardarArchivoXml(path, doc);
        }

        public void saveVisto()
        {
            fechaVisto = DateTime.Now;
            string path = DependencyService.Get<IFentevexDescargasService>().getPathArticulosVistos();
            var doc = XDocument.Load(path);
            var elem = doc.Descendants("VistosNovedades").Elements("Articulo").Elements("Id").Where((x) => Convert.ToInt32(x.Value) == id).FirstOrDefault();
            if (!visto || elem == null) { 
                visto = true;
                // Cleared only on the append branch; refreshing the date of an already recorded
                // item leaves esNovedad as it is.
                esNovedad = false;
                XElement idElement = new XElement("Id", id.ToString());
                XElement dateVisto = new XElement("FechaVisto", fechaVisto.ToString());
                XElement articuloElement = new XElement("Articulo", idElement, dateVisto);
                doc.Element("Vistos").Element("VistosNovedades").Add(articuloElement);
            } else
            {
                elem.Parent.Element("FechaVisto").Value = fechaVisto.ToString();
            }
            DependencyService.Get<IFentevexDescargasService>().guardarArchivoXml(path, doc);
        }

        public void saveDescargado()
        {
            if (descargado)
            {
                return;
            }
            descargado = true;
            string path = DependencyService.Get<IFentevexDescargasService>().getPathDescargados();
            var doc = XDocument.Load(path);
            XElement idElement = new XElement("Id", id.ToString());
            XElement dateDesc = new XElement("FechaAgregado", fecha);
            XElement elem = new XElement("Articulo", idElement, dateDesc);
            // Downloaded news go under DescargadosNovedades, with the item's fecha as
            // FechaAgregado.
            doc.Element("Descargados").Element("DescargadosNovedades").Add(elem);
            DependencyService.Get<IFentevexDescargasService>().guardarArchivoXml(path, doc);
        }
    }
}
