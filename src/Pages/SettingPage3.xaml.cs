/*
 * A setup page that on load logs the event, marks itself current in the shared Informations and
 * sets all five in-use flags to false, each setter raising PropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;
using Norremex.Gpro.Struct;

namespace Norremex.Gpro.Pages
{
    public partial class SettingPage3 : Page
    {
        public SettingPage3()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "SettingPage3 Loaded");
            // Setting3 is 6, the page number AskRadios sends to the device.
            Global.Informations.Page = (int)GproPage.Setting3;
            Global.Informations.ALE_isInUsed = false;
            Global.Informations.ELE_isInUsed = false;
            Global.Informations.PIT_isInUsed = false;
            Global.Informations.RUD_isInUsed = false;
            Global.Informations.THR_isInUsed = false;
        }
    }
}
