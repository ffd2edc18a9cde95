using System.Windows;

namespace Norremex.Controls
{
    /// <summary>
    /// A button that can be marked in use: the page it opens is shown, or the channel it names is
    /// used by the current step. A button in use is drawn bold.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty IsInUseProperty = DependencyProperty.Register("IsInUse",
            typeof(bool), typeof(Button), new PropertyMetadata(false,
                (d, e) => ((Button)d).FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal));

        public bool IsInUse
        {
            get { return (bool)GetValue(IsInUseProperty); }
            set { SetValue(IsInUseProperty, value); }
        }
    }
}
