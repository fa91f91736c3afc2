/*
 * Inverts a boolean for bindings in both directions. Any value that is not a bool true, including
 * null or a non-bool, gives true.
 */
using System.Globalization;

namespace GalmeVo.Helpers
{
    public class ReverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
