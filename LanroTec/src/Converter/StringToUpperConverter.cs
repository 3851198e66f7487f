/*
 * Shows a bound text in upper case, using the binding's culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Shows a text in capitals.
    /// </summary>
    public class StringToUpperConverter : IValueConverter
    {
        /// <summary>
        /// Null or any value that is not a string gives null, not its text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string)?.ToUpper(culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
