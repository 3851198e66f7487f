using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// One of two SVG image sources from the parameter 'file,w,h|file,w,h': true picks the first.
    /// </summary>
    public class BoolToSVGImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            SVGImageSourceConverter.FromParameter(null, BoolParameter.Pick(value, parameter));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
