/*
 * Shows one manual article in a web view, with a spinner while loading and a red bottom banner for
 * download errors. The constructor picks one of three paths. An already downloaded article renders
 * from local HTML and may offer an update. Otherwise the article is downloaded through a platform
 * service if there is space, or opened online. The download path does not render anything itself:
 * the article appears only when the two-argument stopLoading is called with the outcome, and that
 * overload also handles the update flag and error banners. Alerts from the async paths appear only
 * while PagesController reports this page as its last page.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace JalriRio
{
    /// <summary>
    /// Adds nothing to WebView; the page uses this type as its article view.
    /// </summary>
    public class ManualItemWebView : WebView
    {
		public ManualItemWebView()
		{
		}
    }

    public partial class manualItemPage : ContentPage
    {

        /// <summary>
        /// The article being shown; chequearActualizacionDescarga and the two-argument stopLoading
        /// read and change it after construction.
        /// </summary>
        public NodoItem nodoItem { get; set; }
        ManualItemWebView webView;
        Label bottomLabel;
        StackLayout stack;
        /// <summary>
        /// Bottom error banner that shows bottomLabel's text; tapping the close image hides it
        /// again.
        /// </summary>
        Grid gridNoResultados;

        public manualItemPage(NodoItem nodo)
        {


            InitializeComponent();

			// The spinner starts before any path is chosen, so it runs while a local, downloaded
			// or online source is being resolved.
			loading();
            

            webView = new ManualItemWebView();
            webView.VerticalOptions = LayoutOptions.FillAndExpand;
            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The view stays hidden until a source is assigned, so only the spinner is visible
            // meanwhile.
            webView.IsVisible = false;


            // Must be set before chequearActualizacionDescarga runs, because that method reads
            // nodoItem rather than its parameter.
            nodoItem = nodo;
            this.Title = nodo.titulo;

            if (nodo.descargado)
            {
                // This is async void and awaits a dialog, so the constructor goes on and
                // loadHtmlNodo shows the current copy while the user decides.
                chequearActualizacionDescarga();
                loadHtmlNodo(nodo);
            }
            else
            {
                if (DataParserController.getDataParserController().hayEspacioParaDescarga())
                {
                    // This only starts the download; the article renders when the two-argument
                    // stopLoading receives the result.
                    descargarArticulo(nodo);
                }
                else
                {
                    cargarHtmlOnline(nodo);
                }

            }
            // The default text is replaced by the error handlers before the banner is shown.
            bottomLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), Margin = new Thickness(15, 0, 0, 0), TextColor = Color.White, LineBreakMode = LineBreakMode.WordWrap, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Text = "No se encontraron documentos que concidan con el criterio especificado." };

            var closeImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 15,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Source = "closeBlanco.png"
            };
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (s, e) => {
                this.gridNoResultados.IsVisible = false;
            };
            closeImage.GestureRecognizers.Add(tapGesture);

            // Column 0 (star) gives the scrolling message all remaining width; column 1 (auto) is
            // just wide enough for the 15-unit close icon.
            var grid = new Grid { Padding = new Thickness(10, 10, 10, 3), IsVisible = false, BackgroundColor = Color.FromHex("#CC0000") };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var scrollLabel = new ScrollView { Content = this.bottomLabel, Orientation = ScrollOrientation.Vertical };
            grid.Children.Add(scrollLabel);

            grid.Children.Add(closeImage, 1, 0);

            this.gridNoResultados = grid;
            this.gridNoResultados.IsVisible = false;
            AbsoluteLayout.SetLayoutFlags(webView, AbsoluteLayoutFlags.All);
            // With all flags proportional, bounds (0, 0, 1, 1) make the web view fill the whole
            // layout.
            AbsoluteLayout.SetLayoutBounds(webView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loadIndicator, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadIndicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Proportional bounds: full width and 20% of the height, with y = 1 pinning the banner
            // to the bottom edge.
            AbsoluteLayout.SetLayoutBounds(gridNoResultados, new Rectangle(0.5, 1, 1, 0.2));
            AbsoluteLayout.SetLayoutFlags(gridNoResultados, AbsoluteLayoutFlags.All);

            // The web view is added before the banner so the banner is drawn on top of the
            // article.
            layout.Children.Add(webView);
            layout.Children.Add(gridNoResultados);



        }


        /// <summary>
        /// Asks DataParserController for the article's URL on a background task; an empty string
        /// counts as failure and shows an alert instead of loading.
        /// </summary>
        async void cargarHtmlOnline(NodoItem nodo)
        {
            try
            {

                String src = "";
                await Task.Factory.StartNew(() =>
                {
                    // Assigned inside the closure and read only after the await, so the
                    // empty-string check sees the final value.
                    src = DataParserController.getDataParserController().obtenerUrlItemManual(nodo);
                });


                if (src == "")
                {
                    if (PagesController.getPController().getLastPage() == this)
                    {
                        await DisplayAlert("ERROR", "Ocurrió un problema al intentar conectar con nuestro servidor. Verifique su conexión a Internet.", "Ok");

                    }
                    stopLoading();
                }
                else
                {


                    // The string converts implicitly to a URL web view source.
                    webView.Source = src;
                    webView.IsVisible = true;
                    stopLoading();
                    // The article is marked as seen only when a URL was obtained.
                    nodoItem.saveVisto();

                }

            }
            catch (Exception exc)
            {
                if (PagesController.getPController().getLastPage() == this)
                {
                    await DisplayAlert("ERROR", "Ocurrió un problema al intentar conectarse para ver el articulo online. Verifique su conexión a Internet.", "Ok");
                }
                stopLoading();
            }
        }


        /// <summary>
        /// Runs the platform download service on a background task; only an exception thrown by
        /// that call is handled here, and success leaves the spinner running until the result
        /// arrives through stopLoading.
        /// </summary>
        async void descargarArticulo(NodoItem nodo)
        {
            try
            {

                await Task.Factory.StartNew(() =>
                {
                    DependencyService.Get<IFentevexDescargasService>().descargarManualArchivo(nodo);
                });


            }
            catch (Exception exc)
            {

                
                if (PagesController.getPController().getLastPage() == this)
                {
                    await DisplayAlert("ERROR", "No se pudo realizar la descarga del artículo. Verifique su conexión a Internet.", "Ok");
                }
                stopLoading();
            }

        }

        /// <summary>
        /// On "SI" the local copy is deleted and downloaded again; necesitaActualizarDescarga stays
        /// true so the result handler can show the "updated" alert. On "NO" the current copy stays
        /// and the flag is unchanged.
        /// </summary>
        async void chequearActualizacionDescarga()
        {
            if (nodoItem.necesitaActualizarDescarga)
            {
                var result = await DisplayAlert("ARTICULO DESACTUALIZADO", "Este articulo posee una nueva versión en el servidor. ¿Desea descargarlo ahora y reemplazar la versión anterior?", "SI", "NO");

                if (result)
                {
                    loading();
                    webView.IsVisible = false;
                    DataParserController.getDataParserController().eliminarDescarga(nodoItem, true);
                    descargarArticulo(nodoItem);
                }
            }
        }

        /// <summary>
        /// Builds an HTML source from the stored article text; outside iOS, the value from
        /// loadFileNodo becomes BaseUrl, against which relative references in the HTML resolve.
        /// </summary>
        void loadHtmlNodo(NodoItem nodo)
        {



            var htmlSource = new HtmlWebViewSource();


            htmlSource.Html = DataParserController.getDataParserController().loadStringHtmlNodo(nodo);


            if (Device.OS != TargetPlatform.iOS)
            {
                htmlSource.BaseUrl = DataParserController.getDataParserController().loadFileNodo(nodo);
            }


            webView.Source = htmlSource;
            webView.IsVisible = true;
            nodoItem.saveVisto();
        }


        public void onItemFavoritoClick(object sender, EventArgs args)
        {
            nodoItem.saveFavorito();
            // The alert is not awaited; the favorite is saved before it shows.
            this.DisplayAlert("Favorito agregado", "Se ha agregado este articulo a favoritos.", "Ok");
        }

        public void loading()
        {
			loadIndicator.IsVisible = true;
			loadIndicator.IsRunning = true;
        }

        public void stopLoading()
        {
			loadIndicator.IsRunning = false;
			loadIndicator.IsVisible = false;

        }

        /// <summary>
        /// Download result handler. Empty text with 0 means success; any positive fatalError means
        /// fatal. Every other case counts as partial, for example text "x" with 0, or empty text
        /// with -1.
        /// </summary>
        public void stopLoading(string errorText, int fatalError)
        {
			loadIndicator.IsVisible = false;
			loadIndicator.IsRunning = false;

			if (errorText == "" && fatalError == 0)
			{
                if(nodoItem.necesitaActualizarDescarga)
                {
                    this.DisplayAlert("ARTICULO ACTUALIZADO", "El articulo se actualizo exitosamente.", "OK");
                    // Cleared right after the success alert so the same result does not announce
                    // the update twice.
                    nodoItem.necesitaActualizarDescarga = false;
                }
                
				//Descarga exitosa
				nodoItem.saveDescargado();
				// The download is recorded before rendering, so the article is flagged downloaded
				// even if loading the HTML later fails.
				loadHtmlNodo(nodoItem);
			}
			else
			{
                
				if (fatalError > 0)
				{
					// Descarga con errores, html fatal, eliminar descarga.
					showErrorFatalDescarga(errorText);
				}
				else
				{
                     if(nodoItem.necesitaActualizarDescarga)
                    {
                        // A partial result also ends the pending update, but without the "updated"
                        // alert.
                        nodoItem.necesitaActualizarDescarga = false;
                    }
					// Descarga con errores, html cargado, mostrar articulo y mensaje error.
					loadHtmlNodo(nodoItem);

					showErrorParcialDescarga(errorText);
				}
			}
        }

		/// <summary>
		/// Removes the download through eliminarDescarga and shows the banner; the web view is
		/// never given a source, so it stays hidden.
		/// </summary>
		void showErrorFatalDescarga(string errorText)
		{
            DataParserController.getDataParserController().eliminarDescarga(nodoItem, true);
            bottomLabel.Text = "Error al descargar el archivo html. No se podrá visualizar el artículo. Por favor verifique su conexion a internet y reinicie la aplicación para actualizar el indice.";
			this.gridNoResultados.IsVisible = true;

		}

		/// <summary>
		/// The caller has already loaded the article, so this banner is drawn over visible content.
		/// </summary>
		void showErrorParcialDescarga(string errorText)
		{
            bottomLabel.Text = "Error al descargar algunos archivos relacionados al artículo. Algunos elementos no se mostrarán correctamente.";
			this.gridNoResultados.IsVisible = true;

		}

		

    }
}
