using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Font size of a navigation bar title: smaller for longer titles.
    /// </summary>
    public class NavBarTitleLengthToTextSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int length = (value as string)?.Length ?? 0;
            return length > 30 ? 12d : length > 20 ? 14d : 18d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
