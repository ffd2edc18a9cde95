/*
 * Tests a number against a range. A missing bound defaults to an infinity, so the two-argument
 * constructors give one-sided tests. ConvertBack leaves the source untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Norremex.Converters
{
    /// <summary>
    /// True when the value lies between the bounds given; inclusive false makes them strict.
    /// </summary>
    public class ComparedConverter : IValueConverter
    {
        private readonly float min;
        private readonly bool inclusive;
        private readonly float max;

        public ComparedConverter(float min, bool inclusive) : this(min, inclusive, float.PositiveInfinity)
        {
        }

        public ComparedConverter(bool inclusive, float max) : this(float.NegativeInfinity, inclusive, max)
        {
        }

        public ComparedConverter(float min, bool inclusive, float max)
        {
            this.min = min;
            this.inclusive = inclusive;
            this.max = max;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any convertible value is turned into a float; e.g. with min 0, max 10 and inclusive
            // false, 10 gives false and 9.5 gives true.
            var v = System.Convert.ToSingle(value);
            return inclusive ? (min <= v && v <= max) : (min < v && v < max);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
