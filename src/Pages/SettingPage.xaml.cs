/*
 * A WPF setup page that switches between a navigation panel and a wizard of nine setup sub-pages.
 * The shared Global.Config.SetupPageNo value drives it: the page list is bound two-way to that
 * number, a multi-binding uses it to fill PageFrame, and the buttons change it. The create-new and
 * edit buttons open the wizard at page 1, and loading the page returns to the navigation panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Norremex.Controls;

namespace Norremex.Gpro.Pages
{
    /// <summary>
    /// SettingPage.xaml 的互動邏輯
    /// </summary>
    public partial class SettingPage : Page
    {
        /// <summary>
        /// The upper bound for navigation comes from the number of items in the page list, not from
        /// the length of the page array.
        /// </summary>
        private int pageCount { get { return lbPageBallList.Items.Count; } }
        /// <summary>
        /// All nine sub-pages are created once with this page and reused, so each keeps its state
        /// while the user moves between them.
        /// </summary>
        private Page[] page = new Page[] { new SettingPage0(), new SettingPage1(), new SettingPage2(), 
            new SettingPage3(), new SettingPage4(), new SettingPage5(), new SettingPage6(), new SettingPage7(), new SettingPage8()
        };

        public SettingPage()
        {
            InitializeComponent();

            Global.setBinding(lbPageBallList, Selector.SelectedValueProperty, Global.Config, "SetupPageNo", BindingMode.TwoWay);

            // bind to the selected page
            MultiBinding mulBinding = new MultiBinding() { Mode = BindingMode.OneWay, Converter = new Converters.SwitchConverter() };
            // The converter gets the page number as its first value and the pages after it, in
            // array order. Reordering these Add calls changes which value sits at each position.
            mulBinding.Bindings.Add(new Binding("SetupPageNo") { Source = Global.Config });
            mulBinding.Bindings.Add(new Binding() { Source = page[0], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[1], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[2], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[3], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[4], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[5], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[6], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[7], Mode = BindingMode.OneWay });
            mulBinding.Bindings.Add(new Binding() { Source = page[8], Mode = BindingMode.OneWay });
            PageFrame.SetBinding(Frame.ContentProperty, mulBinding);

            // One-way bindings only: each radio button shows the matching in-use flag from
            // Global.Informations and never writes it back.
            Global.setBinding(Radio_ALE, Norremex.Controls.Button.IsInUseProperty,
                              Global.Informations, "ALE_isInUsed", BindingMode.OneWay);
            Global.setBinding(Radio_ELE, Norremex.Controls.Button.IsInUseProperty,
                              Global.Informations, "ELE_isInUsed", BindingMode.OneWay);
            Global.setBinding(Radio_PIT, Norremex.Controls.Button.IsInUseProperty,
                              Global.Informations, "PIT_isInUsed", BindingMode.OneWay);
            Global.setBinding(Radio_RUD, Norremex.Controls.Button.IsInUseProperty,
                              Global.Informations, "RUD_isInUsed", BindingMode.OneWay);
            Global.setBinding(Radio_THR, Norremex.Controls.Button.IsInUseProperty,
                              Global.Informations, "THR_isInUsed", BindingMode.OneWay);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Incoming, "SettingPage Loaded");
            // Every load resets the wizard to page 1 and shows the navigation panel. Hidden,
            // unlike Collapsed elsewhere, keeps the setup panel's layout space.
            Global.Config.SetupPageNo = 1;
            NavigatePanel.Visibility = Visibility.Visible;
            SetupPanel.Visibility = Visibility.Hidden;
        }

        private void pageNavigate(float newPage)
        {
            // Targets outside 1..pageCount are ignored, so the wizard stays put at either end. If
            // the list holds nine items, Next on page 9 calls this with 10 and nothing changes;
            // Back on page 1 passes 0 and is dropped the same way.
            if (newPage < 1 || newPage > pageCount) return;
            Global.Config.SetupPageNo = newPage;
        }

        private void btnPageNext_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "Click Next Page button");
            pageNavigate(Global.Config.SetupPageNo + 1);
        }

        private void btnPageBack_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "Click Back Page button");
            pageNavigate(Global.Config.SetupPageNo - 1);
        }

        private void btnCreateNew_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btn CreateNew Click ");

            // Both confirmation dialogs take their title and text from the loaded language XML.
            // Answering No to either one cancels before anything is cleared.
            string strTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup/CreateNewTip/First/Title").InnerText;
            string strCont = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup/CreateNewTip/First/Content").InnerText;
            MessageBoxResult result = MessageBox.Show(strCont, strTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (result == MessageBoxResult.No) return;

            strTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup/CreateNewTip/Second/Title").InnerText;
            strCont = Global.xmlDocument.Document.SelectSingleNode("/Lang/Setup/CreateNewTip/Second/Content").InnerText;
            result = MessageBox.Show(strCont, strTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (result == MessageBoxResult.No) return;


            // Once both prompts are confirmed, the wizard starts again at page 1 and the stored
            // settings are cleared.
            Global.Config.SetupPageNo = 1;
            NavigatePanel.Visibility = Visibility.Collapsed;
            SetupPanel.Visibility = Visibility.Visible;
            Global.Informations.ClearSettings();

            // When a communication process exists and the device is connected, the cleared
            // settings are sent first and then requested back.
            if (Global.commProcess != null && Global.Config.OnConnected)
            {
                Global.commProcess.UpdateSettings();
                Global.commProcess.AskSettings();
            }
        }

        private void btnEditCurrent_Click(object sender, RoutedEventArgs e)
        {
            // Opens the wizard the same way as create-new, but keeps the current settings and
            // skips the device exchange.
            Global.Config.SetupPageNo = 1;
            NavigatePanel.Visibility = Visibility.Collapsed;
            SetupPanel.Visibility = Visibility.Visible;
        }

        private void lbPageBallList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only logs the current page number. The page change itself comes through the two-way
            // SelectedValue binding.
            Log.ToConsole(LogMsgType.Normal,  " ********************* " + Global.Config.SetupPageNo);
        }
    }
}
