using System.Windows;
using System.Windows.Controls;

namespace Norremex.Controls
{
    /// <summary>
    /// A text box whose decimal Value follows its Text, and whose Text follows Value.
    /// </summary>
    public class NumericBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(decimal), typeof(NumericBox), new PropertyMetadata(0m, (d, e) =>
            {
                var box = (NumericBox)d;
                decimal shown;
                if (!decimal.TryParse(box.Text, out shown) || shown != (decimal)e.NewValue)
                {
                    box.SetCurrentValue(TextProperty, e.NewValue.ToString());
                }
            }));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// SetCurrentValue keeps a binding on Value or Text in place.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            decimal typed;
            if (decimal.TryParse(Text, out typed) && typed != Value)
            {
                SetCurrentValue(ValueProperty, typed);
            }
        }
    }
}
