/*
 * Builds the start menu: four icon buttons, each a quarter of the page width, over a centred
 * background image, with a loading panel shown first. The constructor puts the page in the loading
 * state, so the icons and background stay hidden until stopLoading runs. Each icon handler marks
 * the pressed button with the highlight colour and hands navigation to the shared PagesController
 * instance. OnAppearing puts every icon back to its normal colour when the page shows again.
 */
using System;
using Xamarin.Forms;

namespace JalriRio
{
	public partial class menuInicioPage : ContentPage
	{
		public menuInicioPage()
		{
			InitializeComponent();
            // Empty back-button text is used by pages pushed on top of this one.
            global::Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            this.BackgroundColor = Color.Black;
            // Width is still -1 before the first layout pass, so this first sizing is corrected by
            // onResize once SizeChanged reports the real width.
            resizeMenu();
            SizeChanged += onResize;
            //Setear todo el demás stuff (propiedades de fondo, etc)
            imageFondo.Source = "fondoInicio.png";
            imageFondo.Aspect = Aspect.AspectFit;
            AbsoluteLayout.SetLayoutFlags(imageFondo, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
            // Only the position is proportional: (.5, .5) centres the image, while its size comes
            // from the image itself.
            AbsoluteLayout.SetLayoutBounds(imageFondo,new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(stackIconos, AbsoluteLayoutFlags.All);
            // All flags are proportional, so (0, 0, 1, 1) stretches the icon stack over the whole
            // layout.
            AbsoluteLayout.SetLayoutBounds(stackIconos, new Rectangle(0.0, 0.0, 1.0, 1.0));

            //Settear el indicador de carga
            AbsoluteLayout.SetLayoutFlags(stackCargando, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stackCargando, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            loading();
		}

		public void loading()
		{
            loadIndicator.IsEnabled = true;
			loadIndicator.IsRunning = true;
            loadIndicator.IsVisible = true;
            stackCargando.IsVisible = true;
            stackIconos.IsVisible = false;
            imageFondo.IsVisible = false;
		}

        /// <summary>
        /// Exact inverse of loading: hides the spinner panel and reveals the icons and background.
        /// </summary>
        public void stopLoading()
		{
            loadIndicator.IsEnabled = false;
			loadIndicator.IsRunning = false;
            loadIndicator.IsVisible = false;
            stackCargando.IsVisible = false;
            stackIconos.IsVisible = true;
            imageFondo.IsVisible = true;
		}


		/// <summary>
		/// Passes the page itself as sender, so unlike the icon handlers no button colour changes.
		/// </summary>
		public void manIr(){
			PagesController.getPController().onManualesClick(this,EventArgs.Empty);
		}

		public void novIr(){
			PagesController.getPController().onNovedadesClick(this,EventArgs.Empty);
		}


        public void onResize(object sender, EventArgs e){
            resizeMenu();
        }

        protected override void OnAppearing()
        {
            // Clears any pressed highlight left from the tap that navigated away.
            changeColorIcono(iconMan, 1);
            changeColorIcono(iconNov, 1);
            changeColorIcono(iconBuscar, 1);
            changeColorIcono(iconMas, 1);
            base.OnAppearing();
        }

        private void resizeMenu()
        {
            // Each icon gets a quarter of the page width; for example, 400 wide gives 100 per
            // icon.
            iconMan.WidthRequest = this.Width / 4;
            iconNov.WidthRequest = this.Width / 4;
            iconBuscar.WidthRequest = this.Width / 4;
            iconMas.WidthRequest = this.Width / 4;
        }

        ///*lo que tienen que ver con el menu: */
        public async void onManualesClick(object sender, EventArgs args)
        {
            // The cast expects the event to come from a ViewBotonInicio; colour 0 marks it as
            // pressed before navigating.
            ViewBotonInicio boton = (ViewBotonInicio)sender;
            changeColorIcono(boton, 0);

            PagesController.getPController().onManualesClick(sender,args);
        }

        public async void onNovedadesClick(object sender, EventArgs args)
        {
            ViewBotonInicio boton = (ViewBotonInicio)sender;
            changeColorIcono(boton, 0);

            PagesController.getPController().onNovedadesClick(sender, args);

        }

        public async void onMasClick(object sender, EventArgs args)
        {
            ViewBotonInicio botonApretado = (ViewBotonInicio)sender;
            changeColorIcono(botonApretado, 0);
            // The result is the text of the chosen option; Cancelar or a dismissal falls through
            // to the last branch.
            var action = await DisplayActionSheet("Más", "Cancelar", null, "Ajustes", "Historial", "Favoritos", "Ayuda");
            if(action == "Ajustes")
            {
                PagesController.getPController().onAjustesClick(sender, args);
            }
            else if (action == "Historial")
            {
                PagesController.getPController().onHistorialClick(sender, args);
            }
            else if (action == "Favoritos")
            {
                PagesController.getPController().onFavoritosClick(sender, args);
            }
            else if (action == "Ayuda")
            {
                PagesController.getPController().onAyudaClick(sender, args);
            }
            else
            {
                // No page opens, so the pressed highlight is undone here rather than by
                // OnAppearing.
                changeColorIcono(botonApretado, 1);
            }

        }
        public async void onBuscarClick(object sender, EventArgs args)
        {
            ViewBotonInicio boton = (ViewBotonInicio)sender;
            changeColorIcono(boton, 0);
            // Search is opened with null and -1 as the controller's two extra arguments.
            PagesController.getPController().onBuscarClick( sender, args, null, -1);

        }

        public void onFavoritosClick(object sender, EventArgs args)
        {
            PagesController.getPController().onFavoritosClick(sender, args);
        }
        private void changeColorIcono(ViewBotonInicio botonApretado, int color)
        {
            // Only 0 selects the pressed colour OrangeSeparator; any other value restores Orange,
            // both read from the application resource dictionary.
            if(color == 0)
            {
                botonApretado.BackgroundColor = (Color)Application.Current.Resources["OrangeSeparator"];
            }
            else
            {
                botonApretado.BackgroundColor = (Color)Application.Current.Resources["Orange"];
            }
        }



    }
}
