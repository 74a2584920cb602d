/*
 * Lists settings from DataParserController in a ListView of ViewAjustesCell rows and opens the
 * matching page when one is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;

namespace JalriRio
{
	public class ajustesPage : ContentPage
	{
		ObservableCollection<Ajuste> ajustes;
		ListView listViewAjustes;

		public ajustesPage()
		{
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");
			ajustes = DataParserController.getDataParserController().obtenerAjustes();
			this.BindingContext = ajustes;
			listViewAjustes.ItemTemplate = new DataTemplate(typeof(ViewAjustesCell));
		}
		private void InitializeComponent()
		{
			this.LoadFromXaml(typeof(ajustesPage));
			listViewAjustes = this.FindByName<ListView>("listViewAjustes");
		}
		public void OnItemTapped(Object sender, ItemTappedEventArgs e)
		{
			if (e == null) return;
			Ajuste ajuste = (Ajuste)((ListView)sender).SelectedItem;
			// Dispatch is by the item's page string; any other value opens nothing, and the
			// selection is cleared afterwards so the same row can be tapped again.
			if (ajuste.page == "ajustesDescargas") {
				PagesController.getPController ().onAjusteDescargasClick ();
			}
			if (ajuste.page == "ajustesTipografia") {
				PagesController.getPController ().onAjusteTipografiaClick ();
			}
			((ListView)sender).SelectedItem = null;
		}
		public void onFavoritosClick (Object sender, EventArgs args) {
			PagesController.getPController().onFavoritosClick(sender, args);
		}
	}
}
