/*
 * Settings page that, on load, marks itself as the current page and every control channel as
 * unused, and whose button clears the stored settings and, when connected, sends them and asks the
 * device for its own.
 */
using System.Windows;
using System.Windows.Controls;
using Norremex.Handler;
using Norremex.Gpro.Struct;
using Norremex.Communication;
using System.Windows.Threading;

namespace Norremex.Gpro.Pages
{
    /// <summary>
    /// SettingPage0.xaml 的互動邏輯
    /// </summary>
    public partial class SettingPage0 : System.Windows.Controls.Page
    {
        public SettingPage0()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each load, so all five in-use flags are reset even when arriving from a page
        /// that set one.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "SettingPage0 Loaded");
            Norremex.Global.Informations.Page = (int)GproPage.Setting0;
            Norremex.Global.Informations.ALE_isInUsed = false;
            Norremex.Global.Informations.ELE_isInUsed = false;
            Norremex.Global.Informations.PIT_isInUsed = false;
            Norremex.Global.Informations.RUD_isInUsed = false;
            Norremex.Global.Informations.THR_isInUsed = false;
        }

        /// <summary>
        /// The local clear always happens; the send and the follow-up request are skipped when no
        /// comm process exists or it is offline.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Norremex.Global.Informations.ClearSettings();

            if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
            {
                Norremex.Global.commProcess.UpdateSettings();
                Norremex.Global.commProcess.AskSettings();
            }
        }
    }
}
