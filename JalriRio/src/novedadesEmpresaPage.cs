/*
 * Lists one company's news as rows of title and description, and hands a tapped item to
 * PagesController to open.
 */
using System;
using Xamarin.Forms;

namespace JalriRio
{
    /// <summary>
    /// A company's news; a tap opens the article inside the news section.
    /// </summary>
    public class novedadesEmpresaPage : ContentPage
    {
        ListView listViewNovedades;

        public novedadesEmpresaPage(Empresa emp)
        {
            Title = emp.nombre;
            var template = new DataTemplate(typeof(TextCell));
            template.SetBinding(TextCell.TextProperty, "titulo");
            template.SetBinding(TextCell.DetailProperty, "desc");
            // The news list is read once, when the page is built.
            listViewNovedades = new ListView { ItemsSource = DataParserController.getDataParserController().obtenerNovedades(emp.nombre), ItemTemplate = template, HasUnevenRows = true };
            listViewNovedades.ItemTapped += OnItemTapped;
            Content = listViewNovedades;
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;
            // The item is read from SelectedItem, which is then cleared so no row stays selected
            // after the tap.
            PagesController.getPController().onNovedadItemClick((Novedad)((ListView)sender).SelectedItem, 1);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
