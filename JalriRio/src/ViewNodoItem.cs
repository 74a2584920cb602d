/*
 * Builds one list row for a NodoItem in three columns: a 20-wide left column with a seen marker, a
 * middle column with the title over the description, and a 50-wide right column stacking the
 * favourite and downloaded icons. Every visible value comes from bindings to the node set as
 * BindingContext, with converters turning visto, fav and descargado into image sources.
 * CleanBindings reverses the construction by removing each binding and taking each leaf view out
 * of its column, while the empty columns stay in the row.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewNodoItem : ContainerMedioHorizontal
    {
        public ContainerPrincipio containerPpio;
        public ContainerMedio containerMedio;
        public ContainerFin containerFin;

        public Image imgVisto;
        public Label titulo;
        public Label desc;
        public Image imgFav;
        public Image imgDescargado;

        public ViewNodoItem(NodoItem nodo)
        {
            Padding = new Thickness(0, 5);
            BindingContext = nodo;

            containerPpio = new ContainerPrincipio();
            containerMedio = new ContainerMedioVertical();
            // This third column holds the status icons.
            containerFin = new ContainerFin();

            // Cleared so the row starts with only these three columns, in left, middle, right
            // order.
            Children.Clear();
            Children.Add(containerPpio);
            Children.Add(containerMedio);
            Children.Add(containerFin);

            // At 15 by 15 and anchored to the start on both axes, the marker sits in the top-left
            // corner of the narrow left column.
            imgVisto = new Image
            {
                HeightRequest = 15,
                WidthRequest = 15,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            imgVisto.SetBinding(Image.SourceProperty, new Binding("visto", BindingMode.Default, new SourceVistoConverter()));

            // The style is read from the application resources, so Application.Current must exist;
            // a missing "txtTitulo" or "txtDescripcion" key makes the indexer throw while the row
            // is being built.
            titulo = new Label
            {
                Style = (Style)Application.Current.Resources["txtTitulo"],
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.EndAndExpand,
            };
            titulo.SetBinding(Label.TextProperty, "titulo");

            desc = new Label
            {
                Style = (Style)Application.Current.Resources["txtDescripcion"],
                VerticalOptions = LayoutOptions.StartAndExpand,
            };
            desc.SetBinding(Label.TextProperty, "desc");

            imgFav = new Image
            {
                HeightRequest = 18,
                WidthRequest = 25,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            imgFav.SetBinding(Image.SourceProperty, new Binding("fav", BindingMode.Default, new SourceFavoritoConverter()));

            imgDescargado = new Image
            {
                HeightRequest = 18,
                WidthRequest = 25,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            imgDescargado.SetBinding(Image.SourceProperty, new Binding("descargado", BindingMode.Default, new SourceDescargadoConverter()));

                   
            
            containerPpio.WidthRequest = 20;
            containerFin.WidthRequest = 50;
            // The padding is left 0, top 5, right 10, bottom 5; with a width of 50 this leaves 40
            // units across, enough for the 25-wide icons.
            containerFin.Padding = new Thickness(0, 5, 10, 5);

            containerPpio.Children.Add(imgVisto);

            

            containerMedio.Children.Add(titulo);
            containerMedio.Children.Add(desc);

            // imgFav is added first, so it sits above imgDescargado.
            containerFin.Children.Add(imgFav);
            containerFin.Children.Add(imgDescargado);


        }

        /// <summary>
        /// Each control first loses its bound property, so it stops following the node, and is then
        /// removed from the column the constructor put it in. The null checks let this run even if
        /// a public field has been set to null from outside. The fields keep their references to
        /// the detached controls afterwards, and the three columns stay in the row.
        /// </summary>
        public void CleanBindings()
        {
            if (desc != null)
            {
                desc.RemoveBinding(Label.TextProperty);
                containerMedio.Children.Remove(desc);
            }
            if (titulo != null)
            {
                titulo.RemoveBinding(Label.TextProperty);
                containerMedio.Children.Remove(titulo);
            }
            if (imgVisto != null)
            {
                imgVisto.RemoveBinding(Image.SourceProperty);
                containerPpio.Children.Remove(imgVisto);
            }
            if (imgDescargado != null)
            {
                imgDescargado.RemoveBinding(Image.SourceProperty);
                containerFin.Children.Remove(imgDescargado);
            }
            if (imgFav != null)
            {
                imgFav.RemoveBinding(Image.SourceProperty);
                containerFin.Children.Remove(imgFav);
            }
        }
    }
}
