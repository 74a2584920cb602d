/*
 * Supplies two StackLayout presets derived from ContainerMedio, a plain record for settings-menu
 * entries (Ajuste), and a list cell that turns each bound Ajuste into a ViewAjuste row. The cell
 * rebuilds its whole view whenever its binding context changes, so nothing from a previous item is
 * kept.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
    public class ContainerMedioVertical : ContainerMedio
    {
        public ContainerMedioVertical()
        {
            Orientation = StackOrientation.Vertical;
            // The fixed 50-unit height matches ContainerPrincipio and ContainerFin, which also
            // request 50, so the columns of a row line up.
            HeightRequest = 50;
        }
    }
    public class ContainerMedioHorizontal : ContainerMedio
    {
        public ContainerMedioHorizontal()
        {
            Orientation = StackOrientation.Horizontal;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }

    public class Ajuste
    {
        private string _imgSrc;
        private string _titulo;
        private string _desc;
        private string _page;

        public string page
        {
            get {
                return _page;
            }
            set
            {
                _page = value;
            }
        }
        public string titulo
        {
            get
            {
                return _titulo;
            }
            set
            {
                _titulo = value;
            }
        }
        public string imgSrc
        {
            get
            {
                return _imgSrc;
            }
            set
            {
                _imgSrc = value;
            }
        }

        public string desc
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
            }
        }
        /// <summary>
        /// The parameter _page shadows the field of the same name, so page receives the argument
        /// and not the old field value.
        /// </summary>
        public Ajuste(string src, string tit,string dsc, string _page)
        {
            page = _page;
            imgSrc = src;
            titulo = tit;
            desc = dsc;
        }
    }

    public class ViewAjustesCell : ViewCell
    {
        public ViewAjustesCell()
        {

        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var o = this.BindingContext;
            // A non-Ajuste context makes this cast throw InvalidCastException; a null context
            // passes through as null.
            var view = new ViewAjuste((Ajuste)o);
            View = view;
            // The resource key must exist in the Application resources and hold a Color, or the
            // lookup or the unboxing cast throws.
            View.BackgroundColor = (Color)Application.Current.Resources["GrisBaseCell"];


        }
    }
}
