/*
 * Builds one row for a favourite manual: a 50-wide left column with a manual icon, and a vertical
 * column with the title over the description. The row's BindingContext is the given NodoItem, so
 * the labels and the checkbox image follow its titulo, desc and fav properties through bindings
 * rather than holding copied values. The checkbox image is created and bound in every case, but it
 * joins the layout only when modoSel is true.
 */
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewFavoritoManual : ContainerMedioHorizontal
    {
        public ContainerPrincipio containerPpio;
        public ContainerMedio containerMedio;

        public Image imgManual;
        public Label titulo;
        public Label desc;
        public Image imgCheckBox;

        public ViewFavoritoManual(NodoItem nodo, bool modoSel = false)
        {
            // Thickness(0, 5) gives no horizontal padding and 5 units above and below, which
            // spaces stacked rows apart.
            Padding = new Thickness(0, 5);
            // Set before the bindings below; each child inherits this context, so paths such as
            // "titulo" resolve against the node.
            BindingContext = nodo;

            containerPpio = new ContainerPrincipio();
            containerMedio = new ContainerMedioVertical();

            // Clearing first leaves the row with exactly two columns, left then middle.
            Children.Clear();
            Children.Add(containerPpio);
            Children.Add(containerMedio);

            
            imgManual = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                WidthRequest = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source="imgManual.png"
            };
            imgCheckBox = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            imgCheckBox.SetBinding(Image.SourceProperty, new Binding("fav", BindingMode.Default, new SourceFavoritoCheckBoxConverter()));

            titulo = new Label
            {
                Style = (Style)Application.Current.Resources["txtTitulo"],
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin=new Thickness(0,0,10,0),
            };
            titulo.SetBinding(Label.TextProperty, "titulo");

            desc = new Label
            {
                Style = (Style)Application.Current.Resources["txtDescripcion"],
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 10, 0),
            };
            desc.SetBinding(Label.TextProperty, "desc");

            
            containerPpio.WidthRequest = 50;
            containerPpio.Children.Add(imgManual);
            // In selection mode the checkbox stacks under the manual icon in the same left column.
            if (modoSel)
            {
                containerPpio.Children.Add(imgCheckBox);
            }

            containerMedio.Children.Add(titulo);
            containerMedio.Children.Add(desc);
            


        }
    }
}
