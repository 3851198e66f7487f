/*
 * Turns an object type into whether its map button is shown.
 */
using System;
using System.Globalization;
using LanroTec.Models;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// Only locations have a map button.
    /// </summary>
    public class ObjecttypeToMapButtonVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Person and Painting give false, and so does null or any value that is not an
        /// ImpulsObjectType.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is ImpulsObjectType type && type == ImpulsObjectType.Location;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
