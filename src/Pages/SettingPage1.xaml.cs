/*
 * Lets the user give each of eight control functions its own receiver channel number and set
 * receiver and binding options, sending changes to the connected device. The constructor links
 * each channel combo box to a slider and a setting name through two dictionaries with the same
 * keys, and fills the lists and combo boxes. Selection handlers send a change only when a device
 * is connected and the stored setting already equals the selection. A channel change that leaves
 * two functions on the same number is highlighted and not sent.
 */
namespace Norremex.Gpro.Pages
{
    using Norremex.Controls;
    using Norremex.Converters;
    using Norremex.Gpro.Struct;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using ComboBox = System.Windows.Controls.ComboBox;
    using ListBox = System.Windows.Controls.ListBox;
    using Slider = Norremex.Controls.Slider;

    public partial class SettingPage1 : Page
    {
        /// <summary>
        /// Slider that each channel combo box refreshes after its selection changes; the keys are
        /// the same eight boxes as in settingNameChNumber.
        /// </summary>
        private Dictionary<ComboBox, Slider> sldChNumber;
        /// <summary>
        /// Setting whose UIValue each channel combo box is compared against and whose value
        /// hasRepeated groups by.
        /// </summary>
        private Dictionary<ComboBox, SettingName> settingNameChNumber;
        /// <summary>
        /// The eight channel numbers offered in every channel combo box.
        /// </summary>
        private float[] ChNumberList;

        public SettingPage1()
        {
            InitializeComponent();

            sldChNumber = new Dictionary<ComboBox, Slider>
            {
                { Ch_Number_Ale, Ale },
                { Ch_Number_Ele, Ele },
                { Ch_Number_Rud, Rud },
                { Ch_Number_Thr, Thr },
                { Ch_Number_Ger, Ger },
                { Ch_Number_Pit, Pit },
                { Ch_Number_Aux1, Aux1 },
                { Ch_Number_Aux2, Aux2 }
            };

            settingNameChNumber = new Dictionary<ComboBox, SettingName>
            {
                { Ch_Number_Ale, SettingName.Ch_Number_Ale },
                { Ch_Number_Ele, SettingName.Ch_Number_Ele },
                { Ch_Number_Rud, SettingName.Ch_Number_Rud },
                { Ch_Number_Thr, SettingName.Ch_Number_Thr },
                { Ch_Number_Ger, SettingName.Ch_Number_Ger },
                { Ch_Number_Pit, SettingName.Ch_Number_Pit },
                { Ch_Number_Aux1, SettingName.Ch_Number_Aux1 },
                { Ch_Number_Aux2, SettingName.Ch_Number_Aux2 }
            };

            ChNumberList = new float[] { 1, 2, 3, 4, 5, 6, 7, 8 };

            Global.setSettingListBox(Receiver_Type);
            Global.setSettingListBox(Binding_Mode);

            Binding binding = new Binding("UIValue")
            {
                Source = Global.Informations.GetSettingProperty(SettingName.Receiver_Type),
                Mode = BindingMode.OneWay,
                Converter = new ComparedConverter(2, true, 3),
            };
            // The binding panel's enabled state follows the receiver type setting's UIValue
            // through ComparedConverter.
            this.BindingMode_Panel.SetBinding(IsEnabledProperty, binding);

            foreach (ComboBox cb in sldChNumber.Keys)
            {
                Global.setComboBox(cb, ChNumberList);
            }

            foreach (var pair in sldChNumber)
            {
                // Initial sync of every slider with its channel setting, so they match before any
                // selection event.
                Global.setRadioSlider(pair.Value, settingNameChNumber[pair.Key]);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "SettingPage1 Loaded");
            Global.Informations.Page = (int)GproPage.Setting1;
            // Marks no control function as in use while this page is shown.
            Global.Informations.ALE_isInUsed = false;
            Global.Informations.ELE_isInUsed = false;
            Global.Informations.PIT_isInUsed = false;
            Global.Informations.RUD_isInUsed = false;
            Global.Informations.THR_isInUsed = false;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            // The list box name must match a SettingName member exactly, or Enum.Parse throws.
            SettingName sName = (SettingName)Enum.Parse(typeof(SettingName), lb.Name);
            if (Global.commProcess == null || !Global.Config.OnConnected)
            {
                return;
            }
            // The unboxing cast requires SelectedValue to be a boxed float. A selection that
            // differs from the stored UIValue is not sent.
            if ((float)lb.SelectedValue != Global.Informations.GetSettingProperty(sName).UIValue)
            {
                return;
            }

            Log.ToConsole(LogMsgType.Outgoing, "ListBox_SelectionChanged " + lb.Name + " : " + lb.SelectedValue);
            Global.commProcess.UpdateSetting(sName);
        }

        private void Ch_Number_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            // The changed box's slider is refreshed first, so it updates even when the change is
            // blocked below.
            Global.setRadioSlider(sldChNumber[cb], settingNameChNumber[cb]);

            // A duplicate channel number blocks sending, though the conflicting boxes stay
            // highlighted for the user.
            if (hasRepeated())
            {
                return;
            }

            if (Global.commProcess == null || !Global.Config.OnConnected)
            {
                return;
            }
            if ((float)cb.SelectedValue != Global.Informations.GetSettingProperty(settingNameChNumber[cb]).UIValue)
            {
                return;
            }

            // All settings are sent and then read back, and every slider is re-synced, since a
            // channel change can affect more than one function.
            Global.commProcess.UpdateSettings();
            Global.commProcess.AskSettings();

            foreach (var pair in sldChNumber)
            {
                Global.setRadioSlider(pair.Value, settingNameChNumber[pair.Key]);
            }
        }

        /// <summary>
        /// Groups the eight combo boxes by their setting's stored UIValue, not by the box's current
        /// selection. For example, with Ale=1, Ele=1 and the rest distinct, Ale and Ele turn
        /// yellow, the others white, and the result is true.
        /// </summary>
        private bool hasRepeated()
        {
            bool result = false;
            Dictionary<float, List<ComboBox>> di = new Dictionary<float, List<ComboBox>>();
            foreach (var pair in settingNameChNumber)
            {
                float value = Global.Informations.GetSettingProperty(pair.Value).UIValue;
                if (!di.ContainsKey(value))
                {
                    di.Add(value, new List<ComboBox>());
                }
                di[value].Add(pair.Key);
            }

            foreach (var list in di)
            {
                // Every box is repainted, which also clears yellow left by an earlier conflict.
                if (list.Value.Count > 1)
                {
                    result = true;
                    foreach (ComboBox cb in list.Value)
                    {
                        cb.Foreground = Brushes.Black;
                        cb.Background = Brushes.Yellow;
                    }
                }
                else
                {
                    foreach (ComboBox cb in list.Value)
                    {
                        cb.Foreground = Brushes.Black;
                        cb.Background = Brushes.White;
                    }
                }
            }
            return result;
        }
    }
}
