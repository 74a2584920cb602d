/*
 * Builds the rows of the manual outline list: three StackLayout presets form the left, middle and
 * right columns of a row, ViewNodoDesp lays out an expandable node as number, title and arrow, and
 * ViewManualCell picks a row view for each bound node. The cell removes the bindings of its
 * previous row views before building fresh ones, and binds the row background to expandido for
 * branches or to visto for leaves through converters.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
    /// <summary>
    /// Right-hand column of a row, 50 high with 10 units of right padding.
    /// </summary>
    public class ContainerFin: StackLayout
    {
        public ContainerFin() {
            Orientation = StackOrientation.Vertical;
            HorizontalOptions = LayoutOptions.End;
            HeightRequest = 50;
            Padding = new Thickness(0, 0, 10, 0);
        }
    }

    /// <summary>
    /// Middle column that takes the space left between the start and end columns.
    /// </summary>
    public class ContainerMedio : StackLayout
    {
        public ContainerMedio()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }
    /// <summary>
    /// Left-hand column, 50 high, padded 10 on the left, top and bottom.
    /// </summary>
    public class ContainerPrincipio : StackLayout
    {
        public ContainerPrincipio()
        {
            Orientation = StackOrientation.Vertical;
            HorizontalOptions = LayoutOptions.Start;
            HeightRequest = 50;
            Padding = new Thickness(10, 10, 0, 10);
        }
    }
    public class ViewManualCell : ViewCell
    {
        /// <summary>
        /// The last views built for this cell, kept so their bindings can be removed when the
        /// context changes.
        /// </summary>
        ViewNodoDesp nodoDespView;
        ViewNodoItem nodoItemView;
        public ViewManualCell()
        {

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var o = this.BindingContext;
            // A null context leaves the current view in place.
            if (o == null) return;

            // Failures while detaching the old views are swallowed so the new view is still built.
            try { 
                if (nodoDespView != null)
                {
                    nodoDespView.CleanBindings();
                } 
                if (nodoItemView != null)
                {
                    nodoItemView.CleanBindings();
                }
            }
            catch (Exception e)
            {
            }

            // Branches get a ViewNodoDesp; anything else is cast to NodoItem, which throws for
            // other types.
            if (o is NodoDesplegable)
            {
                var mynode = (NodoDesplegable)o;
                nodoDespView = new ViewNodoDesp(mynode);
                View = nodoDespView;
                // Level 1 branches use a different background converter from deeper ones, both
                // keyed on expandido.
                if (mynode.nivel == 1)
                {
                    nodoDespView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("expandido", BindingMode.Default, new BackgroundColorNodoDespNivel1Converter(), null));
                }
                else
                {
                    nodoDespView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("expandido", BindingMode.Default, new BackgroundColorNodoDespNivelMayorConverter(), null));
                }
                
            } else
            {
                var nod = (NodoItem)o;
                nodoItemView = new ViewNodoItem(nod);
                View = nodoItemView;
                // visto raises no PropertyChanged, so the color reflects the value at the moment
                // this binding is created.
                nodoItemView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("visto", BindingMode.Default, new BackgroundColorNodoItemConverter(), null));
            }
        }
    }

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
            // Setting the context here lets the string-path bindings below resolve against the
            // node.
            BindingContext = nodo;

            containerPpio = new ContainerPrincipio();
            containerPpio.Padding = new Thickness(10, 0, 0, 0);
            containerMedio = new ContainerMedioVertical();
            containerFin = new ContainerFin();

            containerMedio.VerticalOptions = LayoutOptions.FillAndExpand;

            Children.Clear();
            // Children are added in column order, which the horizontal StackLayout lays out from
            // left to right.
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

            // Only level 1 titles follow expandido through TxtColorConverter; deeper titles stay a
            // fixed white.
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
            // Level 1 and deeper levels use separate converters to map expandido to the arrow
            // image.
            if (nodo.nivel == 1)
            {
                flechaExpand.SetBinding(Image.SourceProperty, new Binding("expandido", BindingMode.Default, new SourceExpandConverter()));
            }
            else
            {
                flechaExpand.SetBinding(Image.SourceProperty, new Binding("expandido", BindingMode.Default, new SourceExpandConverterSubNivel()));
            }
            containerPpio.Children.Add(numeroNodo);
            containerMedio.Children.Add(titulo);
            containerFin.Children.Add(flechaExpand);
            // Fixes the arrow column's width at 30 so the middle column takes the rest of the row.
            containerFin.WidthRequest = 30;
        }

        /// <summary>
        /// Removes the bindings set in the constructor and detaches each control from its column;
        /// the row background binding set by ViewManualCell is left in place.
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
