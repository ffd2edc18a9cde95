/*
 * Device-mounting settings page that registers the Mount_Type and Blade_Dir list boxes and sends a
 * changed setting to the device when connected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Norremex.Gpro.Struct;

namespace Norremex.Gpro.Pages
{
    //设备设定--设备安装
    public partial class SettingPage2 : Page
    {
        public SettingPage2()
        {
            InitializeComponent();

            Global.setSettingListBox(Mount_Type);
            Global.setSettingListBox(Blade_Dir);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "SettingPage2 Loaded");
            Global.Informations.Page = (int)GproPage.Setting2;

            // Entering this page clears all five isInUsed flags: ALE, ELE, PIT, RUD and THR.
            Global.Informations.ALE_isInUsed = false;
            Global.Informations.ELE_isInUsed = false;
            Global.Informations.PIT_isInUsed = false;
            Global.Informations.RUD_isInUsed = false;
            Global.Informations.THR_isInUsed = false;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            SettingName name = (SettingName)Enum.Parse(typeof(SettingName), lb.Name);

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Sends only when the list box Name parses as a SettingName and the selection equals
            // that setting's stored UIValue.
            if (((float)lb.SelectedValue) != Global.Informations.GetSettingProperty(name).UIValue)
                return;

            Log.ToConsole(LogMsgType.Outgoing, "ListBox_SelectionChanged " + lb.Name + " : " + lb.SelectedValue);
            Global.commProcess.UpdateSetting(name);
        }
    }
}
