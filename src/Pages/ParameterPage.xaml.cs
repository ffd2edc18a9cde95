/*
 * Parameter page that wires the swashplate, tail, governor and helicopter-size controls to the
 * shared parameter store in Global.Informations, and sends user edits to the device through
 * Global.commProcess. Slider and list box handlers find their parameter by parsing the control's
 * Name as a Param value, so each control name must match an enum member. The reset and beginner
 * buttons ask for confirmation with texts read from Global.xmlDocument and change the stored
 * values locally. Only when a connection exists do they push the whole set and request it back.
 * Every send is skipped while commProcess is null or Config.OnConnected is false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using Norremex.Gpro.Struct;
using Norremex.Converters;

namespace Norremex.Gpro.Pages
{
    public partial class ParameterPage : Page
    {
        /// <summary>
        /// The controls registered here are the ones whose Name the change handlers parse back into
        /// a Param, so renaming one in XAML makes Enum.Parse in its handler throw.
        /// </summary>
        public ParameterPage()
        {
            InitializeComponent();

            Global.setParameterSlider(Swash_Style);
            Global.setParameterSlider(Swash_Agility);
            Global.setParameterSlider(Swash_Gain);
            Global.setParameterSlider(Swash_DeadBand);
            Global.setParameterSlider(Ele_Pre_Comp);
            Global.setParameterSlider(Swash_Expo);

            Global.setParameterSlider(Yaw_Rate);
            Global.setParameterSlider(Rud_Gain);
            Global.setParameterSlider(Rud_Expo);
            Global.setParameterSlider(Rud_Deadband);
            Global.setParameterSlider(Rud_Acc);
            Global.setParameterSlider(Rud_Stop_Gain_A);
            Global.setParameterSlider(Rud_Stop_Gain_B);
            Global.setParameterSlider(Rud_P_Gain);
            Global.setParameterSlider(Rud_I_Gain);
            Global.setParameterSlider(Tail_Pit_Compensation);
            Global.setParameterSlider(Tail_Cyclic_Compensation);

            Global.setParameterSlider(Governor_Gain);
            Global.setParameterListBox(Heli_Size);

            // Both Governor_Mode text blocks bind one way to the same Governor_Mode setting's
            // UIValue, and only the converter argument differs: 1 for the ON block and 0 for the
            // OFF block.
            Property p = Global.Informations.GetSettingProperty(SettingName.Governor_Mode);
            Global.setBinding(Governor_Mode_ON, TextBlock.VisibilityProperty, p, "UIValue", BindingMode.OneWay, new VisibilityConverter(1f));
            Global.setBinding(Governor_Mode_OFF, TextBlock.VisibilityProperty, p, "UIValue", BindingMode.OneWay, new VisibilityConverter(0f));
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "ParamPage Loaded");
            // Records this page as the current one in shared state, as each Loaded handler here
            // does with its own GproPage value.
            Global.Informations.Page = (int)GproPage.Param;
        }

        private void Slider_UserValueChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Slider s = (System.Windows.Controls.Slider)sender;
            // Enum.Parse throws if the slider's Name is not a Param member, and because this runs
            // before the connection check, it throws even offline.
            Param name = (Param)Enum.Parse(typeof(Param), s.Name);
            Log.ToConsole(LogMsgType.Outgoing, "Slider_UserValueChanged " + s.Name + " : " + s.Value);

            // Offline, the change is only logged and nothing is sent to the device.
            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Sends just this one parameter, unlike the reset buttons, which push the full set.
            Global.commProcess.UpdateParameter(name);
        }

        private void Swash_Reset_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn Swashplate Reset Click ");

            // Dialog texts come from the language XML. If either node is missing, SelectSingleNode
            // returns null and reading InnerText throws before the dialog appears.
            string caption = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Swashplate/ResetTip/Title").InnerText;
            string messageBoxText = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Swashplate/ResetTip/Content").InnerText;

            MessageBoxResult result = MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.No)
                return;

            // The six swashplate parameters are cleared in the local store whether or not a device
            // is connected.
            Global.Informations.GetParameterProperty(Param.Swash_Style).Clear();
            Global.Informations.GetParameterProperty(Param.Swash_Agility).Clear();
            Global.Informations.GetParameterProperty(Param.Swash_Gain).Clear();
            Global.Informations.GetParameterProperty(Param.Swash_DeadBand).Clear();
            Global.Informations.GetParameterProperty(Param.Ele_Pre_Comp).Clear();
            Global.Informations.GetParameterProperty(Param.Swash_Expo).Clear();

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Pushes all parameters first, then asks the device for them again.
            Global.commProcess.UpdateParameters();
            Global.commProcess.AskParameters();
        }

        private void Tail_Reset_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn Tail Reset Click ");

            string caption = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Tail/ResetTip/Title").InnerText;
            string messageBoxText = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Tail/ResetTip/Content").InnerText;

            MessageBoxResult result = MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.No)
                return;

            Global.Informations.GetParameterProperty(Param.Yaw_Rate).Clear();
            Global.Informations.GetParameterProperty(Param.Rud_Gain).Clear();
            Global.Informations.GetParameterProperty(Param.Rud_Expo).Clear();
            Global.Informations.GetParameterProperty(Param.Rud_Deadband).Clear();
            Global.Informations.GetParameterProperty(Param.Rud_Acc).Clear();

            Global.Informations.GetParameterProperty(Param.Rud_Stop_Gain_A).Clear();
            Global.Informations.GetParameterProperty(Param.Rud_Stop_Gain_B).Clear();

            Global.Informations.GetParameterProperty(Param.Rud_P_Gain).Clear();
            Global.Informations.GetParameterProperty(Param.Rud_I_Gain).Clear();

            Global.Informations.GetParameterProperty(Param.Tail_Pit_Compensation).Clear();
            Global.Informations.GetParameterProperty(Param.Tail_Cyclic_Compensation).Clear();

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            Global.commProcess.UpdateParameters();
            Global.commProcess.AskParameters();
        }

        private void Governor_Reset_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn Governor Reset Click ");

            string caption = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Nitro_Governor/ResetTip/Title").InnerText;
            string messageBoxText = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Nitro_Governor/ResetTip/Content").InnerText;

            MessageBoxResult result = MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.No)
                return;

            // Only Governor_Gain is cleared, yet the full parameter set is still pushed and
            // re-requested below.
            Global.Informations.GetParameterProperty(Param.Governor_Gain).Clear();

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            Global.commProcess.UpdateParameters();
            Global.commProcess.AskParameters();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            // As with the sliders, the list box Name must be a Param member or Enum.Parse throws.
            Param name = (Param)Enum.Parse(typeof(Param), lb.Name);

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Proceeds only when the list box selection already equals the stored UIValue. A
            // selection the stored property does not reflect is dropped without logging or
            // sending.
            if (((float)lb.SelectedValue) != Global.Informations.GetParameterProperty(name).UIValue)
                return;

            Log.ToConsole(LogMsgType.Outgoing, "ListBox_SelectionChanged " + lb.Name + " : " + lb.SelectedValue);
            Global.commProcess.UpdateParameter(name);
        }

        private void BeginnerButton_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn Beginner Click ");

            string caption = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Beginner/Tip/Title").InnerText;
            string messageBoxText = Global.xmlDocument.Document.SelectSingleNode("/Lang/Param/Beginner/Tip/Content").InnerText;

            MessageBoxResult result = MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.No)
                return;

            // BeginnerParameters replaces the stored values locally. The connection check comes
            // after it, so the local change stays even when nothing is sent.
            Global.Informations.BeginnerParameters();

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            Global.commProcess.UpdateParameters();
            Global.commProcess.AskParameters();
        }
    }
}
