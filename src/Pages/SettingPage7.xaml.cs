/*
 * Governor settings page that binds the governor mode, magnet-detect flag, gear ratio and Aux1
 * slider to shared properties in Global.Informations. It derives engine and blade RPM displays
 * from them through two private multi-value converters. Both converters return 0 while the
 * governor mode is 0 or Aux1 is below 1024; otherwise they compute 2.5 per Aux1 step above 1024
 * plus 10000, and the blade figure divides that by the gear ratio. Handlers send changed settings
 * through Global.commProcess only when it exists and Config.OnConnected is true. The throttle
 * buttons capture the live Thr radio value as Min_Thr or Max_Thr, and the governor mode decides
 * whether THR is marked in use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;
using System.Windows.Threading;

using Norremex.Gpro.Struct;
using Norremex.Converters;

namespace Norremex.Gpro.Pages
{
    public partial class SettingPage7 : Page
    {
        public SettingPage7()
        {
            InitializeComponent();
            Global.setSettingListBox(Governor_Mode);

            // Sensor_Detect shows the Magnet_Detect radio property and Gear_Ratio's text shows the
            // Gear_Ratio setting, both through Global.setBinding with no converter.
            Global.setBinding(Sensor_Detect, Norremex.Controls.FlagLabel.OnSettedProperty, Global.Informations.GetRadioProperty(Radio.Magnet_Detect), "UIValue");
            Global.setBinding(Gear_Ratio, TextBox.TextProperty, Global.Informations.GetSettingProperty(SettingName.Gear_Ratio), "UIValue");


            // btnGearRatioOK's visibility follows whether Gear_Ratio has keyboard focus, through
            // VisibilityConverter. Hidden keeps its layout space while it is not shown.
            System.Windows.Data.Binding focusBinding = new System.Windows.Data.Binding("IsFocused");
            focusBinding.ElementName = "Gear_Ratio";
            focusBinding.Mode = System.Windows.Data.BindingMode.OneWay;
            focusBinding.Converter = new VisibilityConverter(true, Visibility.Visible, Visibility.Hidden);
            btnGearRatioOK.SetBinding(Button.VisibilityProperty, focusBinding);


            // Engine_RPM recomputes whenever either input changes. Governor_Mode's UIValue becomes
            // values[0] and Aux1's radio Value becomes values[1], in the order added here, and
            // EngineRPMConverter reads them by that position.
            System.Windows.Data.MultiBinding engineRpmBinding = new MultiBinding();
            engineRpmBinding.Mode = BindingMode.OneWay;
            engineRpmBinding.Converter = new EngineRPMConverter();
            engineRpmBinding.Bindings.Add(new Binding()
            {
                Path = new PropertyPath("UIValue"),
                Mode = BindingMode.OneWay,
                Source = Global.Informations.GetSettingProperty(SettingName.Governor_Mode)
            });
            engineRpmBinding.Bindings.Add(new Binding()
            {
                Path = new PropertyPath("Value"),
                Mode = BindingMode.OneWay,
                Source = Global.Informations.GetRadioProperty(Radio.Aux1)
            });
            Engine_RPM.SetBinding(Norremex.Controls.NumericBox.ValueProperty, engineRpmBinding);

            // Blade RPM adds a third input at index 2, the Value of the element named Gear_Ratio,
            // and BladeRPMConverter expects exactly this order.
            System.Windows.Data.MultiBinding bladeRpmBinding = new MultiBinding();
            bladeRpmBinding.Mode = BindingMode.OneWay;
            bladeRpmBinding.Converter = new BladeRPMConverter();
            bladeRpmBinding.Bindings.Add(new Binding()
            {
                Path = new PropertyPath("UIValue"),
                Mode = BindingMode.OneWay,
                Source = Global.Informations.GetSettingProperty(SettingName.Governor_Mode)
            });
            bladeRpmBinding.Bindings.Add(new Binding()
            {
                Path = new PropertyPath("Value"),
                Mode = BindingMode.OneWay,
                Source = Global.Informations.GetRadioProperty(Radio.Aux1)
            });
            bladeRpmBinding.Bindings.Add(new Binding()
            {
                Path = new PropertyPath("Value"),
                Mode = BindingMode.OneWay,
                ElementName = "Gear_Ratio"
            });

            Blade_RPM.SetBinding(Norremex.Controls.NumericBox.ValueProperty, bladeRpmBinding);
            Global.setRadioSlider(Aux1);

        }

        private class EngineRPMConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The type check guards the unboxing casts below. Mode must be a boxed float and
                // Aux1 a boxed ushort; otherwise an error is logged and 0 is returned, which also
                // covers inputs WPF has not yet supplied.
                if (!((values[0] is float) && (values[1] is ushort)))
                {
                    Log.ToConsole(LogMsgType.Error, "Norremex.Gpro.Pages.SettingPage7.EngineRPMConverter: Error values type");
                    return 0;
                }

                float gov_mode = (float)values[0];
                ushort aux1 = (ushort)values[1];

                // Either a zero governor mode or an Aux1 below 1024 gives 0. At exactly 1024 the
                // result is the 10000 base.
                if ((gov_mode == 0) || (aux1 < 1024))
                    return 0;

                // For example, Aux1 = 2048 gives 2.5 * 1024 + 10000 = 12560. The int cast drops
                // any half, so Aux1 = 1025 gives 10002.
                return (decimal)((int)(2.5 * (aux1 - 1024) + 10000));
            }

            /// <summary>
            /// All bindings using this converter are OneWay, so no value flows back from
            /// Engine_RPM, and the empty array is what a reverse call would get.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                return new object[0];
            }
        }

        private class BladeRPMConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Same type guard as the engine converter, plus the gear ratio must arrive as a
                // boxed decimal.
                if (!((values[0] is float) && (values[1] is ushort) && (values[2] is decimal)))
                {
                    Log.ToConsole(LogMsgType.Error, "Norremex.Gpro.Pages.SettingPage7.BladeRPMConverter: Error values type");
                    return 0;
                }

                float gov_mode = (float)values[0];
                ushort aux1 = (ushort)values[1];
                decimal gear_ratio = (decimal)values[2];

                // The zero conditions match the engine figure, so the blade value is the engine
                // value divided by the gear ratio, truncated to int only after the division.
                if ((gov_mode == 0) || (aux1 < 1024))
                    return 0;

                // For example, Aux1 = 1424 and ratio 8 give (2.5 * 400 + 10000) / 8 = 11000 / 8 =
                // 1375.
                return (decimal)((int)((2.5 * (aux1 - 1024) + 10000) / Decimal.ToDouble(gear_ratio)));
            }

            /// <summary>
            /// The blade RPM binding is OneWay as well, so this reverse conversion is not driven by
            /// Blade_RPM edits.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                return new object[0];
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "SettingPage7 Loaded");
            Global.Informations.Page = (int)GproPage.Setting7;

            Global.Informations.ALE_isInUsed = false;
            Global.Informations.ELE_isInUsed = false;
            Global.Informations.PIT_isInUsed = false;
            Global.Informations.RUD_isInUsed = false;
            // THR is marked in use only when the governor mode's UIValue equals 1, while the other
            // four flags are cleared as on SettingPage2.
            Global.Informations.THR_isInUsed = Global.Informations.GetSettingProperty(SettingName.Governor_Mode).UIValue == 1;
        }

        private void GovernorModeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "lb Governor Mode SelectionChanged ");

            ListBox lb = (ListBox)sender;
            SettingName name = (SettingName)Enum.Parse(typeof(SettingName), lb.Name);
            // THR_isInUsed is updated from the stored mode before the connection check, so it
            // follows the selection even offline. The int cast means a stored 1.5 also counts as
            // 1.
            Global.Informations.THR_isInUsed = (int)Global.Informations.GetSettingProperty(name).UIValue == 1;

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Continues only when the list box selection already equals the stored UIValue, as on
            // the other pages.
            if (((float)lb.SelectedValue) != Global.Informations.GetSettingProperty(name).UIValue)
                return;

            // Choosing mode 1 needs confirmation. Answering No sets the selection to 0f, which
            // changes the selection and runs this handler again with 0, skipping this dialog on
            // that pass.
            if ((float)lb.SelectedValue == 1)
            {
                string caption = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup7/GovernorTip/Title").InnerText;
                string messageBoxText = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup7/GovernorTip/Content").InnerText;

                MessageBoxResult result = MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

                if (result == MessageBoxResult.No)
                {
                    lb.SelectedValue = 0f;
                    return;
                }

            }

            Log.ToConsole(LogMsgType.Outgoing, "ListBox_SelectionChanged " + lb.Name + " : " + lb.SelectedValue);
            Global.commProcess.UpdateSetting(name);
        }

        private void btnIdleTHR_Click(object sender, RoutedEventArgs e)
        {
            // Logs the current throttle reading under the Error type before any connection check.
            Log.ToConsole(LogMsgType.Error, " " + Global.Informations.GetRadioValue(Radio.Thr));

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Stores the live Thr radio value as Min_Thr and sends only that setting. The
            // information dialog appears after the send, and only when connected.
            Global.Informations.SetSettingValue(SettingName.Min_Thr, Global.Informations.GetRadioValue(Radio.Thr));
            Global.commProcess.UpdateSetting(SettingName.Min_Thr);

            string caption = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup7/MinThrTip/Title").InnerText;
            string messageBoxText = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup7/MinThrTip/Content").InnerText;
            MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btnFullTHR_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Error, " " + Global.Informations.GetRadioValue(Radio.Thr));

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Mirrors the idle button: the live Thr value becomes Max_Thr.
            Global.Informations.SetSettingValue(SettingName.Max_Thr, Global.Informations.GetRadioValue(Radio.Thr));
            Global.commProcess.UpdateSetting(SettingName.Max_Thr);

            string caption = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup7/MaxThrTip/Title").InnerText;
            string messageBoxText = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup7/MaxThrTip/Content").InnerText;
            MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }



        private void NumericBox_LostFocus(object sender, RoutedEventArgs e)
        {
            Norremex.Controls.NumericBox nb = (Norremex.Controls.NumericBox)sender;
            // The NumericBox Name must be a SettingName member, or Enum.Parse throws, even
            // offline.
            SettingName name = (SettingName)Enum.Parse(typeof(SettingName), nb.Name);

            if ((Global.commProcess == null) || (!Global.Config.OnConnected))
                return;

            // Copies the box's value into the stored setting just before UpdateSetting(name), and
            // only when connected. Offline, leaving the box changes nothing stored here.
            Global.Informations.GetSettingProperty(name).UIValue = (float)nb.Value;
            Log.ToConsole(LogMsgType.Outgoing, "NumericBox_LostFocus " + nb.Name + " : " + nb.Value + " " + Global.Informations.GetSettingProperty(name).UIValue);
            Global.commProcess.UpdateSetting(name);
        }
    }
}
