using System;
using System.Globalization;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// An SVG image source. The parameter is 'file,w,h', or 'w,h' with the file as the value, or
    /// just the file; without a parameter the value is the file.
    /// </summary>
    public class SVGImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            FromParameter(value as string, parameter as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        internal static SvgImageSource FromParameter(string file, string parameter)
        {
            var parts = string.IsNullOrEmpty(parameter) ? new string[0] : parameter.Split(',');
            int width = 0, height = 0;
            if (parts.Length == 3 || parts.Length == 1)
                file = parts[0].Trim();
            if (parts.Length >= 2)
            {
                width = int.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture);
                height = int.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
            }
            return string.IsNullOrEmpty(file) ? null : SvgImageSource.FromFile(file, width, height);
        }
    }
}
