
namespace LanroTec.Converter
{
    /// <summary>
    /// Reads the converter parameter form 'a|b', where true picks a.
    /// </summary>
    static class BoolParameter
    {
        public static string Pick(object value, object parameter)
        {
            var parts = (parameter as string)?.Split('|');
            if (parts == null || parts.Length != 2)
                return null;
            return value is bool b && b ? parts[0] : parts[1];
        }
    }
}
