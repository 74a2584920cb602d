/*
 * Holds one search result's title, description, URL, date and image source as settable properties,
 * and can strip markup from the description in place.
 */
using System;
using System.Text.RegularExpressions;

namespace JalriRio
{
	public class ResBusqueda
	{
		private String _imgSrc;
		private String _titulo;
		private String _desc;
		private String _fecha;
		private String _url;

		public String fecha{ get { return _fecha; } set { _fecha = value; } }
		public String titulo{ get { return _titulo; } set { _titulo = value; } }
		public String imgSrc{ get { return _imgSrc; } set { _imgSrc = value; } }
		public String desc{ get { return _desc; } set { _desc = value; } }
		public String url{ get { return _url; } set { _url = value; } }

		public ResBusqueda (String title, String descripcion, String urlParameter, String date, String imgSource)
		{
			titulo = title;
			desc = descripcion;
			url = urlParameter;
			fecha = date;
			imgSrc = imgSource;
		}

		public void limpiarHtmlTags ()
		{
			// Removes every run from '<' to the next '>' and each literal &nbsp; entity, then
			// trims; for example "<p>Hola&nbsp;mundo</p> " becomes "Holamundo". Regex.Replace
			// throws if the description is null.
			this._desc = Regex.Replace (this._desc, "<[^>]+>|&nbsp;", "").Trim ();
		}
	}
}
