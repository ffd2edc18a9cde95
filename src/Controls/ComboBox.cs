/*
 * A WPF ComboBox subclass that adds no members of its own.
 */
namespace Norremex.Controls
{
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }
}
