/*
 * Maps a bound value to one of two Visibility values by comparing it with a stored match value.
 * The default constructor matches true, showing the control for true and collapsing it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Norremex.Converters
{
    /// <summary>
    /// A value equal to the one given (true unless said) shows as equal, anything else as other.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        private readonly object match;
        private readonly Visibility equal;
        private readonly Visibility other;

        public VisibilityConverter() : this(true)
        {
        }

        public VisibilityConverter(object match, Visibility equal = Visibility.Visible, Visibility other = Visibility.Collapsed)
        {
            this.match = match;
            this.equal = equal;
            this.other = other;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals needs the types to match too: a boxed int 1 does not equal a stored 1L
            // or "1", while a null match equals a null value.
            return Equals(match, value) ? equal : other;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
