using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Picture of a filter button from the parameter 'a|b': true (filter active) picks a.
    /// </summary>
    public class FilterButtonPictureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var file = BoolParameter.Pick(value, parameter);
            return file == null ? null : ImageSource.FromFile(file);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
