/*
 * Carries a firmware update's progress, as a text and a percentage, for the updating panel. Each
 * setter stores the value and raises PropertyChanged with the property's name, even when nothing
 * changed, and no range is checked.
 */
using System.ComponentModel;

namespace Norremex.Utility
{
    /// <summary>
    /// The progress of a firmware update, shown by the updating panel.
    /// </summary>
    public class UpdateInfo : INotifyPropertyChanged
    {
        private string stateText;
        private int statePercent;

        public event PropertyChangedEventHandler PropertyChanged;

        public string StateText
        {
            get { return stateText; }
            set { stateText = value; notify("StateText"); }
        }

        public int StatePercent
        {
            get { return statePercent; }
            set { statePercent = value; notify("StatePercent"); }
        }

        private void notify(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
