/*
 * Builds one download-list row for a NovedadHistorial: a fixed novedad icon on the left, and on
 * the right the bound title above a nested row holding the bound description and the iconEmpresa
 * image. In selection mode a checkbox image, whose source depends on descargado, appears under the
 * left icon.
 */
using Xamarin.Forms;

namespace JalriRio
{
	public class ViewDescargaNovedad : ContainerMedioHorizontal
	{
		public ContainerPrincipio containerPpio;
		public ContainerMedio containerMedio;
		public Image imgNovedad;
		public Label titulo, desc;
		public Image iconEmpresa;
		public Image imgCheckBox;

		public ViewDescargaNovedad (NovedadHistorial nov, bool modoSel = false)
		{
			this.Padding = new Thickness (0, 5);
			// All bindings below (titulo, desc, iconEmp, descargado) resolve against nov because
			// it is set as the context here.
			this.BindingContext = nov;

			containerPpio = new ContainerPrincipio ();
			// Declared as ContainerMedio but built as ContainerMedioVertical, so the title and the
			// nested row stack top to bottom.
			containerMedio = new ContainerMedioVertical ();

			this.Children.Clear ();
			this.Children.Add (containerPpio);
			this.Children.Add (containerMedio);

			imgNovedad = new Image { 
				Aspect = Aspect.AspectFit,
				HeightRequest = 30,
				WidthRequest = 30,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = "imgNovedad.png"
			};

			imgCheckBox = new Image { 
				Aspect = Aspect.AspectFit,
				HeightRequest = 20,
				WidthRequest = 20,
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			// The checkbox is always created and bound, but it joins the row only when modoSel is
			// true.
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
				VerticalOptions = LayoutOptions.StartAndExpand
			};

			desc.SetBinding (Label.TextProperty, "desc");

			iconEmpresa = new Image { 
				Aspect = Aspect.AspectFit,
				HeightRequest = 25,
				WidthRequest = 40,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand,
			};

			iconEmpresa.SetBinding (Image.SourceProperty, "iconEmp");

			containerPpio.WidthRequest = 50;
			containerPpio.Children.Add (imgNovedad);

			if (modoSel) {
				containerPpio.Children.Add (imgCheckBox);
			}

			containerMedio.Children.Add (titulo);
			// The description has no right margin of its own; the nested row's right padding of 10
			// keeps both it and the icon off the edge.
			ContainerMedioHorizontal contMedio = new ContainerMedioHorizontal ();
			contMedio.Padding = new Thickness (0, 0, 10, 0);
			contMedio.Children.Add (desc);
			contMedio.Children.Add (iconEmpresa);
			containerMedio.Children.Add (contMedio);
		}
	}
}
