/*
 * Builds one download-list row for a NodoItem: a fixed manual icon on the left, and the bound
 * title stacked over the bound description on the right. A checkbox image driven by descargado
 * appears under the icon only in selection mode.
 */
using Xamarin.Forms;

namespace JalriRio
{
	public class ViewDescargaManual : ContainerMedioHorizontal
	{
		public ContainerPrincipio containerPpio;
		public ContainerMedio containerMedio;
		public Image imgManual;
		public Label titulo, desc;
		public Image imgCheckBox;

		public ViewDescargaManual (NodoItem nodo, bool modoSel = false)
		{
			this.Padding = new Thickness (0, 5);
			// Setting the node as the context makes the titulo, desc and descargado bindings below
			// read from it.
			this.BindingContext = nodo;

			containerPpio = new ContainerPrincipio ();
			containerMedio = new ContainerMedioVertical ();

			// Clearing first means the row holds exactly the left and middle containers, in that
			// order.
			this.Children.Clear ();
			this.Children.Add (containerPpio);
			this.Children.Add (containerMedio);

			imgManual = new Image { 
				Aspect = Aspect.AspectFit,
				HeightRequest = 30,
				WidthRequest = 30,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "imgManual.png"
			};

			imgCheckBox = new Image { 
				Aspect = Aspect.AspectFit,
				HeightRequest = 20,
				WidthRequest = 20,
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			// The checkbox is always created and bound, but its source comes from
			// SourceDescargaCheckBoxConverter applied to descargado, and it is added to the row
			// only when modoSel is true.
			imgCheckBox.SetBinding (
				Image.SourceProperty, new Binding ("descargado",
					converter: new SourceDescargaCheckBoxConverter ()));

			titulo = new Label {
				Style = (Style)Application.Current.Resources ["txtTitulo"],
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.EndAndExpand,
				Margin = new Thickness (0, 0, 10, 0)
			};

			titulo.SetBinding (Label.TextProperty, "titulo");

			desc = new Label {
				Style = (Style)Application.Current.Resources ["txtDescripcion"],
				VerticalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness (0, 0, 10, 0)
			};

			desc.SetBinding (Label.TextProperty, "desc");

			containerPpio.WidthRequest = 50;
			containerPpio.Children.Add (imgManual);

			if (modoSel) {
				containerPpio.Children.Add (imgCheckBox);
			}

			containerMedio.Children.Add (titulo);
			containerMedio.Children.Add (desc);
		}
	}
}
