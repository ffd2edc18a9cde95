/*
 * Formats a version byte array as dotted text with an optional prefix; the reverse binding does
 * nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Norremex.Converters
{
    /// <summary>
    /// Shows a version's bytes, {1, 0, 14} with prefix "V" as "V1.0.14"; no version shows nothing.
    /// </summary>
    public class ToVersionConverter : IValueConverter
    {
        private readonly string prefix;

        public ToVersionConverter(string prefix = "")
        {
            this.prefix = prefix;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var version = value as byte[];
            // Any value that is not a byte[], null included, shows as empty text; the bytes join
            // in order with no padding, e.g. {2, 5} gives 2.5.
            return version == null ? "" : prefix + string.Join(".", version);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
