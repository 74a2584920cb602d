/*
 * Shows one news article in a web view. When the page is built it picks one of three sources: the
 * downloaded copy, a new download when the controller reports free space, or the article's online
 * URL. Each path starts with the spinner showing and hides it once content is shown or an error is
 * handled. stopLoading(errorText, fatalError) takes a download outcome. It either renders the
 * local HTML or shows a red banner at the bottom with a message, which the banner's close icon
 * hides. A downloaded article flagged as outdated asks the user whether to replace the local copy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JalriRio
{
    public class NovedadItemWebView : WebView
    {
    }

	public partial class novedadesItem : ContentPage
	{
		Label bottomLabel;
		StackLayout stack;
		NovedadItemWebView webView;
        Grid gridNoResultados;

        public novedadesItem (Novedad novedad)
		{
            InitializeComponent ();
            // loadIndicator only exists after InitializeComponent, so the spinner can only be
            // started after that call.
            loading();

			// The web view must exist before the branch below, because loadHtmlNovedad runs
			// synchronously on the downloaded path and sets its Source. It stays hidden until
			// content is assigned.
			webView = new NovedadItemWebView{VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible=false};
            // chequearActualizacionDescarga and stopLoading read the article from this property
            // rather than from a parameter, so it is set before the branch runs.
            nov = novedad;
            Title = nov.titulo;
            if (nov.descargado)
            {
                // The update prompt is queued on the main thread, so loadHtmlNovedad first shows
                // the current local copy, which is replaced only if the user agrees.
                chequearActualizacionDescarga();
                loadHtmlNovedad(nov);
            }
            else if (DataParserController.getDataParserController().hayEspacioParaDescarga())
            {
                descargarArticulo(nov);
            }
            else
            {
                cargarHtmlOnline(nov);
            }

            bottomLabel = new Label{FontSize=Device.GetNamedSize(NamedSize.Medium,typeof(Label)),Margin = new Thickness(15,0,0,0), TextColor=Color.White,LineBreakMode=LineBreakMode.WordWrap, VerticalOptions=LayoutOptions.CenterAndExpand,HorizontalOptions=LayoutOptions.CenterAndExpand, Text="No se encontraron documentos que concidan con el criterio especificado."};
            var imgCerrar = new global::Xamarin.Forms.Image
            {
                HeightRequest = 15,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Source = "closeBlanco.png",
                Aspect = Aspect.AspectFit
            };
            var tapCerrar = new TapGestureRecognizer();
            tapCerrar.Tapped += (s, e) =>
            {
                gridNoResultados.IsVisible = false;
            };
            imgCerrar.GestureRecognizers.Add(tapCerrar);

            // The tap handler above only reads gridNoResultados when it is tapped, so creating the
            // grid after the handler is fine.
            gridNoResultados = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10, 10, 10, 3), IsVisible = false, BackgroundColor=Color.FromHex("#CC0000") };
            // Column 0 takes the remaining width for the scrolling message, and column 1 sizes
            // itself to the 15-wide close icon.
            gridNoResultados.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridNoResultados.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The message scrolls vertically because the banner's height is fixed at a fifth of
            // the layout.
            var scrollNoResultados = new ScrollView { Content = bottomLabel, Orientation = ScrollOrientation.Vertical };
            gridNoResultados.Children.Add(scrollNoResultados);
            gridNoResultados.Children.Add(imgCerrar, 1, 0);
            gridNoResultados.IsVisible = false;

            AbsoluteLayout.SetLayoutFlags(webView, AbsoluteLayoutFlags.All);
            // With all flags proportional, the rectangle (0, 0, 1, 1) makes the web view fill the
            // whole layout.
            AbsoluteLayout.SetLayoutBounds(webView, new Rectangle(0, 0, 1, 1));

            AbsoluteLayout.SetLayoutFlags(loadIndicator, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadIndicator, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Proportional bounds give full width and 20% of the height. y of 1 pins the banner to
            // the bottom edge, and x of 0.5 at full width puts its left edge at 0.
            AbsoluteLayout.SetLayoutBounds(gridNoResultados, new Rectangle(0.5, 1, 1, 0.20));
            AbsoluteLayout.SetLayoutFlags(gridNoResultados, AbsoluteLayoutFlags.All);

            // Build the page.
            layout.Children.Add(webView);
            // Adding the banner after the web view makes it draw on top of the article.
            layout.Children.Add(gridNoResultados);
        }


        /// <summary>
        /// Gets the article URL on a background task, then continues after the await to point the
        /// web view at it. The article is marked as seen only when a non-empty URL comes back.
        /// </summary>
        private async void cargarHtmlOnline(Novedad nov)
        {
            try
            {
                string src = "";
                await Task.Factory.StartNew(() =>
                {
                    src = DataParserController.getDataParserController().obtenerUrlItemNovedad(nov);

                });
                // An empty URL means the server could not be reached.
                if (src != "")
                {
                    webView.Source = src;
                    webView.IsVisible = true;
                    stopLoading();
                    nov.saveVisto();
                }
                else
                {
                    // The alert appears only while this page is the last page or the current
                    // article page, but stopLoading runs either way, so the spinner does not stay
                    // up after a failure.
                    if (PagesController.getPController().getLastPage() == this || PagesController.getPController().getCurrentNovedadItemPage()==this)
                    await this.DisplayAlert("ERROR", "Ocurrió un problema al intentar conectar con nuestro servidor. Verifique su conexión a Internet.", "Ok");
                    stopLoading();
                }
            }
            catch (Exception error)
            {
                // An exception from the lookup or from setting the source lands here and is
                // handled like an empty URL, with its own message.
                if (PagesController.getPController().getLastPage() == this || PagesController.getPController().getCurrentNovedadItemPage()==this)
                await this.DisplayAlert("ERROR", "Ocurrió un problema al intentar conectarse para ver el articulo online. Verifique su conexión a Internet.", "Ok");
                stopLoading();
            }
        }

        /// <summary>
        /// Runs the platform download service on a background task. Only a thrown exception is
        /// handled here; when the task finishes normally, this method leaves the spinner running.
        /// </summary>
        private async void descargarArticulo(Novedad nov)
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    DependencyService.Get<IFentevexDescargasService>().descargarNovedadArchivo(nov);
                });
            }
            catch (Exception error)
            {
                if (PagesController.getPController().getLastPage() == this || PagesController.getPController().getCurrentNovedadItemPage()==this) await this.DisplayAlert("ERROR", "No se pudo realizar la descarga del artículo. Verifique su conexión a Internet.", "Ok");
                stopLoading();
            }
        }

        /// <summary>
        /// Does nothing unless the article is flagged as outdated. On SI it shows the spinner,
        /// hides the old page, deletes the local copy and starts a new download through
        /// DataParserController instead of the platform service. On NO the old copy stays on screen
        /// and the flag stays set.
        /// </summary>
        private async void chequearActualizacionDescarga()
        {
            if (nov.necesitaActualizarDescarga)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var mostrarActualizacion = await this.DisplayAlert("ARTICULO DESACTUALIZADO", "Este articulo posee una nueva versión en el servidor. ¿Desea descargarlo ahora y reemplazar la versión anterior?", "SI", "NO");
                    if (mostrarActualizacion)
                    {
                        loading();
                        webView.IsVisible = false;
                        DataParserController.getDataParserController().eliminarDescarga(nov, false);
                        DataParserController.getDataParserController().descargarNovedadArchivo(nov);
                    }
            
                });
            }
        }

        /// <summary>
        /// Reads the article's stored HTML as a string and gives it to the web view, then marks the
        /// article as seen each time it renders.
        /// </summary>
        void loadHtmlNovedad(Novedad nov)
        {
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            htmlSource.Html =  DataParserController.getDataParserController().loadStringHtmlNovedad(nov);
            if (Device.OS != TargetPlatform.iOS) 
            {
                // Fuera de iOS, se carga el path del contenido (PlatformContent)
                // De esta manera, cualquier referencia a un archivo en el html, no es necesario poner path completo, 
                // se puede hacer como si estuvieran en la misma carpeta, sin importar el path interno de la app
                htmlSource.BaseUrl = DataParserController.getDataParserController().loadFileNovedad(nov);
            }
            webView.Source = htmlSource;
            webView.IsVisible = true;
            nov.saveVisto();
        }

        /// <summary>
        /// Saves the favorite before showing the confirmation. The alert is not awaited, so the
        /// handler returns at once.
        /// </summary>
        public void onItemFavoritoClick(Object sender, EventArgs args)
        {
            nov.saveFavorito();
            this.DisplayAlert("Favorito agregado", "Se ha agregado este articulo a favoritos.",  "Ok");
           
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
        /// Handles a download outcome. ("", 0) marks the article downloaded, clears a pending
        /// update flag with a success alert, and renders it. ("x", 0) renders whatever arrived and
        /// shows the partial-error banner. Any fatalError above 0, such as ("x", 2), deletes the
        /// download and shows the fatal banner without rendering. A negative fatalError, even with
        /// empty text, takes the partial path.
        /// </summary>
        public void stopLoading(String errorText, int fatalError)
        {
            loadIndicator.IsVisible = false;          
            loadIndicator.IsRunning = false;
            if (errorText == "" && fatalError == 0)
            {
                if (nov.necesitaActualizarDescarga)
                {
                    DisplayAlert("ARTICULO ACTUALIZADO", "El articulo se actualizo exitosamente.", "OK");
                    nov.necesitaActualizarDescarga = false;
                }
                nov.saveDescargado();
                loadHtmlNovedad(nov);
            }
            else {
                if (fatalError > 0)
                {
                    //eliminar carpeta de descarga
                    showErrorFatalDescarga(errorText);
                }
                else
                {
                    // On the partial path the update flag is cleared without a success alert, and
                    // the article is not saved as downloaded.
                    if (nov.necesitaActualizarDescarga)
                    {
                        nov.necesitaActualizarDescarga = false;                        
                    }
                    loadHtmlNovedad(nov);
                    showErrorParcialDescarga(errorText);
                 }
            }
        }
        public Novedad nov {get;set;}

        /// <summary>
        /// Deletes the local download, then shows a fixed message in the bottom banner. The article
        /// itself is never rendered on this path.
        /// </summary>
        void showErrorFatalDescarga(string errorText)
        {
            DataParserController.getDataParserController().eliminarDescarga(nov, false);
            bottomLabel.Text = "Error al descargar el archivo html. No se podrá visualizar el artículo. Por favor verifique su conexion a internet y reinicie la aplicación para actualizar el indice.";
            gridNoResultados.IsVisible = true; 
        }

        void showErrorParcialDescarga(string errorText)
        {
            // The web view already shows the partial article at this point; the banner covers the
            // bottom fifth of it until closed.
            bottomLabel.Text = "Error al descargar algunos archivos relacionados al artículo. Algunos elementos no se mostrarán correctamente.";
            gridNoResultados.IsVisible = true; 
        }

	}
}
