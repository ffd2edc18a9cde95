using System;
using System.Globalization;
using System.Windows.Data;

namespace Norremex.Converters
{
    /// <summary>
    /// values[0] is a page number n; the result is values[n + 1], the n-th of the pages after it.
    /// </summary>
    public class SwitchConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values[(int)System.Convert.ToSingle(values[0]) + 1];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
