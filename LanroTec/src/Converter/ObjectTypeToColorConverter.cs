using System;
using System.Globalization;
using LanroTec.Models;
using Xamarin.Forms;

namespace LanroTec.Converter
{
    /// <summary>
    /// The colour of an object type, from the application's resources of the same name.
    /// </summary>
    public class ObjectTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is ImpulsObjectType type ? (Color)Application.Current.Resources[type.ToString()] : Color.Default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
