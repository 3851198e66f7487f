using System;
using LanroTec.Models;

namespace LanroTec.Misc
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Case-insensitive search; a null string matches nothing.
        /// </summary>
        public static bool ContainsIgnoreCase(this string source, string value)
        {
            return source != null && value != null && source.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The list icon of an object type, an SVG file of the app.
        /// </summary>
        public static string GetListIconSource(this ImpulsObjectType type)
        {
            return "icon_" + type.ToString().ToLowerInvariant() + ".svg";
        }
    }
}
