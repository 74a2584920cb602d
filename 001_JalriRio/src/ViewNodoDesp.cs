using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
    /// <summary>
    /// Right-aligned column, 50 high, with 10 padding on the right.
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

    public class ContainerMedio : StackLayout
    {
        public ContainerMedio()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }
    /// <summary>
    /// Left-aligned column, 50 high, padded 10 on the left, top and bottom.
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
    /// <summary>
    /// Cell that builds a different view depending on whether its BindingContext is a
    /// NodoDesplegable or a NodoItem.
    /// </summary>
    public class ViewManualCell : ViewCell
    {
        ViewNodoDesp nodoDespView;
        ViewNodoItem nodoItemView;
        public ViewManualCell()
        {

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var o = this.BindingContext;
            // A null context happens while cells are recycled, so the view is left as it is.
            if (o == null) return;

            // Bindings on the previous views are detached before new views replace them, and any
            // error while doing so is ignored.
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

            if (o is NodoDesplegable)
            {
                var mynode = (NodoDesplegable)o;
                nodoDespView = new ViewNodoDesp((NodoDesplegable)mynode);
                View = nodoDespView;
                // Level-1 sections use a different background converter from deeper levels; both
                // key off expandido.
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
                // Any context that is not a NodoDesplegable is assumed to be a NodoItem; other
                // types throw here.
                var nod = (NodoItem)o;
                nodoItemView = new ViewNodoItem(nod);
                View = nodoItemView;
                nodoItemView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("visto", BindingMode.Default, new BackgroundColorNodoItemConverter(), null));
            }
        }
    }
}
