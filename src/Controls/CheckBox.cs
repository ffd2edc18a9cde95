/*
 * A WPF CheckBox subclass that adds no members of its own.
 */
namespace Norremex.Controls
{
    public class CheckBox : System.Windows.Controls.CheckBox
    {
    }
}
