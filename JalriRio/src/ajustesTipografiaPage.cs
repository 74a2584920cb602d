/*
 * Settings page for text size: the slider's rounded value picks a size step, whose name labels the
 * slider and whose point size is applied to a sample label. Each change goes to the controller at
 * once, and the setting is saved when the page disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace JalriRio
{
	public class ajustesTipografiaPage : ContentPage
	{
		Slider sliderTipografia;
		Label labelSlider;
		Label labelEjemplo;
		Double ejemploSize;

		public ajustesTipografiaPage()
		{
			InitializeComponent();
			sliderTipografia.Value = DataParserController.getDataParserController ().obtenerAsignacionTamTipografia();
			// obtenerRepresentacionSlider also sets ejemploSize, so it must run before the
			// sample's FontSize is assigned.
			labelSlider.Text = obtenerRepresentacionSlider(Math.Round(sliderTipografia.Value));
			labelEjemplo.FontSize = ejemploSize;

			sliderTipografia.ValueChanged += (sender, e) => {
				double value = Math.Round(e.NewValue);
				labelSlider.Text = obtenerRepresentacionSlider(value);
				labelEjemplo.FontSize = ejemploSize;
				DataParserController.getDataParserController ().setTamTipografia(Math.Round(e.NewValue));
			};
		}
		private void InitializeComponent()
		{
			this.LoadFromXaml(typeof(ajustesTipografiaPage));
			sliderTipografia = this.FindByName<Slider>("sliderTipografia");
			labelSlider = this.FindByName<Label>("labelSlider");
			labelEjemplo = this.FindByName<Label>("labelEjemplo");
		}
		protected override void OnDisappearing() {
			base.OnDisappearing();
			DataParserController.getDataParserController ().saveSetting ("TamTipografia");
		}

		private String obtenerRepresentacionSlider(double aux)
		{
			String stringAux = "";
			// Math.Round rounds halves to even, so 0.5 gives 0 (Pequeña, 12) and 1.5 gives 2
			// (Grande, 20); values outside 0 to 2 fall back to Normal, 16.
			switch (Convert.ToInt32(aux))
			{
				case 0:
					stringAux = "Pequeña";
					ejemploSize = 12;
					break;
				case 1:
					stringAux = "Normal";
					ejemploSize = 16;
					break;
				case 2:
					stringAux = "Grande";
					ejemploSize = 20;
					break;
				default:
					stringAux = "Normal";
					ejemploSize = 16;
					break;
			}
			return stringAux;
		}
	}
}
