using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Picks one of two colours from the parameter 'a|b': true picks a.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = BoolParameter.Pick(value, parameter);
            return color == null ? Color.Default : (Color)new ColorTypeConverter().ConvertFromInvariantString(color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
