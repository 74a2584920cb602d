/*
 * Settings page for the download allowance: the slider holds the MB limit read from
 * DataParserController, and on each appearance the page measures the downloaded MB in the
 * background, shows it against that limit, then swaps the spinner for the figure. Slider moves are
 * pushed to the controller as they happen, and the value is saved when the page disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace JalriRio
{
	public class ajustesDescargasPage : ContentPage
	{
		private Slider slider;
		private Label labelMin;
		private Label labelMax;
		private Label labelSlider;
		private Label utilizacionActual;
		private ProgressBar progressUtilizacion;
		private ActivityIndicator loadIndicator;

		public ajustesDescargasPage()
		{
			InitializeComponent();
			// The spinner shows and the usage label stays hidden until cargarDatosDescargas ends
			// with stopLoading.
			startLoading ();

			slider.Value = DataParserController.getDataParserController().obtenerAsignacionMBDescargas();
			labelSlider.Text = Math.Round(slider.Value, 1).ToString() + " MB";

			labelMin.Text = slider.Minimum.ToString() + " MB";
			labelMax.Text = slider.Maximum.ToString() + " MB";
			NavigationPage.SetBackButtonTitle(this, "");
		}
		private void InitializeComponent()
		{
			this.LoadFromXaml(typeof(ajustesDescargasPage));
			labelMin = this.FindByName<Label>("labelMin");
			labelMax = this.FindByName<Label>("labelMax");
			slider = this.FindByName<Slider>("slider");
			labelSlider = this.FindByName<Label>("labelSlider");
			progressUtilizacion = this.FindByName<ProgressBar>("progressUtilizacion");
			loadIndicator = this.FindByName<ActivityIndicator>("loadIndicator");
			utilizacionActual = this.FindByName<Label>("utilizacionActual");
		}
		private void startLoading () {
			utilizacionActual.IsVisible = false;
			loadIndicator.IsVisible = true;
			loadIndicator.IsRunning = true;
			loadIndicator.IsEnabled = true;
		}
		private void stopLoading () {
			utilizacionActual.IsVisible = true;
			loadIndicator.IsVisible = false;
			loadIndicator.IsRunning = false;
			loadIndicator.IsEnabled = false;
		}
		protected override void OnDisappearing() {
			base.OnDisappearing();
			DataParserController.getDataParserController ().saveSetting ("MBDescargas");
		}
		/// <summary>
		/// Runs from OnAppearing; the ValueChanged handler is taken off before it is added, so the
		/// slider holds it once however many times the page appears.
		/// </summary>
		private async void cargarDatosDescargas () {
			// Both controller calls run off the UI thread; the cleanup is awaited before the
			// downloaded size is read.
			await System.Threading.Tasks.Task.Factory.StartNew(() => {
				DataParserController.getDataParserController().eliminarArticulosDescargadosInexistentes();
			});
			double mbDescargados =0;
			await System.Threading.Tasks.Task.Factory.StartNew(()=> { mbDescargados = 
					DataParserController.getDataParserController().obtenerMBDescargados();
			});

			utilizacionActual.Text = mbDescargados.ToString() + " MB";
			// Fraction of the allowance in use, e.g. 50 MB downloaded with the slider at 200 gives
			// 0.25.
			progressUtilizacion.Progress = mbDescargados / slider.Value;
			slider.ValueChanged -= sliderValueChanged;
			slider.ValueChanged += sliderValueChanged;
			stopLoading ();
		}
		private void sliderValueChanged (object sender, ValueChangedEventArgs e)
		{
			// Rounded to one decimal, so 123.46 is shown and stored as 123.5.
			double value = Math.Round(e.NewValue, 1);
			labelSlider.Text = value.ToString() + " MB";
			DataParserController.getDataParserController().setMBDescargas(Math.Round(e.NewValue,1));
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			cargarDatosDescargas ();
		}
		public void administrarDescargasClick(Object sender, EventArgs args)
		{
			PagesController.getPController ().onDescargasClick ();
		}
	}
}
