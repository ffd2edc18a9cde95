using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Norremex.Gpro.Struct;

namespace Norremex
{
    /// <summary>
    /// The WPF half of Global: the language file, the window's view state and the helpers that
    /// bind controls to the device's values.
    /// </summary>
    static partial class Global
    {
        public static XmlDataProvider xmlDocument;
        public static Configuration Config = new Configuration();

        public static void setBinding(DependencyObject target, DependencyProperty dp, object source, string path,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null)
        {
            BindingOperations.SetBinding(target, dp, new Binding(path) { Source = source, Mode = mode, Converter = converter });
        }

        /// <summary>
        /// The slider's Name is the setting it shows and changes.
        /// </summary>
        public static void setSettingSlider(Slider slider)
        {
            setSlider(slider, Informations.GetSettingProperty((SettingName)Enum.Parse(typeof(SettingName), slider.Name)));
        }

        public static void setParameterSlider(Slider slider)
        {
            setSlider(slider, Informations.GetParameterProperty((Param)Enum.Parse(typeof(Param), slider.Name)));
        }

        /// <summary>
        /// The list's Name is the setting it shows and changes; its items are the UI values.
        /// </summary>
        public static void setSettingListBox(ListBox listBox)
        {
            setListBox(listBox, Informations.GetSettingProperty((SettingName)Enum.Parse(typeof(SettingName), listBox.Name)));
        }

        public static void setParameterListBox(ListBox listBox)
        {
            setListBox(listBox, Informations.GetParameterProperty((Param)Enum.Parse(typeof(Param), listBox.Name)));
        }

        public static void setComboBox(ComboBox comboBox, float[] items)
        {
            comboBox.ItemsSource = items;
            setBinding(comboBox, Selector.SelectedValueProperty,
                Informations.GetSettingProperty((SettingName)Enum.Parse(typeof(SettingName), comboBox.Name)), "UIValue", BindingMode.TwoWay);
        }

        /// <summary>
        /// Shows the live value of the radio named like the slider.
        /// </summary>
        public static void setRadioSlider(Slider slider)
        {
            setRadioSlider(slider, Informations.GetRadioProperty((Radio)Enum.Parse(typeof(Radio), slider.Name)));
        }

        /// <summary>
        /// Shows the live value of the receiver channel that the setting chNumber holds now.
        /// </summary>
        public static void setRadioSlider(Slider slider, SettingName chNumber)
        {
            var channel = Radio.Ch1 + ((int)Informations.GetSettingProperty(chNumber).UIValue - 1);
            setRadioSlider(slider, Informations.GetRadioProperty(channel));
        }

        private static void setRadioSlider(Slider slider, RadioProperty radio)
        {
            slider.Minimum = -100;
            slider.Maximum = 100;
            setBinding(slider, RangeBase.ValueProperty, radio, "UIValue", BindingMode.OneWay);
        }

        private static void setSlider(Slider slider, Property property)
        {
            slider.Minimum = property.UIMinValue;
            slider.Maximum = property.UIMaxValue;
            setBinding(slider, RangeBase.ValueProperty, property, "UIValue", BindingMode.TwoWay);
        }

        private static void setListBox(ListBox listBox, Property property)
        {
            var items = new List<float>();
            for (var value = property.UIMinValue; value <= property.UIMaxValue; value++)
            {
                items.Add(value);
            }
            listBox.ItemsSource = items;
            setBinding(listBox, Selector.SelectedValueProperty, property, "UIValue", BindingMode.TwoWay);
        }
    }
}
