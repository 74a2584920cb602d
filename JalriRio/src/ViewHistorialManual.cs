/*
 * Builds a history row for a NodoItem. On the left is a 50-wide column holding a fixed manual
 * icon. The middle column holds the title line, with the converted seen date at its right, and the
 * description line below it. The node is set as the row's binding context before the labels bind,
 * so titulo, desc and fechaVisto are looked up by name on the node.
 */
using Xamarin.Forms;

namespace JalriRio
{
    public class ViewHistorialManual : ContainerMedioHorizontal
    {
        public ContainerPrincipio containerPpio;
        public ContainerMedio containerMedio;
        public Image imgManual;
        public Label titulo;
        public Label desc;
        public Label fechaVisto;

        public ViewHistorialManual(NodoItem nodo)
        {
            Padding = new Thickness(0, 5);
            this.BindingContext = nodo;
            containerPpio = new ContainerPrincipio();
            // The field is declared as ContainerMedio, but the instance is a
            // ContainerMedioVertical; the title line and then the description line are added to it
            // at the end of the constructor.
            containerMedio = new ContainerMedioVertical();
            // Clearing first leaves the left column and the middle column as the row's only
            // children, in that order.
            this.Children.Clear();
            this.Children.Add(containerPpio);
            this.Children.Add(containerMedio);
            imgManual = new Image { Aspect = Aspect.AspectFit, HeightRequest = 40, WidthRequest = 40, VerticalOptions = LayoutOptions.CenterAndExpand };
            imgManual.Source = "imgManual.png";

            titulo = new Label { Style = (Style)Application.Current.Resources["txtTitulo"], TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand };
            titulo.SetBinding(Label.TextProperty, "titulo");

            desc = new Label { Style = (Style)Application.Current.Resources["txtDescripcion"], HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, Margin=new Thickness(0,0,10,0) };
            desc.SetBinding(Label.TextProperty, "desc");

            // NoWrap keeps the date on one line, and EndAndExpand pushes it to the right end of
            // the title line. MinimumWidthRequest of 50 sets how far it may shrink when the title
            // is long.
            fechaVisto = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, MinimumWidthRequest = 50, TextColor = Color.Gray, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),Margin=new Thickness(0,0,10,0),LineBreakMode=LineBreakMode.NoWrap };
            // The raw fechaVisto value passes through fechaVistoConverter before it is shown as
            // text.
            fechaVisto.SetBinding(Label.TextProperty, new Binding("fechaVisto", converter: new fechaVistoConverter()));

            ContainerMedioHorizontal containerTitulo = new ContainerMedioHorizontal();
            ContainerMedioHorizontal containerDesc = new ContainerMedioHorizontal();
            containerDesc.Children.Add(desc);           
            containerTitulo.Children.Add(titulo);
            containerTitulo.Children.Add(fechaVisto);


            // The fixed 50 width keeps the 40-wide icon column the same in every row, so titles
            // line up down the list.
            containerPpio.WidthRequest = 50;
            containerPpio.Children.Add(imgManual);

            containerMedio.Children.Add(containerTitulo);
            containerMedio.Children.Add(containerDesc);
        }
    }
}
