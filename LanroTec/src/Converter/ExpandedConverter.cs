using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Rotation of an info box arrow: turned down while expanded.
    /// </summary>
    public class ExpandedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool expanded && expanded ? 90d : 0d;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
