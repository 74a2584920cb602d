/*
 * Builds the news home: a search bar whose submitted text goes to PagesController, over a list of
 * the companies, where tapping a company opens its news page through PagesController.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace JalriRio
{
    /// <summary>
    /// News home in the section's Detail stack: a search bar over the news and the companies.
    /// </summary>
    public class novedadesInicioPage : ContentPage
    {
        SearchBar SBarNovedades;
        ListView listViewEmpresas;

        public novedadesInicioPage()
        {
            Title = "Novedades";
            SBarNovedades = new SearchBar { Placeholder = "Buscar en las novedades", TextColor = Color.Black, BackgroundColor = Color.White };
            SBarNovedades.SearchButtonPressed += (sender, e) =>
                PagesController.getPController().onBuscarNovedadClick(sender, e, SBarNovedades.Text, 1);

            listViewEmpresas = new ListView { ItemTemplate = new DataTemplate(typeof(MenuEmpresaCell)), BackgroundColor = Color.FromHex("#333333") };
            try
            {
                // ToList reads the companies here, inside the try, so a FileNotFoundException
                // while reading them leaves the list with no items instead of ending the page.
                listViewEmpresas.ItemsSource = MenuItemEmpresa.deEmpresas().ToList();
            }
            catch (FileNotFoundException)
            {
            }
            listViewEmpresas.ItemTapped += OnItemTapped;

            Content = new StackLayout { Spacing = 0, Children = { SBarNovedades, listViewEmpresas } };
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A null argument is ignored; otherwise the selected row's company is passed on and
            // the selection is cleared.
            if (e == null) return;
            var item = (MenuItemEmpresa)((ListView)sender).SelectedItem;
            PagesController.getPController().setNewNovedadesDetailPage(item.Empresa);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
