/*
 * Abstract base for readable content items, holding id, title, description, date and per-item user
 * flags. Only fav and descargado raise PropertyChanged, and only when the value actually changes,
 * so bound views update for those two; the other setters just store the value.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
    public abstract class Articulo : System.ComponentModel.INotifyPropertyChanged
    {
        private string _titulo;
        private int _id;
        private string _descripcion;
        private string _fecha;
        private bool _descargado;
        private bool _fav;
        private bool _visto;
        private DateTime _fechaVisto;
        public bool necesitaActualizarDescarga = false;

        /// <summary>
        /// Raised with the property name as a string, which bound views match against their binding
        /// paths.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public string titulo
        {
            get
            {
                return _titulo;
            }
            set
            {
                _titulo = value;
            }
        }
        public bool fav
        {
            get
            {
                return _fav;
            }
            set
            {
                // The equality check keeps repeated assignments of the same value from firing
                // PropertyChanged.
                if (_fav != value)
                {
                    _fav = value;
                    // The event is null when no one has subscribed; the check avoids a
                    // NullReferenceException.
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("fav"));
                    }
                }
            }
        }

        public bool visto
        {
            get
            {
                return _visto;
            }
            // No PropertyChanged is raised here, so a binding on visto picks up the value only
            // when the binding is applied, as ViewManualCell does on each context change.
            set
            {
                _visto = value;
            }
        }

        public bool descargado
        {
            get
            {
                return _descargado;
            }
            set
            {
                if (_descargado != value)
                {
                    _descargado = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("descargado"));
                    }
                }
            }
        }

        public string desc
        {
            get
            {
                return _descripcion;
            }
            set
            {
                _descripcion = value;
            }
        }

        public string fecha
        {
            get
            {
                return _fecha;
            }
            set
            {
                _fecha = value;
            }
        }

        /// <summary>
        /// saveVisto in NodoItem and Novedad sets this to DateTime.Now; until something assigns it,
        /// it holds default(DateTime).
        /// </summary>
        public DateTime fechaVisto
        {
            get
            {
                return _fechaVisto;
            }
            set
            {
                _fechaVisto = value;
            }
        }

    }
}
