/*
 * A Label colored by its OnSetted flag: lime green when true, gray when false.
 */
using System.Windows;
using System.Windows.Media;

namespace Norremex.Controls
{
    /// <summary>
    /// A label that lights green while its flag is set.
    /// </summary>
    public class FlagLabel : System.Windows.Controls.Label
    {
        /// <summary>
        /// The callback runs only on a change, so until OnSetted first becomes true the background
        /// is whatever styling gave, not gray.
        /// </summary>
        public static readonly DependencyProperty OnSettedProperty = DependencyProperty.Register("OnSetted",
            typeof(bool), typeof(FlagLabel), new PropertyMetadata(false,
                (d, e) => ((FlagLabel)d).Background = (bool)e.NewValue ? Brushes.LimeGreen : Brushes.Gray));

        public bool OnSetted
        {
            get { return (bool)GetValue(OnSettedProperty); }
            set { SetValue(OnSettedProperty, value); }
        }
    }
}
