/*
 * Download-list cell that, on each non-null binding-context change, shows a ViewDescargaNovedad
 * for NovedadHistorial items or a ViewDescargaManual for anything else cast to NodoItem, with no
 * checkbox.
 */
using Xamarin.Forms;

namespace JalriRio
{
	public class ViewDescargaCell : ViewCell
	{
		public ViewDescargaCell ()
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
				View = new ViewDescargaNovedad (nov);
			} else {
				NodoItem nodo = (NodoItem)item;
				View = new ViewDescargaManual (nodo);
			}				
		}
	}
}
