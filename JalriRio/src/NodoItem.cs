/*
 * Models the manual's outline: Nodo adds level, order and a dotted index to Articulo, NodoItem is
 * a readable leaf, and NodoDesplegable is an expandable branch holding child nodes. Leaves persist
 * favorite, seen and downloaded state by loading an XML file whose path comes from the platform
 * service, appending or editing one element, and handing the document back to the same service to
 * store. Branch indices are built from the parent at construction time, so a parent must have its
 * own index set before its children are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
    public abstract class Nodo : Articulo
    {
        private int _orden;
        private int _nivel;
        private string _indice;
        /// <summary>
        /// Not assigned by the constructors shown; NodoDesplegable's parent argument is used only
        /// to compute indice.
        /// </summary>
        public Nodo parent;

        public int nivel {
            get {
                return _nivel;
            }
            set {
                _nivel = value;
            }
        }

        public int orden
        {
            get
            {
                return _orden;
            }
            set
            {
                _orden = value;
            }
        }

        /// <summary>
        /// Dotted position such as 3.1.4; NodoItem's constructors leave it null.
        /// </summary>
        public string indice {
            get {
                return _indice;
            }
            set  {
                _indice = value;
            }
        }
    }

    public class NodoItem : Nodo
    {
        public NodoItem(int _id, int _orden,int _nivel, string _titulo,string _descripcion, string _fecha)
        {

            id = _id;
            orden = _orden;
            nivel = _nivel;
            titulo = _titulo;
            desc = _descripcion;
            fecha = _fecha;

        }

        public NodoItem()
        {
        }

        public void saveFavorito()
        {
            // The early return keeps the id from being appended twice while fav is already true.
            if (fav)
            {
                return;
            }
            // Set before the file is touched, so the PropertyChanged notification fires even if
            // loading or saving then throws.
            fav = true;
            string path = DependencyService.Get<IFentevexDescargasService>().getPathFavoritos();
            var doc = XDocument.Load(path);
            XElement elem = new XElement("Id", id.ToString());
            // The file must have a Favoritos root with a FavoritosManual child, or Element returns
            // null and Add throws.
            doc.Element("Favoritos").Element("FavoritosManual").Add(elem);
            DependencyService.Get<IFentevexDescargasService>().guardarArchivoXml(path, doc);
        }

        public void saveVisto()
        {
            fechaVisto = DateTime.Now;
            string path = DependencyService.Get<IFentevexDescargasService>().getPathArticulosVistos();
            var doc = XDocument.Load(path);
            // Each stored Id text must parse as an integer, since Convert.ToInt32 throws
            // FormatException otherwise; elem is the first Id matching this node's id, or null.
            var elem = doc.Descendants("VistosManual").Elements("Articulo").Elements("Id").Where((x) => Convert.ToInt32(x.Value) == id).FirstOrDefault();
            // A new Articulo entry is appended when the in-memory flag is false or no stored entry
            // exists; only when both say seen is the stored date overwritten instead.
            if (!visto || elem == null) {
                visto = true;
                XElement idElement = new XElement("Id", id.ToString());
                XElement dateVisto = new XElement("FechaVisto", fechaVisto.ToString());
                XElement articuloElement = new XElement("Articulo", idElement, dateVisto);
                doc.Element("Vistos").Element("VistosManual").Add(articuloElement);
            } else
            {
                // elem is the Id element, so its parent Articulo holds the FechaVisto sibling that
                // gets the new time.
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
            // FechaAgregado records the item's own fecha, not the time of the download.
            XElement dateDesc = new XElement("FechaAgregado", fecha);
            XElement elem = new XElement("Articulo", idElement, dateDesc);
            doc.Element("Descargados").Element("DescargadosManual").Add(elem);
            DependencyService.Get<IFentevexDescargasService>().guardarArchivoXml(path, doc);
        }
    }

    public class NodoDesplegable : Nodo, System.ComponentModel.INotifyPropertyChanged
    {
        private bool _expandido;
        private List<Nodo> _children;

        /// <summary>
        /// Declared again on this class; the expandido setter raises this event.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
      
        public List<Nodo> children
        {
            get {
                return _children;
            }
            set { 
                _children = value;
            }
        }
   
        public bool expandido
        {
            get
            {
                return _expandido;
            }
            set
            {
                if(_expandido != value)
                {
                    _expandido = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this,new System.ComponentModel.PropertyChangedEventArgs("expandido"));
                    }
                }
            }
        }

        public NodoDesplegable(int _id, int _orden, int _nivel, string _titulo,Nodo parent = null)
        {
            id = _id;
            orden = _orden;
            nivel = _nivel;

            titulo = _titulo;
            if (parent != null)
            {
                if (parent.indice != null)
                {
                    // Spaces are stripped from the parent index before appending, e.g. parent
                    // indice "3. 1" with orden 4 gives "3.1.4".
                    indice = parent.indice.Replace(" ", "") + '.' + orden.ToString();
                } else
                {
                    // A parent without an index contributes its orden, e.g. parent orden 3 with
                    // orden 4 gives "3.4".
                    indice = parent.orden.ToString() + '.' + orden.ToString();
                }
                
            } else
            {
                // Top-level nodes use their orden alone, e.g. orden 4 gives "4".
                indice = orden.ToString();
            }

        }
    }
}
