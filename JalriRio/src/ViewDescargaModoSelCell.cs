/*
 * Selection-mode download cell: it builds a ViewDescargaNovedad or a ViewDescargaManual with true
 * passed, so each row also shows its descargado checkbox.
 */
using Xamarin.Forms;

namespace JalriRio
{
	public class ViewDescargaModoSelCell : ViewCell
	{
		public ViewDescargaModoSelCell ()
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
				View = new ViewDescargaNovedad (nov, true);
			} else {
				NodoItem nodo = (NodoItem)item;
				View = new ViewDescargaManual (nodo, true);
			}				
		}
	}
}
