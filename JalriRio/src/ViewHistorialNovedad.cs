/*
 * Builds a history row for a NovedadHistorial, laid out in the same two columns as the manual row
 * but with a fixed news icon on the left. The second line differs: the description shares it with
 * a company image bound to iconEmp, and EndAndExpand pushes that image to the right. The item is
 * set as binding context before anything binds, so titulo, desc, iconEmp and fechaVisto are looked
 * up on it.
 */
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewHistorialNovedad : ContainerMedioHorizontal
    {
        public ContainerPrincipio containerPpio;
        public ContainerMedio containerMedio;
        public Image imgNovedad;
        public Label titulo;
        public Label desc;
        public Image iconEmpresa;
        public Label fechaVisto;

        public ViewHistorialNovedad(NovedadHistorial nov)
        {
            Padding = new Thickness(0, 5);
            this.BindingContext = nov;
            containerPpio = new ContainerPrincipio();
            containerMedio = new ContainerMedioVertical();
            // Clearing first leaves the left column and the middle column as the row's only
            // children, in that order.
            this.Children.Clear();
            this.Children.Add(containerPpio);
            this.Children.Add(containerMedio);
            imgNovedad = new Image { Aspect = Aspect.AspectFit, HeightRequest = 40, WidthRequest = 40, VerticalOptions = LayoutOptions.CenterAndExpand };
            imgNovedad.Source = "imgNovedad.png";

            titulo = new Label { Style = (Style)Application.Current.Resources["txtTitulo"], TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand };
            titulo.SetBinding(Label.TextProperty, "titulo");

            // Unlike the manual row this label has no right margin; containerDesc's padding gives
            // that space instead.
            desc = new Label { Style = (Style)Application.Current.Resources["txtDescripcion"], HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand};
            desc.SetBinding(Label.TextProperty, "desc");

            // The box is 25 high by 40 wide with AspectFit, so a wide logo is scaled to fit inside
            // it without cropping. StartAndExpand aligns the image with the top of the
            // description.
            iconEmpresa = new Image { Aspect = Aspect.AspectFit, HeightRequest = 25, WidthRequest = 40, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand };
            // The image source comes straight from the iconEmp string, which the NovedadHistorial
            // constructor fills.
            iconEmpresa.SetBinding(Image.SourceProperty, "iconEmp");

            fechaVisto = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, MinimumWidthRequest = 50,TextColor=Color.Gray,FontSize=Device.GetNamedSize(NamedSize.Small,typeof(Label)),Margin=new Thickness(0,0,10,0),LineBreakMode=LineBreakMode.NoWrap };
            // Uses the same converter and single-line settings as the manual row, so both kinds of
            // history row show the seen date the same way.
            fechaVisto.SetBinding(Label.TextProperty, new Binding("fechaVisto", converter: new fechaVistoConverter()));
           
            containerPpio.WidthRequest = 50;
            containerPpio.Children.Add(imgNovedad);
            ContainerMedioHorizontal containerDesc = new ContainerMedioHorizontal();
            ContainerMedioHorizontal containerTitulo = new ContainerMedioHorizontal();
            containerTitulo.Children.Add(titulo);
            containerTitulo.Children.Add(fechaVisto);
            // This right padding of 10 keeps both the description and the company icon away from
            // the row's edge.
            containerDesc.Padding = new Thickness(0,0,10,0);
            containerDesc.Children.Add(desc);            
            containerDesc.Children.Add(iconEmpresa);
            containerMedio.Children.Add(containerTitulo);
            containerMedio.Children.Add(containerDesc);

        }
    }
}
