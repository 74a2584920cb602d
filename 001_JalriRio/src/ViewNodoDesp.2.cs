using System.Collections.Generic;
using Xamarin.Forms;

namespace JalriRio
{
    /// <summary>
    /// Row for an expandable section header: number on the left, title in the middle, arrow on the
    /// right, all bound to the NodoDesplegable passed in.
    /// </summary>
    public class ViewNodoDesp : ContainerMedioHorizontal
    {
        public ContainerPrincipio containerPpio;
        public ContainerMedio containerMedio;
        public ContainerFin containerFin;

        public Label numeroNodo;
        public Label titulo;
        public Image flechaExpand;

        public ViewNodoDesp(NodoDesplegable nodo)
        {
            Padding = new Thickness(0, 10);
            // Set before the bindings below so each one resolves against this node as soon as it
            // is created.
            BindingContext = nodo;

            containerPpio = new ContainerPrincipio();
            containerPpio.Padding = new Thickness(10, 0, 0, 0);
            containerMedio = new ContainerMedioVertical();
            containerFin = new ContainerFin();

            containerMedio.VerticalOptions = LayoutOptions.FillAndExpand;

            // Cleared first so the row holds exactly the three containers, in this order, whatever
            // the base class put there.
            Children.Clear();
            Children.Add(containerPpio);
            Children.Add(containerMedio);
            Children.Add(containerFin);

            
            numeroNodo = new Label
            {
                TextColor = (Color)Application.Current.Resources["Orange"],
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                MinimumWidthRequest=120,
                LineBreakMode = LineBreakMode.NoWrap,
            };
            numeroNodo.SetBinding(Label.TextProperty, "indice");

            titulo = new Label
            {
                Style = (Style)Application.Current.Resources["txtTitulo"],

                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            titulo.SetBinding(Label.TextProperty, "titulo");

            // Only level-1 headers change title colour with the expanded state; deeper levels stay
            // white whatever their state.
            if (nodo.nivel == 1)
            {
                titulo.SetBinding(Label.TextColorProperty, new Binding("expandido", BindingMode.OneWay, new TxtColorConverter()));
            }
            else {
                titulo.TextColor = Color.White;
            }

            flechaExpand = new Image
            {
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Aspect=Aspect.AspectFit,

            };
            if (nodo.nivel == 1)
            {
                // Level 1 and sub-levels use different converters, so the arrow image for the same
                // expanded value differs by depth.
                flechaExpand.SetBinding(Image.SourceProperty, new Binding("expandido", BindingMode.Default, new SourceExpandConverter()));
            }
            else
            {
                flechaExpand.SetBinding(Image.SourceProperty, new Binding("expandido", BindingMode.Default, new SourceExpandConverterSubNivel()));
            }
            containerPpio.Children.Add(numeroNodo);
            containerMedio.Children.Add(titulo);
            containerFin.Children.Add(flechaExpand);
            containerFin.WidthRequest = 30;
        }

        /// <summary>
        /// Detaches every binding and removes each control from its container, so this row stops
        /// following the node; the row is left empty and is not rebuilt here.
        /// </summary>
        public void CleanBindings() 
        {
            if (numeroNodo != null)
            {
                numeroNodo.RemoveBinding(Label.TextProperty);
                containerPpio.Children.Remove(numeroNodo);
            }
            if (titulo != null)
            {
                titulo.RemoveBinding(Label.TextProperty);
                // Level-1 titles have a colour binding; removing it on other levels does no harm.
                titulo.RemoveBinding(Label.TextColorProperty);
                containerMedio.Children.Remove(titulo);
            }

            if (flechaExpand != null)
            {
                flechaExpand.RemoveBinding(Image.SourceProperty);
                containerFin.Children.Remove(flechaExpand);
            }
        }
    }
}
