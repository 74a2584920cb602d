using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace JalriRio
{
    /// <summary>
    /// Master of the news section: a first entry with no company, which closes the section, then
    /// one entry per company of the news index, by orden.
    /// </summary>
    public class novedadesMenuPage : ContentPage
    {
        public ListView Menu;

        public novedadesMenuPage()
        {
            Title = "Novedades";
            BackgroundColor = Color.FromHex("#333333");
            List<MenuItemEmpresa> items = new List<MenuItemEmpresa>();
            items.Add(new MenuItemEmpresa(null));
            try
            {
                items.AddRange(MenuItemEmpresa.deEmpresas());
            }
            catch (FileNotFoundException)
            {
                // Without the news index only the first entry exists; getNovMenuPage builds a new
                // menu next time.
            }
            Menu = new MenuListView { ItemsSource = items, ItemTemplate = new DataTemplate(typeof(MenuEmpresaCell)) };
            Content = Menu;
        }
    }

    public class MenuListView : ListView
    {
        public MenuItemEmpresa lastItemSelected;
    }

    /// <summary>
    /// One news menu entry; Empresa is null for the entry that closes the section.
    /// </summary>
    public class MenuItemEmpresa
    {
        public Empresa Empresa { get; set; }
        public Color backgroundColor { get; set; }
        public string titulo { get; set; }
        public string icono { get; set; }

        public MenuItemEmpresa(Empresa emp)
        {
            Empresa = emp;
            backgroundColor = Color.Transparent;
            titulo = emp == null ? "Volver al menú principal" : emp.nombre;
            icono = emp == null ? "iconInicio.png" : emp.iconSource;
        }

        public static IEnumerable<MenuItemEmpresa> deEmpresas()
        {
            return DataParserController.getDataParserController().obtenerEmpresas().OrderBy(e => e.orden).Select(e => new MenuItemEmpresa(e));
        }
    }

    public class MenuEmpresaCell : ViewCell
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var item = BindingContext as MenuItemEmpresa;
            if (item == null)
                return;

            var fila = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 5), BackgroundColor = item.backgroundColor };
            fila.Children.Add(new Image { Source = item.icono, HeightRequest = 30, WidthRequest = 40, Aspect = Aspect.AspectFit });
            fila.Children.Add(new Label { Text = item.titulo, TextColor = Color.White, VerticalOptions = LayoutOptions.CenterAndExpand });
            View = fila;
        }
    }
}
