/*
 * Turns a reference's media type into its SVG icon, whose file name is the type's name in lower
 * case.
 */
using System;
using System.Globalization;
using FFImageLoading.Svg.Forms;
using LanroTec.Models;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// The icon of a reference's media type.
    /// </summary>
    public class ImpulsMediaTypeToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Audio gives icon_audio.svg at 30 by 30, and any value that is not an ImpulsMediaType
        /// gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is ImpulsMediaType type ? SvgImageSource.FromFile("icon_" + type.ToString().ToLowerInvariant() + ".svg", 30, 30) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
