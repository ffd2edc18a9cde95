/*
 * A WPF ListBox subclass that adds no members of its own.
 */
namespace Norremex.Controls
{
    public class ListBox : System.Windows.Controls.ListBox
    {
    }
}
