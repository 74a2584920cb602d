/*
 * A list cell for the history list that builds a new row view on each binding-context change.
 * NovedadHistorial items get a ViewHistorialNovedad, and anything else gets a ViewHistorialManual.
 */
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewHistorialCell : ViewCell
    {
        public ViewHistorialCell()
        {
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var item = this.BindingContext;

            if (item == null)
                return;
            
            if (item is NovedadHistorial)
            {
                var hist = (NovedadHistorial)item;
                this.View = new ViewHistorialNovedad(hist);
            }
            else
            {
                // Any non-null context that is not a NovedadHistorial must be a NodoItem, or this
                // cast throws.
                var nodo = (NodoItem)item;
                this.View = new ViewHistorialManual(nodo);
            }
        }
    }
}
