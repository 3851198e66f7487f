using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Background of a side menu item: the secondary colour when selected, else black.
    /// </summary>
    public class BoolToMenuItemColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool selected && selected ? (Color)Application.Current.Resources["BackgroundSecondary"] : Color.Black;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
