using System;
using System.Globalization;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Player button image from the parameter 'a|b', e.g. 'pause|play': true picks a.
    /// </summary>
    public class MediaplayerBoolToPlayPauseImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = BoolParameter.Pick(value, parameter);
            return name == null ? null : SvgImageSource.FromFile(name + ".svg", 36, 36);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
