/*
 * Extends Novedad with one extra string, iconEmp. The constructor passes the id, title,
 * description and date to the base constructor and keeps the icon here.
 */
using System;
using Xamarin.Forms;

namespace JalriRio
{
    public class NovedadHistorial : Novedad
    {
        private string _iconEmp;
        public String iconEmp
        {
            get { return _iconEmp; }
            set { _iconEmp = value; }
        }

        public NovedadHistorial(int _id, string _titulo, string _desc, string _fecha, string icon) : base(_id, _titulo, _desc, _fecha)
            {
                iconEmp = icon;
            }
    }
}
