/*
 * Pitch settings page: seven sliders and three reset buttons edit stored setting values, and each
 * change is sent to the device through the global comm process only when that process exists and
 * is connected. The page keeps two prebuilt six-byte UpdateSetting payloads, one carrying 1.0f and
 * one 0.0f, which the load, Measure, Neutral and Release paths send. PIT_isInUsed is turned on by
 * loading, slider moves, Release and the positive and negative resets, and turned off by Measure
 * and Neutral. Slider handlers find the setting by the slider's control name, so those names must
 * match SettingName members.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using System.Net.Sockets;
using System.Management;
using Norremex.Gpro.Struct;
using Norremex.Controls;

namespace Norremex.Gpro.Pages
{
    public partial class SettingPage5 : System.Windows.Controls.Page
    {
        /// <summary>
        /// Payload sent by Measure: two header bytes followed by 1.0f as four bytes.
        /// </summary>
        byte[] MeasureData;
        /// <summary>
        /// Same two header bytes with 0.0f; sent on load, by Neutral and by Release.
        /// </summary>
        byte[] NeutralData;
        public SettingPage5()
        {
            InitializeComponent();

            // Passes each of the seven setting sliders to the shared global setup helper.
            Norremex.Global.setSettingSlider(Collect_High_Scale); 
            Norremex.Global.setSettingSlider(Ale_High_Trim); 
            Norremex.Global.setSettingSlider(Ele_High_Trim);  
            Norremex.Global.setSettingSlider(Collect_Low_Scale); 
            Norremex.Global.setSettingSlider(Ale_Low_Trim); 
            Norremex.Global.setSettingSlider(Ele_Low_Trim); 
			Norremex.Global.setSettingSlider(Cyclic_Scale); 

            // The positive panel's enabled state follows the pitch radio channel's UIValue one
            // way, through a comparison converter built with 98; the panel never writes back.
            Binding isEnabledPosBinding = new Binding("UIValue");
            isEnabledPosBinding.Source = Norremex.Global.Informations.GetRadioProperty(Radio.Pit);
            isEnabledPosBinding.Mode = BindingMode.OneWay;
            isEnabledPosBinding.Converter = new Norremex.Converters.ComparedConverter(98, true);
            Positive_Panel.SetBinding(Grid.IsEnabledProperty, isEnabledPosBinding);

            // Same source as the positive binding, but the converter is built with its arguments
            // reversed and -98, so the negative panel gets its own comparison.
            Binding isEnabledNegBinding = new Binding("UIValue");
            isEnabledNegBinding.Source = Norremex.Global.Informations.GetRadioProperty(Radio.Pit);
            isEnabledNegBinding.Mode = BindingMode.OneWay;
            isEnabledNegBinding.Converter = new Norremex.Converters.ComparedConverter(true, -98);
            Negative_Panel.SetBinding(Grid.IsEnabledProperty, isEnabledNegBinding);

            // BitConverter.GetBytes yields four bytes in the machine's byte order, copied to
            // indexes 2 to 5, so the array must hold exactly six bytes.
            this.MeasureData = new byte[6];
            this.MeasureData[0] = 0x0B;
            this.MeasureData[1] = 0x01;
            BitConverter.GetBytes(1.0f).CopyTo(this.MeasureData, 2);

            this.NeutralData = new byte[6];
            this.NeutralData[0] = 0x0B;
            this.NeutralData[1] = 0x01;
            BitConverter.GetBytes(0.0f).CopyTo(this.NeutralData, 2); 
        }


        /// <summary>
        /// Marks this page as current and pitch as the only channel in use.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            Log.ToConsole(LogMsgType.Incoming, "SettingPage5 Loaded");
            Norremex.Global.Informations.Page = (int)GproPage.Setting5;
            Norremex.Global.Informations.ALE_isInUsed = false;
            Norremex.Global.Informations.ELE_isInUsed = false;
            Norremex.Global.Informations.PIT_isInUsed = true;
            Norremex.Global.Informations.RUD_isInUsed = false;
            Norremex.Global.Informations.THR_isInUsed = false;

            // When connected, sends the neutral payload first and then Collect_High_Scale, the
            // same two calls Release makes.
            if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
            {
                Norremex.Global.commProcess.Update(Communication.Command.UpdateSetting, this.NeutralData);
                Norremex.Global.commProcess.UpdateSetting(SettingName.Collect_High_Scale);
            }

        }

        /// <summary>
        /// Shared handler for the scale and trim sliders: it sets pitch back to in use, since
        /// Measure or Neutral may have cleared it, then sends the setting named after the slider.
        /// </summary>
        private void Slider_UserValueChanged(object sender, RoutedEventArgs e)
        {
            Norremex.Global.Informations.PIT_isInUsed = true;
            System.Windows.Controls.Slider slider = (System.Windows.Controls.Slider)sender;
            // Enum.Parse throws ArgumentException when the slider's Name is not a SettingName
            // member; because the parse runs before the connection check, this also happens while
            // offline.
            SettingName sName = (SettingName)Enum.Parse(typeof(SettingName), slider.Name);
            if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
            {
                Log.ToConsole ( LogMsgType.Error, "Slider_UserValueChanged : " + slider.Value ); 
                Norremex.Global.commProcess.UpdateSetting(sName);
            }
        }

        /// <summary>
        /// Handles the cyclic slider the same way, but leaves PIT_isInUsed unchanged.
        /// </summary>
        private void CyclicSlider_UserValueChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Slider slider = (System.Windows.Controls.Slider)sender;
            SettingName sName = (SettingName)Enum.Parse(typeof(SettingName), slider.Name);
            if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
            {
                Norremex.Global.commProcess.UpdateSetting(sName);
            }

        }

        /// <summary>
        /// Clears PIT_isInUsed and then sends the 1.0f payload; the flag changes locally even when
        /// offline.
        /// </summary>
        private void btnMeasure_Click(object sender, RoutedEventArgs e)
        {
            Norremex.Global.Informations.PIT_isInUsed = false;
            if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
            {
                Norremex.Global.commProcess.Update(Communication.Command.UpdateSetting, this.MeasureData);
            }
            

        }

        /// <summary>
        /// Like Measure, but sends the 0.0f payload.
        /// </summary>
        private void btnNeutral_Click(object sender, RoutedEventArgs e)
        {
            Norremex.Global.Informations.PIT_isInUsed = false;
            if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
            {
                Norremex.Global.commProcess.Update(Communication.Command.UpdateSetting, this.NeutralData);
            }
            
        }

        /// <summary>
        /// Restores PIT_isInUsed and repeats the load-time sequence: the neutral payload, then
        /// Collect_High_Scale.
        /// </summary>
        private void btnRelease_Click(object sender, RoutedEventArgs e)
        {
            Norremex.Global.Informations.PIT_isInUsed = true;
            if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
            {
                Norremex.Global.commProcess.Update(Communication.Command.UpdateSetting, this.NeutralData);
                Norremex.Global.commProcess.UpdateSetting(SettingName.Collect_High_Scale);
            }
			
        }    


        /// <summary>
        /// The confirmation text comes from the language XML; if a path is missing,
        /// SelectSingleNode returns null and reading InnerText throws NullReferenceException.
        /// </summary>
        private void Positive_Reset_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn SubTrim Reset Click ");

            //Positive_Panel
            String title = Norremex.Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup5/Positive/ResetTip/Title").InnerText;
            String msg = Norremex.Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup5/Positive/ResetTip/Content").InnerText;

            MessageBoxResult result = MessageBox.Show(msg, title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // Choosing No leaves all values and flags untouched.
            if (result == MessageBoxResult.Yes)
            {
                Norremex.Global.Informations.PIT_isInUsed = true;
				// The three high-side values are reset to their defaults locally before any send,
				// so they stay reset while offline; each UpdateSetting call then sends one
				// setting.
				Norremex.Global.Informations.GetSettingProperty(SettingName.Collect_High_Scale).Clear();     
				Norremex.Global.Informations.GetSettingProperty(SettingName.Ale_High_Trim).Clear();     
				Norremex.Global.Informations.GetSettingProperty(SettingName.Ele_High_Trim).Clear();   

                if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
                {
					Norremex.Global.commProcess.UpdateSetting(SettingName.Collect_High_Scale); 
					Norremex.Global.commProcess.UpdateSetting(SettingName.Ale_High_Trim); 
					Norremex.Global.commProcess.UpdateSetting(SettingName.Ele_High_Trim); 
                }

            }
        }

        /// <summary>
        /// Mirrors the positive reset for the three low-side settings, using the Negative text
        /// nodes.
        /// </summary>
        private void Negative_Reset_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn SubTrim Reset Click ");

            //Negative_Panel
            String title = Norremex.Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup5/Negative/ResetTip/Title").InnerText;
            String msg = Norremex.Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup5/Negative/ResetTip/Content").InnerText;

            MessageBoxResult result = MessageBox.Show(msg, title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {	
                Norremex.Global.Informations.PIT_isInUsed = true;
				Norremex.Global.Informations.GetSettingProperty(SettingName.Collect_Low_Scale).Clear();     
				Norremex.Global.Informations.GetSettingProperty(SettingName.Ale_Low_Trim).Clear();     
				Norremex.Global.Informations.GetSettingProperty(SettingName.Ele_Low_Trim).Clear();

                if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
                {
					Norremex.Global.commProcess.UpdateSetting(SettingName.Collect_Low_Scale);   
					Norremex.Global.commProcess.UpdateSetting(SettingName.Ale_Low_Trim);   
					Norremex.Global.commProcess.UpdateSetting(SettingName.Ele_Low_Trim);
                }

            }
        }

        /// <summary>
        /// Resets only Cyclic_Scale and, unlike the panel resets, does not touch PIT_isInUsed.
        /// </summary>
        private void Cyclic_Reset_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn SubTrim Reset Click ");

            String title = Norremex.Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup5/Cyclic_Pitch/ResetTip/Title").InnerText;
            String msg = Norremex.Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup5/Cyclic_Pitch/ResetTip/Content").InnerText;

            MessageBoxResult result = MessageBox.Show(msg, title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {	
				Norremex.Global.Informations.GetSettingProperty(SettingName.Cyclic_Scale).Clear();   

                if (Norremex.Global.commProcess != null && Norremex.Global.Config.OnConnected)
                {
                    Norremex.Global.commProcess.UpdateSetting(SettingName.Cyclic_Scale); 
                }

            }
        }
    }
}
