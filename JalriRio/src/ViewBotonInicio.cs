using System;
using Xamarin.Forms;

namespace JalriRio
{
    /// <summary>
    /// Start-menu button: an icon over its caption. A tap raises Clicked with the button as
    /// sender; the menu recolours it through BackgroundColor.
    /// </summary>
    public class ViewBotonInicio : StackLayout
    {
        Image icono;
        Label texto;

        public event EventHandler Clicked;

        public ViewBotonInicio()
        {
            Padding = new Thickness(0, 10);
            icono = new Image { HeightRequest = 40, WidthRequest = 40, Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center };
            texto = new Label { TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
            Children.Add(icono);
            Children.Add(texto);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        public string Icono
        {
            set { icono.Source = value; }
        }

        public string Texto
        {
            get { return texto.Text; }
            set { texto.Text = value; }
        }
    }
}
