/*
 * Builds one search result row: a 50-unit column with a 40×40 image on the left, and a vertical
 * column with title and description labels beside it. All three controls are bound rather than
 * filled in, so the row shows the ResBusqueda's titulo, desc and imgSrc.
 */
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewBuscador : ContainerMedioHorizontal
    {
        #region attributes

        public ContainerPrincipio containerPpio;
        public ContainerMedio containerMedio;

        public Image img;
        public Label titulo;
        public Label desc;

        #endregion

        #region builders

        public ViewBuscador(ResBusqueda resBusqueda)
        {
            Padding = new Thickness(0, 5);
            // Child controls inherit this context, so each Binding path below resolves against
            // resBusqueda.
            BindingContext = resBusqueda;
            
            containerPpio = new ContainerPrincipio();
            containerMedio = new ContainerMedioVertical();
            Children.Clear();
            Children.Add(containerPpio);
            Children.Add(containerMedio);

            // These style keys must exist in the application resources when the row is built.
            titulo = new Label { Style = (Style)Application.Current.Resources["txtTitulo"], TextColor = Color.Black};
            titulo.SetBinding(Label.TextProperty, new Binding("titulo"));

            desc = new Label { Style = (Style)Application.Current.Resources["txtDescripcion"] };
            desc.SetBinding(Label.TextProperty, new Binding("desc"));

            img = new Image { Aspect = Aspect.AspectFit, HeightRequest = 40, WidthRequest = 40, 
                VerticalOptions = LayoutOptions.CenterAndExpand };
            img.SetBinding(Image.SourceProperty, new Binding("imgSrc"));

            containerPpio.WidthRequest = 50;
            containerPpio.Children.Add(img);
            containerMedio.Children.Add(titulo);
            containerMedio.Children.Add(desc);
        }

        #endregion
    }
}
