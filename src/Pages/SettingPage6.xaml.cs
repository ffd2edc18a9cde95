/*
 * Edits rudder output settings: half-PWM mode, servo reversal, zero position and left and right
 * limits. Edits are sent to the device only while connected. Each limit panel is enabled or
 * disabled by the rudder's radio UIValue, and opening the page marks only the rudder as in use. A
 * reset button clears the three rudder position settings after the user confirms.
 */
namespace Norremex.Gpro.Pages
{
    using Norremex.Gpro.Struct;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public partial class SettingPage6 : Page
    {
        public SettingPage6()
        {
            InitializeComponent();
            Global.setSettingListBox(Half_Pwm_Serov);
            Global.setSettingListBox(Servo_Rev_Rud);
            Global.setSettingSlider(Rud_Zero_Col);
            Global.setSettingSlider(Rud_Llimit);
            Global.setSettingSlider(Rud_Rlimit);

            Binding binding = new Binding("UIValue")
            {
                Source = Global.Informations.GetRadioProperty(Radio.Rud),
                Mode = BindingMode.OneWay,
                Converter = new Converters.ComparedConverter(true, -10),
            };
            // Left limit panel enabling depends on the rudder radio UIValue through
            // ComparedConverter built with -10.
            this.Rud_Llimit_Panel.SetBinding(IsEnabledProperty, binding);

            binding = new Binding("UIValue")
            {
                Source = Global.Informations.GetRadioProperty(Radio.Rud),
                Mode = BindingMode.OneWay,
                Converter = new Converters.ComparedConverter(10, true),
            };
            // Right limit panel uses the same source with a converter built with 10.
            this.Rud_Rlimit_Panel.SetBinding(IsEnabledProperty, binding);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "SettingPage6 Loaded");
            Global.Informations.Page = (int)GproPage.Setting6;

            Global.Informations.ALE_isInUsed = false;
            Global.Informations.ELE_isInUsed = false;
            Global.Informations.PIT_isInUsed = false;
            // Only the rudder is flagged in use while this page is shown.
            Global.Informations.RUD_isInUsed = true;
            Global.Informations.THR_isInUsed = false;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            SettingName sName = (SettingName)Enum.Parse(typeof(SettingName), lb.Name);
            if (Global.commProcess == null || !Global.Config.OnConnected)
            {
                return;
            }
            // Same rule as the list box handler elsewhere: the name must parse to SettingName, and
            // a selection that differs from the stored value is not sent.
            if ((float)lb.SelectedValue != Global.Informations.GetSettingProperty(sName).UIValue)
            {
                return;
            }

            Log.ToConsole(LogMsgType.Outgoing, "ListBox_SelectionChanged " + lb.Name + " : " + lb.SelectedValue);
            Global.commProcess.UpdateSetting(sName);
        }

        private void Slider_UserValueChanged(object sender, RoutedEventArgs e)
        {
            Slider sld = (Slider)sender;
            // Unlike list boxes, a slider edit is sent without comparing it to the stored value.
            // The slider name must match a SettingName member.
            SettingName sName = (SettingName)Enum.Parse(typeof(SettingName), sld.Name);
            if (Global.commProcess == null || !Global.Config.OnConnected)
            {
                return;
            }

            Log.ToConsole(LogMsgType.Outgoing, "Slider_UserValueChanged " + sld.Name + " : " + sld.Value);
            Global.commProcess.UpdateSetting(sName);
        }

        private void Tail_Reset_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn Tail Reset Click ");
            // Dialog title and body are read from the language document at these paths.
            string title = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup6/RudderEndpoints/ResetTip/Title").InnerText;
            string content = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup6/RudderEndpoints/ResetTip/Content").InnerText;
            MessageBoxResult result = MessageBox.Show(
                content,
                title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            // Only an explicit No cancels.
            if (result == MessageBoxResult.No)
            {
                return;
            }

            // The three settings are cleared locally even when disconnected, so the page shows the
            // reset either way.
            Global.Informations.GetSettingProperty(SettingName.Rud_Zero_Col).Clear();
            Global.Informations.GetSettingProperty(SettingName.Rud_Llimit).Clear();
            Global.Informations.GetSettingProperty(SettingName.Rud_Rlimit).Clear();

            // Sending happens only while connected. A reset made offline is not sent later by this
            // method.
            if (Global.commProcess == null || !Global.Config.OnConnected)
            {
                return;
            }
            Global.commProcess.UpdateSetting(SettingName.Rud_Zero_Col);
            Global.commProcess.UpdateSetting(SettingName.Rud_Llimit);
            Global.commProcess.UpdateSetting(SettingName.Rud_Rlimit);
        }
    }
}
