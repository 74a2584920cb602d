/*
 * List cell that rebuilds its view each time its binding context changes: NovedadHistorial items
 * get a ViewFavoritoNovedad, and any other non-null item is cast to NodoItem for a
 * ViewFavoritoManual.
 */
using Xamarin.Forms;

namespace JalriRio
{
	public class ViewBuscadorCell : ViewCell
	{
		public ViewBuscadorCell ()
		{
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();

			object item = this.BindingContext;

			if (item == null) {
				return;
			}

			if (item is NovedadHistorial) {
				NovedadHistorial nov = (NovedadHistorial)item;
				View = new ViewFavoritoNovedad (nov, false);
			} else {
				NodoItem nodo = (NodoItem)item;
				View = new ViewFavoritoManual (nodo, false);
			}
		}
	}
}
