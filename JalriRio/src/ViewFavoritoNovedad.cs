/*
 * Builds one row for a favourite NovedadHistorial: a news icon on the left, and a middle column
 * with the title over a horizontal strip that pairs the description with a company logo. The row's
 * BindingContext is the given item, so the title, description, logo and checkbox follow its
 * titulo, desc, iconEmp and fav properties through bindings. The checkbox is created in every case
 * but joins the left column only when modoSel is true.
 */
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewFavoritoNovedad : ContainerMedioHorizontal
    {
        public ContainerPrincipio containerPpio;
        public ContainerMedio containerMedio;

        public Image imgNovedad;
        public Label titulo;
        public Label desc;
        public Image iconEmpresa;
        public Image imgCheckBox;

        public ViewFavoritoNovedad(NovedadHistorial nov, bool modoSel = false)
        {
            Padding = new Thickness(0, 5);
            BindingContext = nov;

            containerPpio = new ContainerPrincipio();
            containerMedio = new ContainerMedioVertical();


            Children.Clear();
            Children.Add(containerPpio);
            Children.Add(containerMedio);
            

            imgNovedad = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "imgNovedad.png"
            };
            imgCheckBox = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // The fav value passes through the converter, and the converter's result decides which
            // image the checkbox shows.
            imgCheckBox.SetBinding(Image.SourceProperty, new Binding("fav", BindingMode.Default, new SourceFavoritoCheckBoxConverter()));

            titulo = new Label
            {
                Style = (Style)Application.Current.Resources["txtTitulo"],
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 10, 0),
            };
            titulo.SetBinding(Label.TextProperty, "titulo");

            // Unlike titulo, this label has no right margin; the strip below carries a 10-unit
            // right padding for both the description and the logo.
            desc = new Label
            {
                Style = (Style)Application.Current.Resources["txtDescripcion"],
                VerticalOptions = LayoutOptions.StartAndExpand,
            };
            desc.SetBinding(Label.TextProperty, "desc");

            // With AspectFit the logo scales to fit inside a 40 by 25 box without distortion, and
            // EndAndExpand pushes it to the right end of the strip.
            iconEmpresa= new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 25,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            // There is no converter here, so the iconEmp value goes to Source unchanged.
            iconEmpresa.SetBinding(Image.SourceProperty, "iconEmp");

            containerPpio.WidthRequest = 50;
            containerPpio.Children.Add(imgNovedad);
            if (modoSel)
            {
                containerPpio.Children.Add(imgCheckBox);
            }

            containerMedio.Children.Add(titulo);


            // This horizontal strip sits inside the vertical column so the description and the
            // logo share one line under the title; desc is added first, so it sits to the left of
            // the logo.
            ContainerMedioHorizontal contenedorDescEmp = new ContainerMedioHorizontal();
            contenedorDescEmp.Padding = new Thickness(0,0, 10, 0);
            contenedorDescEmp.Children.Add(desc);
            contenedorDescEmp.Children.Add(iconEmpresa);

            containerMedio.Children.Add(contenedorDescEmp);
            
        }
    }
}
