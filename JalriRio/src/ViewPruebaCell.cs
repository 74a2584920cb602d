/*
 * Cell whose content is rebuilt each time its BindingContext changes: a NodoDesplegable shows its
 * titulo with a background colour converted from expandido, and any other non-null item is cast to
 * NodoItem and shows its desc.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
	public class ViewPruebaCell : ViewCell
	{
		public ViewPruebaCell()
		{

		}
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var item = BindingContext;

			if (item == null)
				return;

			if (item is NodoDesplegable)
			{
				var nodo = (NodoDesplegable)item;

				var label = new Label();

				label.SetBinding(Label.TextProperty, new Binding("titulo"));
				label.SetBinding (VisualElement.BackgroundColorProperty, new Binding ("expandido", converter: new TxtColorConverter (), converterParameter:null));

				this.View = label;
			}
			else
			{
				var nodo = (NodoItem)item;

				var label = new Label();

				label.SetBinding(Label.TextProperty, new Binding("desc"));
				this.View = label;

			}
		}
	}
}
