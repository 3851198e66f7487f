/*
 * Turns an object type into its list icon, loaded at 40 by 40 from the file that GetListIconSource
 * names.
 */
using System;
using System.Globalization;
using FFImageLoading.Svg.Forms;
using LanroTec.Misc;
using LanroTec.Models;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// The list icon of an object type.
    /// </summary>
    public class ImpulsObjectTypeToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Location gives icon_location.svg, and any value that is not an ImpulsObjectType gives
        /// null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is ImpulsObjectType type ? SvgImageSource.FromFile(type.GetListIconSource(), 40, 40) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
