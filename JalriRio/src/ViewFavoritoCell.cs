/*
 * Two list cells that build their row view whenever the binding context changes. A
 * NovedadHistorial item gets a ViewFavoritoNovedad, and any other item is cast to NodoItem and
 * gets a ViewFavoritoManual. The two cells differ only in the boolean they pass to those views:
 * false in ViewFavoritoCell and true in ViewFavoritoModoSelCell.
 */
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewFavoritoCell : ViewCell
    {
        public ViewFavoritoCell()
        {
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var item = this.BindingContext;

            // With a null context the cell returns early and keeps whatever View it already had.
            if (item == null)
                return;
            
            if (item is NovedadHistorial)
            {
                var hist = (NovedadHistorial)item;
                this.View = new ViewFavoritoNovedad(hist, false);
            }
            else
            {
                // Any non-null context that is not a NovedadHistorial must be a NodoItem, or this
                // cast throws.
                var nodo = (NodoItem)item;
                this.View = new ViewFavoritoManual(nodo, false);
            }
        }
    }

    public class ViewFavoritoModoSelCell : ViewCell
    {
        public ViewFavoritoModoSelCell()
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
                this.View = new ViewFavoritoNovedad(hist, true);
            }
            else
            {
                var nodo = (NodoItem)item;
                this.View = new ViewFavoritoManual(nodo, true);
            }
        }
    }
}
