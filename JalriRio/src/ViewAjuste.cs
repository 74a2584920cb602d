/*
 * Builds one settings row from an Ajuste: a fixed-width left column with its icon, a middle column
 * with title and description, and a fixed-width right column with an entry arrow. The Ajuste is
 * set as the row's BindingContext, which the child labels inherit, so their text follows the
 * item's titulo and desc properties.
 */
using Xamarin.Forms;

namespace JalriRio
{
	public class ViewAjuste : ContainerMedioHorizontal
	{

		public ContainerPrincipio containerPpio;
		public ContainerMedio containerMedio;
		public ContainerFin containerFin;

		public Label titulo;
		public Label desc;
		public Image img;
		public Image flechaEntrar;

		public ViewAjuste(Ajuste ajuste)
		{
			this.Padding = new Thickness(0, 10);
			this.BindingContext = ajuste;
			containerPpio = new ContainerPrincipio();
			containerMedio = new ContainerMedioVertical();
			containerFin = new ContainerFin();
			// Clears the children first so the row holds just these three containers, in this
			// order.
			this.Children.Clear();
			this.Children.Add(containerPpio);
			this.Children.Add(containerMedio);
			this.Children.Add(containerFin);

			titulo = new Label
			{
				Style = (Style)Application.Current.Resources["txtTitulo"],
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			titulo.SetBinding(Label.TextProperty, new Binding("titulo"));

			desc = new Label
			{
				Style = (Style)Application.Current.Resources["txtDescripcion"],
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			desc.SetBinding(Label.TextProperty, new Binding("desc"));

			// The icon path is read once from ajuste.imgSrc rather than bound, so a later change
			// to that property does not reach the image.
			img = new Image {
				HeightRequest = 30,
				WidthRequest = 30,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile(ajuste.imgSrc)
			};
			flechaEntrar = new Image {
				HeightRequest = 20,
				WidthRequest = 20,
				VerticalOptions=LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Source = ImageSource.FromFile("flechaIngresar.png"),
				Aspect=Aspect.AspectFit
			};

			this.containerPpio.WidthRequest = 50;
			this.containerFin.WidthRequest = 50;
			this.containerPpio.Children.Add(img);
			this.containerMedio.Children.Add(titulo);
			this.containerMedio.Children.Add(desc);
			this.containerFin.Children.Add(flechaEntrar);
		}


	}
}
