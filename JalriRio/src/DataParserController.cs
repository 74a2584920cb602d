/*
 * Loads and saves the app's article data through local XML files: a manual index and a news index,
 * fetched through IFentevexDescargasService, plus small bookkeeping files for seen, favourite and
 * downloaded articles, dates and settings. One shared instance from getDataParserController reads
 * the file paths from that service when it is built, and keeps the download quota and font size in
 * memory between loadSettings and saveSettings. Every reader reloads its file from disk on each
 * call. When a bookkeeping file is missing, the reader writes an empty skeleton and returns null
 * or an empty string, or leaves flags untouched; crearArchivos builds all skeletons at once. Index
 * readers build NodoItem, NodoDesplegable, Novedad and NovedadHistorial objects and pass each
 * article through loadFavorito, loadVisto and loadDescargado, which set its flags by matching its
 * id in the Manual or Novedades section of each file.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using System.Globalization;

namespace JalriRio
{
	/// <summary>
	/// Shared controller between the pages and the download service; apart from the path, quota and
	/// font-size fields it holds no state, so each call rereads XML from disk.
	/// </summary>
	public class DataParserController
	{
		//--------------------ATRIBUTOS-------------------------- 
		private static DataParserController dParser;
		/// <summary>
		/// Every path is read from the service once, while the singleton is being constructed, and
		/// kept for the life of the instance.
		/// </summary>
		private string pathManual = DependencyService.Get<IFentevexDescargasService> ().getPathDescargaManualXml ();
		private string pathNovedades = DependencyService.Get<IFentevexDescargasService> ().getPathDescargaNovedadesXml ();
		private string pathFavoritos = DependencyService.Get<IFentevexDescargasService> ().getPathFavoritos ();
		private string pathVistos = DependencyService.Get<IFentevexDescargasService> ().getPathArticulosVistos (); 
		private string pathFechas = DependencyService.Get<IFentevexDescargasService> ().getPathFechas ();
		private string pathSettings = DependencyService.Get<IFentevexDescargasService> ().getPathSettings ();
		private string pathDescargas = DependencyService.Get<IFentevexDescargasService> ().getPathDescargas();
		private string pathDescargados = DependencyService.Get<IFentevexDescargasService> ().getPathDescargados();
		/// <summary>
		/// Download quota compared against the service's used megabytes; it is 0 until loadSettings
		/// or setMBDescargas sets it, and a value of -1 makes obtenerAsignacionMBDescargas reread
		/// it from the settings file.
		/// </summary>
		private double MBDescargas;
		/// <summary>
		/// Font-size setting: 1 by default, written into a new settings file as is, and restored to
		/// 1 when the stored text cannot be parsed.
		/// </summary>
		private double tamTipografia = 1;

		//Fechas de los archivos XML
		public DateTime fechaManual, fechaNovedades;
		//--------------------MÉTODOS-------------------------- 

		//Metodo singleton, para obtener la instancia del Controlador de datos,
		//la crea en la primer llamada
		public static DataParserController getDataParserController()
		{
			if (dParser == null)
			{
				dParser = new DataParserController();
			}
			return dParser;
		}

		public ObservableCollection<Articulo> search(string text, int MoN)
		{
			// Text and MoN go to the service unchanged; the service builds the returned
			// collection.
			return DependencyService.Get<IFentevexDescargasService>().buscarArticulos(text, MoN);
		}
			

		//Comprueba que hay espacio dispoible para la descarga y devuelve 
		//true si es asi, o false en caso contrario.
		public Boolean hayEspacioParaDescarga()
		{
			// Strict comparison: with a quota of 100 and 100 already used the result is false.
			// With the default quota of 0 and nothing used, 0 > 0 is also false, so no download
			// fits until a quota is loaded or set.
			double MBUsados = DependencyService.Get<IFentevexDescargasService>().getMBDescargados() ;
			return this.MBDescargas > MBUsados;
		}

		//Comprueba si ese articulo esta descargado y devuelve TRUE
		//si es asi, o FALSE en caso contrario.
		public Boolean estaDescargadoArticulo(NodoItem nodo)
		{
			return DependencyService.Get<IFentevexDescargasService>().existeArchivo(nodo);
		}

		//Comprueba si ese articulo esta descargado y devuelve TRUE
		//si es asi, o FALSE en caso contrario.
		public Boolean estaDescargadoArticulo(Novedad nov)
		{
			return DependencyService.Get<IFentevexDescargasService>().existeArchivo(nov);
		}

		//Metodo para crear los archivos necesarios para el funcionamiento 
		//de la aplicacion.
		public void crearArchivos()
		{
			// Each crearArchivoX writes a skeleton only when its file is missing, so calling this
			// on every start leaves existing data untouched; the service creates the downloads
			// folder last.
			crearArchivoVistos ();
			crearArchivoFavoritos ();
			crearArchivoFechas ();
			crearArchivoSettings ();
			crearArchivoDescargados ();
			DependencyService.Get<IFentevexDescargasService> ().crearCarpetaDescargas ();
		}
		public void crearArchivoSettings()
		{
			try
			{
				// Loading serves only as an existence probe and the parsed document is discarded;
				// only FileNotFoundException leads to a new file, and any other load error
				// propagates to the caller.
				XDocument docSettings = XDocument.Load (pathSettings);
			}catch(FileNotFoundException)
			{
				
				XElement xMBDescargas = new XElement("MBDescargas");
				XElement xTamTipografia = new XElement("TamTipografia");

				// The skeleton stores the current in-memory values, so without a prior
				// loadSettings it holds MBDescargas 0 and TamTipografia 1, formatted with the
				// current culture.
				xTamTipografia.Value = tamTipografia.ToString ();
				xMBDescargas.Value = this.MBDescargas.ToString();



				XDocument doc = new XDocument(
					new XElement("Settings",
								xMBDescargas,xTamTipografia));
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathSettings, doc);
			}
		}
		public void crearArchivoFechas()
		{
			try
			{
				XDocument docFechas = XDocument.Load (pathFechas);
			}catch(FileNotFoundException)
			{
				// Both date elements start empty.
				XElement xFechaN = new XElement("FechaXMLNovedades");
				XElement xFechaM = new XElement("FechaXMLManual");
				XDocument doc = new XDocument(
					new XElement("Fechas",
						xFechaN,
						xFechaM));
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathFechas, doc);
			}
		}
		public void crearArchivoVistos()
		{
			try
			{
				XDocument docVistos = XDocument.Load (pathVistos);
			}catch(FileNotFoundException)
			{
				// Readers look for VistosManual/Articulo/Id and VistosNovedades/Articulo/Id, with
				// a FechaVisto next to each Id.
				XElement xVistosManual = new XElement ("VistosManual");
				XElement xVistosNovedades = new XElement ("VistosNovedades");
				XDocument doc = new XDocument(
					new XElement("Vistos",
						xVistosManual,xVistosNovedades));
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathVistos, doc);
			}
		}
		public void crearArchivoFavoritos()
		{
			try
			{
				XDocument docFavoritos = XDocument.Load (pathFavoritos);
			}catch(FileNotFoundException)
			{
				// Favourites keep Id elements directly in these two sections, without the Articulo
				// wrapper used by the seen and downloaded files.
				XElement xFavoritosManual = new XElement ("FavoritosManual");
				XElement xFavoritosNovedades = new XElement ("FavoritosNovedades");
				XDocument doc = new XDocument(
					new XElement("Favoritos",
						xFavoritosManual,xFavoritosNovedades)
				);
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathFavoritos, doc);
			}
		}

		public void crearArchivoDescargados()
		{
			try
			{
				XDocument docDescargados = XDocument.Load (pathDescargados);
			}catch(FileNotFoundException)
			{
				// Each downloaded entry is an Articulo element holding an Id and a FechaAgregado,
				// which loadDescargado compares with the index date.
				XElement xDescargadosManual = new XElement ("DescargadosManual");
				XElement xDescargadosNovedades = new XElement ("DescargadosNovedades");
				XDocument doc = new XDocument(
					new XElement("Descargados",
						xDescargadosManual,xDescargadosNovedades)
				);
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathDescargados, doc);
			}
		}

		//Comprueba si existen archivos XML con los índices/novedades, 
		//se encarga de descargar los archivos XML necesarios para el funcionamiento
		//de la APP.
		public void descargarActualizaciones()
		{
			// A result of 0 triggers a fresh download of that index, a negative result later
			// raises the "could not check" alert, and a positive one does neither. Example: manual
			// 0 and news -1 re-downloads only the manual and then shows the alert, provided both
			// indexes exist.
			int hayCambioManual = DependencyService.Get<IFentevexDescargasService> ().chequearFechaManual ();
			int hayCambioNovedades = DependencyService.Get<IFentevexDescargasService> ().chequearFechaNovedades ();


			if (hayCambioManual == 0) {
				DependencyService.Get<IFentevexDescargasService> ().descargarManualXml ();
			} 
			if (hayCambioNovedades == 0) {
				DependencyService.Get<IFentevexDescargasService> ().descargarNovedadesXml ();
			}

			// The UI work is queued to the main thread, so this method returns before any alert
			// appears; the existence checks run after both download calls above have returned.
			Device.BeginInvokeOnMainThread(async () => {
				// A missing index ends the app after the user dismisses the alert, whatever the
				// check results were.
				if(!DependencyService.Get<IFentevexDescargasService>().existeIndiceManual() || 
					!DependencyService.Get<IFentevexDescargasService>().existeIndiceNovedades()){
					
					await PagesController.getPController().getLastPage().DisplayAlert("Error", "No se pudieron descargar los archivos requeridos para incializar la APP. Por favor verifique su conexión a Internet y vuelva a intentarlo nuevamente. La APP se cerrará.", "Ok");
					DependencyService.Get<IFentevexDescargasService>().cerrarAPP();
					
				}else{
					
					if(hayCambioNovedades<0 || hayCambioManual<0)
					{
						try{
							// The current news item page is tried first as the host for the alert;
							// any exception from that attempt falls back to the last page.
							await PagesController.getPController().getCurrentNovedadItemPage().DisplayAlert("Indice", "No se pudieron comprobar las actualizaciones disponibles.", "Ok");
						}catch(Exception){
							await PagesController.getPController().getLastPage().DisplayAlert("Indice", "No se pudieron comprobar las actualizaciones disponibles.", "Ok");	
						}
					} 
				}	
			});

		}



		public void descargarManualArchivo(NodoItem nodo)
		{
			DependencyService.Get<IFentevexDescargasService>().descargarManualArchivo(nodo);
		}
		public void descargarNovedadArchivo(Novedad nov)
		{
			DependencyService.Get<IFentevexDescargasService>().descargarNovedadArchivo(nov);
		}

		//Se encarga de obtener la lista de empresas del XML descargado
		//	devuelve List<Empresa> con los datos del XML.
		public List<Empresa> obtenerEmpresas()
		{
			// Each Empresa child of the NovedadesFentevex root becomes one Empresa, in document
			// order; a missing Id, Nombre, Orden or Icon element throws NullReferenceException,
			// and non-numeric Id or Orden text throws FormatException.
			List<Empresa> lista = new List<Empresa> ();
			XDocument xDoc = XDocument.Load (pathNovedades);
			IEnumerable<XElement> emp = xDoc.Element ("NovedadesFentevex").Elements ("Empresa");
			foreach (XElement oEmp in emp) {
				Empresa empNue = new Empresa (Convert.ToInt32(oEmp.Element ("Id").Value), oEmp.Element ("Nombre").Value, Convert.ToInt32(oEmp.Element ("Orden").Value), oEmp.Element ("Icon").Value);
				lista.Add (empNue);
				empNue = null;
			}
			return lista;
		}

		//Se encarga de obtener la lista de novedades del XML descargado
		//según la empresa indicada por parámetro
		//	Devuelve un ObservableCollection<Novedad> con las novedades
		//obtendidas del XML.
		public ObservableCollection<Novedad> obtenerNovedades(string empresa)
		{
			ObservableCollection <Novedad> lista = new ObservableCollection<Novedad> ();
			// Single below requires exactly one company whose Nombre equals the argument; none or
			// several throw InvalidOperationException.
			XDocument xDoc = XDocument.Load (pathNovedades);
			//Removemos las empresas que no son iguales a la seleccionada

			XElement empr = xDoc.Element ("NovedadesFentevex").Elements ("Empresa").Where(c=>(string)c.Element("Nombre")==empresa).Single();
			IEnumerable<XElement> novs = empr.Elements("Novedad");
			
			foreach (XElement oNov in novs) {
				int id = Convert.ToInt32(oNov.Element ("Id").Value); 
				string titulo = oNov.Element ("Titulo").Value;
				string copete = oNov.Element ("Copete").Value;
				// The stored text must match dd/MM/yyyy HH:mm:ss exactly or FormatException is
				// thrown; the parsed value is rendered again with the same pattern under the
				// current culture.
				string fecha = DateTime.ParseExact(oNov.Element ("FechaAgregado").Value, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy HH:mm:ss");
				Novedad nov = new Novedad (id, titulo, copete,fecha);
				// Each of the three lookups reloads its own XML file, so a company with N news
				// items costs 3N file loads; loadVisto must run before the next-but-two line reads
				// visto.
				loadVisto (nov);
				loadFavorito (nov);
				loadDescargado (nov);
				// An item counts as new until it appears in the seen file; if loadVisto could not
				// decide, visto keeps the value it already had.
				nov.esNovedad = !nov.visto;
				lista.Add (nov);
				nov = null;
			}

			return lista;
		}

		//Se encarga, de obtener la lista de nodos (ListViewItems) del NodoRaiz
		//según los datos presentes en el XML descargado
		//y setearlos en una ObservableCollection
		//	Devuelve el ObservableCollection con los datos del XML
		public ObservableCollection<Nodo> obtenerIndiceManual()
		{
			ObservableCollection <Nodo> lista = new ObservableCollection <Nodo> ();
			XDocument xDoc = XDocument.Load (pathManual);
			// Only direct children of the root are read here; deeper levels come from
			// obtenerHijosPorId when a node is expanded.
			IEnumerable <XElement> hijosNodos= xDoc.Element("ManualFentevex").Elements ("Nodo");
			IEnumerable <XElement> hijosItems= xDoc.Element("ManualFentevex").Elements ("Item");

			//Setear items
			foreach (XElement item in hijosItems) {
				NodoItem nNodo = new NodoItem(Convert.ToInt32 (item.Element ("Id").Value), Convert.ToInt32 (item.Element ("Orden").Value), 1,item.Element ("Titulo").Value, item.Element ("Copete").Value,item.Element("FechaAgregado").Value);
				loadFavorito (nNodo);
				loadVisto (nNodo);
				loadDescargado (nNodo);
				lista.Add (nNodo);
			}
			//Setear nodos
			foreach (XElement hijo in hijosNodos) {
				// Top-level nodes get level 1, no parent and null children, which makes
				// obtenerHijosPorId load their children on first use.
				NodoDesplegable nNodo = new NodoDesplegable (Convert.ToInt32 (hijo.Element ("Id").Value), Convert.ToInt32(hijo.Element("Orden").Value),1, hijo.Element ("Titulo").Value,null);
				lista.Add (nNodo);
			}

			return lista;
		}


				

		//Se encarga, de obtener la lista de hijos (ListViewItems) del NodoDesplegable
		//según los datos presentes en el XML descargado
		//y setearlos en una List<Nodos>
		//	Devuelve el List<Nodo> con los datos del XML
		public List<Nodo> obtenerHijosPorId(NodoDesplegable node)
		{
			// children doubles as a cache: once filled, the same list is returned without
			// rereading the file, so later changes to the manual file are not seen for that node.
			if (node.children != null) {
				return node.children;
			}				

			//busco el nodo especifico en el XML
			XDocument xDoc = XDocument.Load (pathManual);
			// Descendants searches every depth, so Nodo ids must be unique across the whole file
			// and the first match wins; if no Nodo has this id, the Elements calls below throw
			// NullReferenceException.
			IEnumerable <XElement> hijosXML=xDoc.Descendants("Nodo").Where( x => Convert.ToInt32(x.Element ("Id").Value) == node.id);

			//de ese nodo, obtengo la lista de sus hijos
			XElement oHijoXML = hijosXML.FirstOrDefault ();
			IEnumerable <XElement> hijos = oHijoXML.Elements("Nodo");
			IEnumerable <XElement> hijosI = oHijoXML.Elements("Item");
			// Children sit one level below this node, and expandable children record this node as
			// their parent.
			node.children = new List<Nodo> ();

			//settea los hijos como Items
			foreach (XElement item in hijosI) {
				NodoItem nodoItem = new NodoItem (Convert.ToInt32 (item.Element ("Id").Value),Convert.ToInt32(item.Element("Orden").Value), node.nivel + 1, item.Element ("Titulo").Value, item.Element ("Copete").Value,item.Element ("FechaAgregado").Value);
				loadFavorito (nodoItem);
				loadVisto (nodoItem);
				loadDescargado (nodoItem);
				node.children.Add (nodoItem);
			}
			//settea los hijos como Nodos desplegables
			foreach(XElement hijoNodo in hijos){
				NodoDesplegable nodoND = new NodoDesplegable(Convert.ToInt32 (hijoNodo.Element ("Id").Value), Convert.ToInt32(hijoNodo.Element("Orden").Value),node.nivel + 1,hijoNodo.Element ("Titulo").Value,node);
				node.children.Add (nodoND);
			}
			//ordena 
			node.children.Sort (delegate(Nodo n1, Nodo n2) {
				// Items and nodes are merged by Orden; List.Sort is not stable, so entries with
				// equal Orden may appear in any order.
				return n1.orden.CompareTo(n2.orden);
			});
			return node.children;
		}

		//Se encarga de obtener, si se encuentra en el XML
		//el NodoItem(Articulo) con el id correspondiente
		//	Devuelve el NodoItem deseado o NULL si no se encuentra en el XML
		public NodoItem obtenerNodoItemManual(Int32 id)
		{
			//busco el nodo item especifico en el XML
			try{
				// Like obtenerHijosPorId, this finds the first Item with the id at any depth of
				// the manual file.
				XDocument xDoc = XDocument.Load (pathManual);
				XElement oNodoItemXML = xDoc.Descendants ("Item").Where (x => Convert.ToInt32 (x.Element ("Id").Value) == id).FirstOrDefault ();
				if(oNodoItemXML==null)
				{
					return null;
				}
				// The walk builds a breadcrumb from the item's ancestors and stops at the root
				// element, whose Parent is null, so the root's title is left out.
				XElement actual = oNodoItemXML.Parent;
				string rutaParcial = "";
				// Example: an Item inside Nodo "B", which sits inside Nodo "A" under the root,
				// gives "B>" and then "A>B>"; an Item directly under the root gets an empty
				// prefix.
				while (actual.Parent !=null) {
					rutaParcial = actual.Element ("Titulo").Value + ">" + rutaParcial;
					actual = actual.Parent;
				}
				// Level 0 is used here, unlike the levels of 1 and deeper given to items built
				// from the tree, and the Copete carries the breadcrumb in front of the stored
				// text.
				NodoItem nNodoItem = new NodoItem (id, Convert.ToInt32(oNodoItemXML.Element ("Orden").Value),0, oNodoItemXML.Element ("Titulo").Value, rutaParcial+oNodoItemXML.Element ("Copete").Value,
					oNodoItemXML.Element("FechaAgregado").Value);
				loadFavorito (nNodoItem);
				loadVisto (nNodoItem);
				loadDescargado (nNodoItem); 
				return nNodoItem;
			}catch(FileNotFoundException){
				return null;
			}
		}

		//Se encarga de obtener, si se encuentra en el XML una novedad
		//con el id correspondiente
		//	Devuelve la Novedad deseada o NULL si no se encuentra en el XML
		public NovedadHistorial obtenerNovedad(Int32 id)
		{
			//busco la novedad especifica en el XML
			try{
				XDocument xDoc = XDocument.Load (pathNovedades);
				XElement oNovedadXML = xDoc.Descendants ("Novedad").Where (x => Convert.ToInt32 (x.Element ("Id").Value) == id).FirstOrDefault ();
				if (oNovedadXML == null) {
					return null;
				}
				// The icon is the first Icon of the enclosing Empresa; a Novedad with no Empresa
				// ancestor makes FirstOrDefault return null and .Value throw
				// NullReferenceException.
				string icon=oNovedadXML.Ancestors ("Empresa").Elements ("Icon").FirstOrDefault ().Value;
				NovedadHistorial nNovedadItem = new NovedadHistorial (id, oNovedadXML.Element ("Titulo").Value, oNovedadXML.Element ("Copete").Value,
					oNovedadXML.Element ("FechaAgregado").Value,icon);
				loadFavorito (nNovedadItem);
				loadVisto (nNovedadItem); 
				loadDescargado (nNovedadItem);
				return nNovedadItem;
			}catch(FileNotFoundException){
				return null;
			}
		}



		//Obtiene la lista de todos los articulos vistos
		public ObservableCollection<Articulo> obtenerArticulosVistos()
		{
			try{
				ObservableCollection<Articulo> listaArticulosVistos = new ObservableCollection<Articulo> ();

				// When the seen file is missing, this returns null rather than an empty
				// collection, after recreating the file; callers must handle both results.
				XDocument doc = XDocument.Load (pathVistos);
				IEnumerable<XElement> listaVistoManual = doc.Descendants ("VistosManual").Elements("Articulo").Elements("Id");
				IEnumerable<XElement> listaVistoNovedad = doc.Descendants ("VistosNovedades").Elements("Articulo").Elements("Id");

				// Manual entries come first, then news. Ids no longer present in either index are
				// skipped, and each lookup reloads an index file, so the cost grows with the
				// number of seen entries.
				foreach (XElement idManual in listaVistoManual) {
					NodoItem aux = this.obtenerNodoItemManual (Convert.ToInt32(idManual.Value));
					if( aux != null)
						listaArticulosVistos.Add (aux);
				}
				foreach (XElement idNovedad in listaVistoNovedad) 
				{
					NovedadHistorial aux = this.obtenerNovedad (Convert.ToInt32(idNovedad.Value));
					if(aux != null)
						listaArticulosVistos.Add (aux);
				}

				return listaArticulosVistos;
			}
			catch(FileNotFoundException)
			{
				//Si no existe el archivo
				this.crearArchivoVistos ();
				return null;
			}
		}

		//Obtiene la lista de todos los articulos favoritos
		public ObservableCollection<Articulo> obtenerFavoritos()
		{
			try{
				ObservableCollection<Articulo> listaFavoritos = new ObservableCollection<Articulo> ();

				XDocument doc = XDocument.Load (pathFavoritos);
				// Favourite Ids sit directly under each section, with no Articulo wrapper.
				IEnumerable<XElement> listaFavoritosManual = doc.Descendants ("FavoritosManual").Elements("Id");
				IEnumerable<XElement> listaFavoritosNovedad = doc.Descendants ("FavoritosNovedades").Elements("Id");

				foreach (XElement idManual in listaFavoritosManual) {
					NodoItem aux = this.obtenerNodoItemManual (Convert.ToInt32(idManual.Value));
					if( aux != null)
					{
						listaFavoritos.Add (aux);
					}
				}
				foreach (XElement idNovedad in listaFavoritosNovedad) 
				{
					NovedadHistorial aux = this.obtenerNovedad (Convert.ToInt32(idNovedad.Value));
					if(aux != null)
						listaFavoritos.Add (aux);
				}

				// The loaded document is written back unchanged before the list is returned.
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathFavoritos, doc);

				return listaFavoritos;
			}
			catch(FileNotFoundException)
			{
				//Si no existe el archivo
				this.crearArchivoFavoritos ();
				return null;
			}
		}

		public ObservableCollection<Ajuste> obtenerAjustes()
		{
			// Builds the same two-entry list on every call without reading any file.
			Ajuste ajusteDescargas = new Ajuste ("flechaDescargas.png","Descargas","Configure aquí la cantidad máxima que desea disponer para las descargas de artículos.","ajustesDescargas");
			Ajuste ajusteTipografia = new Ajuste ("tipografia.png","Tipografia","Configure aquí el tamaño de tipografía con la que desea leer los artículos.","ajustesTipografia");
			ObservableCollection<Ajuste> ajustesDisponibles = new ObservableCollection<Ajuste> ();
			ajustesDisponibles.Add(ajusteDescargas);
			ajustesDisponibles.Add(ajusteTipografia);
			return ajustesDisponibles;
		}

		public double obtenerMBDescargados()
		{
			return DependencyService.Get<IFentevexDescargasService>().getMBDescargados();
		}
		public double obtenerAsignacionMBDescargas()
		{
			// Only -1 triggers a reload from the settings file; any other value is returned from
			// memory, whether or not it has been saved.
			if(MBDescargas == -1)
			{
				MBDescargas=Convert.ToDouble(loadSetting ("MBDescargas"));
			}
			return this.MBDescargas;
		}
		public double obtenerAsignacionTamTipografia()
		{
			if(tamTipografia == -1)
			{
				tamTipografia=Convert.ToDouble(loadSetting ("TamTipografia"));
			}
			return this.tamTipografia;
		}

		public string obtenerUrlItemManual(NodoItem nodo)
		{
			return(DependencyService.Get<IFentevexDescargasService>().getUrlItemManual(nodo));
		}
		public string obtenerUrlItemNovedad(Novedad nov)
		{
			return(DependencyService.Get<IFentevexDescargasService>().getUrlItemNovedad(nov));
		}
		public int obtenerIdArticuloFromUrl(string url, int MoN)
		{
			return(DependencyService.Get<IFentevexDescargasService>().getIdArticuloFromUrl(url, MoN));
		}
		public ObservableCollection<Articulo> obtenerDescargas()
		{
			// 0 selects manual downloads and 1 news downloads, the same codes eliminarDescarga
			// passes as tipo.
			List<int> descargados = DependencyService.Get<IFentevexDescargasService> ().getIdDescargas (0);
			List<int> novsDescargados = DependencyService.Get<IFentevexDescargasService> ().getIdDescargas (1);
			ObservableCollection<Articulo> listaDescargas = new ObservableCollection<Articulo> ();
			foreach (int oDescargado in descargados) {
				NodoItem nDescargado = this.obtenerNodoItemManual (oDescargado);
				if (nDescargado != null) {
					// obtenerNodoItemManual has already run loadDescargado on this object, so this
					// repeats the same lookup on the downloaded file.
					this.loadDescargado (nDescargado);
					listaDescargas.Add (nDescargado);
				}
			}
			foreach (int oDescargado in novsDescargados) {
				Novedad nDescargado = this.obtenerNovedad (oDescargado);
				if (nDescargado != null) {
					this.loadDescargado (nDescargado);
					listaDescargas.Add (nDescargado);
				}
			}
			return listaDescargas;
		}

		//Carga de los datos

		public string loadFileNodo(NodoItem nodo)
		{
			return DependencyService.Get<IFentevexDescargasService> ().getPathFileNodo (nodo);
		}


		public string loadStringHtmlNodo(NodoItem nodo)
		{
			return DependencyService.Get<IFentevexDescargasService> ().getStringHtmlNodo (nodo);
		}

		public string loadStringHtmlNovedad(Novedad nov)
		{
			return DependencyService.Get<IFentevexDescargasService> ().getStringHtmlNovedad (nov);
		}

		public string loadFileNovedad(Novedad nov)
		{
			return DependencyService.Get<IFentevexDescargasService> ().getPathFileNovedad (nov);
		}

		public string loadSetting(string setting)
		{
			try{
				XDocument docSettings = XDocument.Load (pathSettings);
				// Returns the first matching child of any Settings element; if the element is
				// absent, settingX is null and .Value throws NullReferenceException, which this
				// method does not catch.
				XElement settingX = docSettings.Descendants ("Settings").Elements(setting).FirstOrDefault();
				return settingX.Value;
			}catch (FileNotFoundException){
				// A missing file is recreated from the in-memory values and the empty string is
				// returned, which loadSettings treats as keeping the current value.
				this.crearArchivoSettings ();
				return "";
			}
		}

		public void loadSettings()
		{
			string MBDescargasX = loadSetting ("MBDescargas");
			// Empty text keeps the field as it is; unparseable text sets the quota to 0, so
			// hayEspacioParaDescarga returns false while nothing is downloaded.
			if(!string.IsNullOrEmpty(MBDescargasX))
			{
				try{
					this.MBDescargas=Convert.ToDouble(MBDescargasX);
				}catch(Exception){
					this.MBDescargas = 0;					
				}
			}
			string TamTipografiaX = loadSetting ("TamTipografia");
			if (!string.IsNullOrEmpty (TamTipografiaX)) {
				try{
					// Same rule for the font size, which falls back to 1 on unparseable text.
					this.tamTipografia=Convert.ToDouble(TamTipografiaX);
				}catch(Exception){
					this.tamTipografia = 1;					
				}
			}

		}

		//Comprobar que existe el favorito previamente
		public void loadFavorito(Articulo art)
		{
			// A null art throws NullReferenceException at GetType; the inner catch swallows it and
			// nothing is set.
			try{
				XDocument docFavoritos = XDocument.Load (pathFavoritos);
				XElement idFav;
				try{
					//Comprobar si es de Manual o Novedades
					if(art.GetType () == typeof(NodoItem)){
						NodoItem nodo = (NodoItem)art;
						// Only an object of exactly type NodoItem uses the manual section. Any
						// other Articulo, NovedadHistorial included, is cast to Novedad, and a
						// type that is not a Novedad throws InvalidCastException. Non-numeric Id
						// text throws FormatException; neither exception is caught here.
						idFav = docFavoritos.Descendants("FavoritosManual").Elements("Id").Where(x=>Convert.ToInt32(x.Value)==nodo.id).FirstOrDefault();
					}else{
						Novedad nov = (Novedad)art;
						idFav = docFavoritos.Descendants("FavoritosNovedades").Elements("Id").Where(x=>Convert.ToInt32(x.Value)==nov.id).FirstOrDefault();
					}
					if (idFav != null) {
						art.fav = true;
					} else {
						art.fav = false;
					}
				}catch(NullReferenceException){
					
				}
			}catch (FileNotFoundException){
				this.crearArchivoFavoritos ();
			}
		}

		public void loadVisto(Articulo art)
		{	
			try{
				// The seen file keeps each Id inside an Articulo element next to its FechaVisto,
				// so the lookup goes through Articulo before reaching Id.
				XDocument docVistos = XDocument.Load (pathVistos);
				XElement idVisto;
				try{
					//Comprobar si es de Manual o Novedades
					if(art.GetType() == typeof(NodoItem)){
						NodoItem nodo = (NodoItem)art;
						idVisto = docVistos.Descendants ("VistosManual").Elements ("Articulo").Elements("Id").Where (x => Convert.ToInt32 (x.Value) == nodo.id).FirstOrDefault ();	
					}else{
						Novedad nov = (Novedad)art;
						idVisto = docVistos.Descendants ("VistosNovedades").Elements ("Articulo").Elements("Id").Where (x => Convert.ToInt32 (x.Value) == nov.id).FirstOrDefault ();	
					}
					if (idVisto != null) {
						// If FechaVisto is missing, .Value throws NullReferenceException, which is
						// caught below, so visto and fechaVisto keep their previous values;
						// Convert.ToDateTime parses the text with the current culture.
						XElement fechaVisto = idVisto.Parent.Element ("FechaVisto");
						art.fechaVisto = Convert.ToDateTime(fechaVisto.Value);
						art.visto = true;
					} else {
						art.visto = false;
					}
				}catch(NullReferenceException){
					
				}
			}catch (FileNotFoundException){
				this.crearArchivoVistos ();
			}
		}

		public void loadDescargado(Articulo art)
		{
			//Veo si esta o no descargo el articulo asociado a la novedad 
			try{
				XDocument docDescargados = XDocument.Load (pathDescargados);
				XElement idDescargado;
				try{
					//Comprobar si es de Manual o Novedades
					if(art.GetType() == typeof(NodoItem)){
						NodoItem nodo = (NodoItem)art;
						idDescargado = docDescargados.Descendants ("DescargadosManual").Elements ("Articulo").Elements("Id").Where (x => Convert.ToInt32 (x.Value) == nodo.id).FirstOrDefault ();	
					}else{
						Novedad nov = (Novedad)art;
						idDescargado = docDescargados.Descendants ("DescargadosNovedades").Elements ("Articulo").Elements("Id").Where (x => Convert.ToInt32 (x.Value) == nov.id).FirstOrDefault ();	
					}
					if (idDescargado != null) {
						XElement fechaDescarga = idDescargado.Parent.Element ("FechaAgregado");
						// The article is flagged for a new download when its index date is later
						// than the FechaAgregado recorded at download time; both must match
						// dd/MM/yyyy HH:mm:ss, and the flag is only ever set to true here, never
						// cleared.
						if (DateTime.ParseExact(art.fecha, "dd/MM/yyyy HH:mm:ss", null) > DateTime.ParseExact(fechaDescarga.Value, "dd/MM/yyyy HH:mm:ss", null) ) {
							art.necesitaActualizarDescarga = true;
						}
						art.descargado = true;
					} else {
						art.descargado = false;
					}
				}catch(NullReferenceException){
					
				}
			}catch (FileNotFoundException){
				this.crearArchivoDescargados ();
			}
		}

		//Funcion para liberar espacio de descargas
		public void eliminarDescarga(Articulo art, bool refresh = true)
		{
			try
			{
				int tipo;
				XDocument docDescargados = XDocument.Load (pathDescargados);
				// `is` also accepts subclasses of NodoItem, unlike the exact-type checks in the
				// load methods; tipo 0 or 1 tells the service which kind of article it is
				// removing.
				if (art is NodoItem) {
					tipo=0;
					NodoItem nodo = (NodoItem)art;
					// Removing the Id is enough for loadDescargado, which matches on Id, to report
					// the article as not downloaded; refresh false lets a caller remove downloads
					// without flagging the pages.
					docDescargados.Descendants ("DescargadosManual").Elements ("Articulo").Elements ("Id").Where (x => Convert.ToInt32 (x.Value) == nodo.id).Remove ();
					if(refresh)
						PagesController.getPController ().setRequiresRefreshManual ();
				} else {
					tipo=1;
					Novedad nov = (Novedad)art;
					docDescargados.Descendants ("DescargadosNovedades").Elements ("Articulo").Elements ("Id").Where (x => Convert.ToInt32 (x.Value) == nov.id).Remove ();
					if(refresh)
						PagesController.getPController ().setRequiresRefreshNovedades ();
				}

				// The XML record is saved before the service deletes the file, and the object's
				// flag is cleared last.
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathDescargados, docDescargados);
				DependencyService.Get<IFentevexDescargasService>().eliminarArchivo(art, tipo);

				art.descargado = false;

			}catch (FileNotFoundException){
				this.crearArchivoDescargados ();
			}

		}


		public void eliminarFavorito(Articulo art)
		{
			try
			{
				
				XDocument docFavoritos = XDocument.Load (pathFavoritos);
				//De Manual
				if (art is NodoItem) {
					NodoItem nodo = (NodoItem)art;
					// Unlike eliminarDescarga, eliminarFavorito and eliminarVisto always flag the
					// matching page list for a refresh.
					docFavoritos.Descendants ("FavoritosManual").Elements ("Id").Where (x => Convert.ToInt32 (x.Value) == nodo.id).Remove ();
					PagesController.getPController ().setRequiresRefreshManual ();
				} else {
					Novedad nov = (Novedad)art;
					docFavoritos.Descendants ("FavoritosNovedades").Elements ("Id").Where (x => Convert.ToInt32 (x.Value) == nov.id).Remove ();
					PagesController.getPController ().setRequiresRefreshNovedades ();
				}

				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathFavoritos, docFavoritos);
			}catch (FileNotFoundException){
				this.crearArchivoFavoritos ();
			}
		}

		public void eliminarVisto(Articulo art)
		{
			try
			{
			
				XDocument docVistos = XDocument.Load (pathVistos);
				//De Manual
				if (art is NodoItem) {
					NodoItem nodo = (NodoItem)art;
					docVistos.Descendants ("VistosManual").Elements ("Articulo").Elements ("Id").Where (x => Convert.ToInt32 (x.Value) == nodo.id).Remove ();
					PagesController.getPController ().setRequiresRefreshManual ();
				} else {
					Novedad nov = (Novedad)art;
					docVistos.Descendants ("VistosNovedades").Elements ("Articulo").Elements ("Id").Where (x => Convert.ToInt32 (x.Value) == nov.id).Remove ();
					PagesController.getPController ().setRequiresRefreshNovedades ();
				}

				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathVistos, docVistos);
			}catch (FileNotFoundException){
				this.crearArchivoVistos ();
			}
		}

		//Comprobar que los elementos descargados existen
		public void eliminarArticulosDescargadosInexistentes()
		{
			// Without both indexes no article can be told missing from them, so nothing is removed.
			if (!DependencyService.Get<IFentevexDescargasService> ().existeIndiceManual () || !DependencyService.Get<IFentevexDescargasService> ().existeIndiceNovedades ())
				return;
			List<int> descargados = DependencyService.Get<IFentevexDescargasService> ().getIdDescargas (0);
			List<int> novsDescargados = DependencyService.Get<IFentevexDescargasService> ().getIdDescargas (1);
			ObservableCollection<Articulo> listaDescargas = new ObservableCollection<Articulo> ();
			// A downloaded id that the manual index cannot resolve gets a placeholder carrying
			// only that id. That is all eliminarDescarga needs besides the type, and each removal
			// also flags a page refresh.
			foreach (int oDescargado in descargados) {
				NodoItem nDescargado = this.obtenerNodoItemManual (oDescargado);
				if (nDescargado == null) {
					nDescargado = new NodoItem ();
					nDescargado.id = oDescargado;
					this.eliminarDescarga (nDescargado);
				} 
			}
			foreach (int oDescargado in novsDescargados) {
				Novedad nDescargado = this.obtenerNovedad (oDescargado);
				if (nDescargado == null) {
					nDescargado = new Novedad();
					nDescargado.id = oDescargado;
					this.eliminarDescarga (nDescargado);
				} 
			}
		}

		//Save Setting

		public void setMBDescargas(double mbs)
		{
			// The setters change only memory; saveSetting or saveSettings writes the values to the
			// file.
			this.MBDescargas = mbs;
		}
		public void setTamTipografia(double tam)
		{
			this.tamTipografia = tam;
		}

		//Funcion para guardar la asignacion en el archivo XML
		public void saveSettings()
		{
			try{
				XDocument docSettings = XDocument.Load (pathSettings);
				// Both elements must already exist in the file, or FirstOrDefault yields null and
				// the assignment throws NullReferenceException; the font size goes to the service
				// before the XML is written.
				docSettings.Descendants ("Settings").Elements ("MBDescargas").FirstOrDefault().Value=this.MBDescargas.ToString();
				docSettings.Descendants ("Settings").Elements ("TamTipografia").FirstOrDefault().Value=this.tamTipografia.ToString();
				DependencyService.Get<IFentevexDescargasService> ().setTamTipografiaArchivo (this.tamTipografia);
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathSettings, docSettings);
			}catch (FileNotFoundException){
				this.crearArchivoSettings ();
			}
		}

		public void saveSetting(string setting){
			try{
				string mss="";
				XDocument docSettings = XDocument.Load (pathSettings);
				// Any setting name other than these two writes an empty string into its element,
				// which loadSettings later treats as keeping the current value.
				if (setting == "TamTipografia") {
					mss = this.tamTipografia.ToString ();
					DependencyService.Get<IFentevexDescargasService> ().setTamTipografiaArchivo (this.tamTipografia);
				} else if (setting == "MBDescargas") {
					mss = this.MBDescargas.ToString ();
				}
				docSettings.Descendants ("Settings").Elements (setting).FirstOrDefault().Value=mss;
				DependencyService.Get<IFentevexDescargasService> ().guardarArchivoXml (pathSettings, docSettings);
			}catch (FileNotFoundException){
				this.crearArchivoSettings ();
			}
		}
	}
}
