using System;
using System.Globalization;
using Xamarin.Forms;

namespace JalriRio
{
    /// <summary>
    /// Converters the list rows bind through; each turns one bound flag or date into what the row
    /// shows.
    /// </summary>
    public abstract class ConvertidorBool : IValueConverter
    {
        protected abstract object convertir(bool valor);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return convertir(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class SourceVistoConverter : ConvertidorBool
    {
        protected override object convertir(bool visto) { return visto ? ImageSource.FromFile("iconVisto.png") : null; }
    }

    public class SourceFavoritoConverter : ConvertidorBool
    {
        protected override object convertir(bool fav) { return fav ? ImageSource.FromFile("iconFavorito.png") : null; }
    }

    public class SourceDescargadoConverter : ConvertidorBool
    {
        protected override object convertir(bool descargado) { return descargado ? ImageSource.FromFile("iconDescargado.png") : null; }
    }

    /// <summary>
    /// In selection mode a row is selected while its fav is false.
    /// </summary>
    public class SourceFavoritoCheckBoxConverter : ConvertidorBool
    {
        protected override object convertir(bool fav) { return ImageSource.FromFile(fav ? "checkBoxOff.png" : "checkBoxOn.png"); }
    }

    /// <summary>
    /// In selection mode a row is selected while its descargado is false.
    /// </summary>
    public class SourceDescargaCheckBoxConverter : ConvertidorBool
    {
        protected override object convertir(bool descargado) { return ImageSource.FromFile(descargado ? "checkBoxOff.png" : "checkBoxOn.png"); }
    }

    public class SourceExpandConverter : ConvertidorBool
    {
        protected override object convertir(bool expandido) { return ImageSource.FromFile(expandido ? "flechaArriba.png" : "flechaAbajo.png"); }
    }

    public class SourceExpandConverterSubNivel : ConvertidorBool
    {
        protected override object convertir(bool expandido) { return ImageSource.FromFile(expandido ? "flechaArribaGris.png" : "flechaAbajoGris.png"); }
    }

    /// <summary>
    /// Title colour of a level-1 section: orange while expanded, white while collapsed.
    /// </summary>
    public class TxtColorConverter : ConvertidorBool
    {
        protected override object convertir(bool expandido) { return expandido ? Color.FromHex("#F7941D") : Color.White; }
    }

    public class BackgroundColorNodoDespNivel1Converter : ConvertidorBool
    {
        protected override object convertir(bool expandido) { return expandido ? Color.FromHex("#1A1A1A") : Color.FromHex("#333333"); }
    }

    public class BackgroundColorNodoDespNivelMayorConverter : ConvertidorBool
    {
        protected override object convertir(bool expandido) { return expandido ? Color.FromHex("#4D4D4D") : Color.FromHex("#666666"); }
    }

    /// <summary>
    /// Background of a manual item row: grey once seen, white before.
    /// </summary>
    public class BackgroundColorNodoItemConverter : ConvertidorBool
    {
        protected override object convertir(bool visto) { return visto ? Color.FromHex("#EEEEEE") : Color.White; }
    }

    public class fechaVistoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime ? ((DateTime)value).ToString("dd/MM/yyyy") : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
