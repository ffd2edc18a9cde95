/*
 * Runs the main window of a serial-device tool: it finds and connects to the device, checks its
 * boot state and firmware version, keeps polling it while connected, runs firmware updates, and
 * loads or saves settings and parameter files. Screen state lives in Global.Config properties that
 * are bound one-way to the panels, so the code switches screens by setting those properties.
 * Control flows from Window_Loaded (or the disclaimer button) into loseConnected, then
 * SearchProcess and SearchStart, which start a one-second timer. Each tick either starts a
 * background thread running comPortExist or, once that thread has set ConnState, runs
 * InformationVerify on the UI thread. A verified device starts the 120 ms polling timer, and any
 * disconnect, removal or finished update goes back through loseConnected to search again.
 */
using Norremex.Communication;
using Norremex.Controls;
using Norremex.Gpro.Pages;
using Norremex.Gpro.Struct;
using Norremex.Utility;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using Norremex.Converters;
using Norremex.Gpro.Properties;

namespace Norremex.Gpro
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The open serial connection, replaced each time comPortExist finds and opens a device;
        /// loseConnected and a failed verification close it.
        /// </summary>
        private Communicator comm;
        /// <summary>
        /// Progress model for the firmware update in progress; FirmwareUpdate creates it and
        /// UpdatingThread writes its text and percent from the background thread.
        /// </summary>
        private UpdateInfo updateInfo;
        /// <summary>
        /// Both pages are built once and reused for the window's lifetime; the MainFrame
        /// multibinding passes these same two instances to SwitchConverter together with
        /// MainPageNo.
        /// </summary>
        private readonly Page[] page = { new SettingPage(), new ParameterPage() };

        /// <summary>
        /// Handshake flag between threads: comPortExist sets it true only after Global.commProcess
        /// exists, and SearchDeviceTimer_Tick reads it to decide whether to verify the device.
        /// loseConnected, SearchStart, a failed verification and the update reconnect loop clear
        /// it.
        /// </summary>
        private bool ConnState;
        /// <summary>
        /// One-second search timer; it runs until InformationVerify returns true.
        /// </summary>
        private DispatcherTimer SearchDeviceTimer;
        /// <summary>
        /// 120 ms polling timer, started after a device is verified and stopped by loseConnected or
        /// the update menu.
        /// </summary>
        private DispatcherTimer CommunicatorTimer;
        /// <summary>
        /// The delegate is kept so a fresh Thread can be built for each search pass, because a .NET
        /// Thread object cannot be started a second time.
        /// </summary>
        private ThreadStart SearchDeviceThreadStart;
        private Thread SearchDeviceThread;

        public MainWindow()
        {
            // Global.xmlDocument holds the language texts that the click handlers query by XPath.
            // It is looked up before InitializeComponent, so this window's own XAML resources are
            // not yet loaded at this point.
            Global.xmlDocument = (XmlDataProvider)FindResource("xmlLanguageProvider");
            InitializeComponent();
            // UpdatingThread sets this same flag to false for the packet loop and back to true
            // afterwards.
            Log.LogState = false;
            // Each panel and control below follows a Global.Config or Global.Informations property
            // one-way, so no code in this window sets their Visibility, IsEnabled or Text
            // directly.
            Global.setBinding(MainPanel, IsEnabledProperty, Global.Config, "MainPanelIsEnabled",
                BindingMode.OneWay);
            Global.setBinding(HomePanel, VisibilityProperty, Global.Config, "HomePanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(DisclaimerPanel, VisibilityProperty, Global.Config, "DisclaimerPanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(GrayScaleMask, VisibilityProperty, Global.Config, "GrayScaleMaskVisibility",
                BindingMode.OneWay);
            Global.setBinding(SetBTPWPanel, VisibilityProperty, Global.Config, "SetBTPWPanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(ReUpdatePanel, VisibilityProperty, Global.Config, "ReUpdatePanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(SearchingPanel, VisibilityProperty, Global.Config, "SearchingPanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(FwVersionPanel, VisibilityProperty, Global.Config, "FwVersionPanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(NeedUpdatePanel, VisibilityProperty, Global.Config, "NeedUpdatePanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(UpdateFailedPanel, VisibilityProperty, Global.Config, "UpdateFailedPanelVisibility",
                BindingMode.OneWay);
            Global.setBinding(UpdatingPanel, VisibilityProperty, Global.Config, "UpdatingPanelVisibility",
                BindingMode.OneWay);
            // OnConnected drives the password button, both connection flags and the paired
            // connected/disconnected texts at once, so setting that one property switches the
            // whole connection display.
            Global.setBinding(btnBTPW_H, IsEnabledProperty, Global.Config, "OnConnected",
                BindingMode.OneWay);
            Global.setBinding(flgConnState, FlagLabel.OnSettedProperty, Global.Config, "OnConnected",
                BindingMode.OneWay);
            Global.setBinding(flgConnState_H, FlagLabel.OnSettedProperty, Global.Config, "OnConnected",
                BindingMode.OneWay);
            Global.setBinding(txtConnected, VisibilityProperty, Global.Config, "OnConnected",
                BindingMode.OneWay, new VisibilityConverter());
            Global.setBinding(txtDisconnected, VisibilityProperty, Global.Config, "OnConnected",
                BindingMode.OneWay, new VisibilityConverter(false));
            Global.setBinding(txtConnected_H, VisibilityProperty, Global.Config, "OnConnected",
                BindingMode.OneWay, new VisibilityConverter());
            Global.setBinding(txtDisconnected_H, VisibilityProperty, Global.Config, "OnConnected",
                BindingMode.OneWay, new VisibilityConverter(false));
            Global.setBinding(txtSwVersion, TextBlock.TextProperty, Global.Informations, "SwVersion",
                BindingMode.OneWay, new ToVersionConverter("V"));
            Global.setBinding(txtFwVersion, TextBlock.TextProperty, Global.Informations, "FwVersion",
                BindingMode.OneWay, new ToVersionConverter("V"));
            Global.setBinding(txtFwVersion_NU, TextBlock.TextProperty, Global.Informations, "FwVersion",
                BindingMode.OneWay, new ToVersionConverter("V"));
            Global.setBinding(txtSwVersion_UF, TextBlock.TextProperty, Global.Informations, "SwVersion",
                BindingMode.OneWay, new ToVersionConverter());
            Global.setBinding(txtSwVersion_NU, TextBlock.TextProperty, Global.Informations, "SwVersion",
                BindingMode.OneWay, new ToVersionConverter());

            // The frame content is recomputed by SwitchConverter whenever MainPageNo changes. It
            // receives the page number first and then the two page instances in array order.
            var mb = new MultiBinding
            {
                Mode = BindingMode.OneWay,
                Converter = new SwitchConverter()
            };
            mb.Bindings.Add(new Binding("MainPageNo") { Source = Global.Config });
            mb.Bindings.Add(new Binding { Source = page[0], Mode = BindingMode.OneWay });
            mb.Bindings.Add(new Binding { Source = page[1], Mode = BindingMode.OneWay });
            MainFrame.SetBinding(ContentProperty, mb);
            // The two page buttons are tied to MainPageNo with 0 and 1 as their page numbers.
            // TwoWay mode lets a change to a button's IsInUse be written back through the
            // converter as well.
            Global.setBinding(btnSetting, Norremex.Controls.Button.IsInUseProperty, Global.Config, "MainPageNo",
                BindingMode.TwoWay,
                new ComparedConverter(0, true, 0));
            Global.setBinding(btnParameter, Norremex.Controls.Button.IsInUseProperty, Global.Config, "MainPageNo",
                BindingMode.TwoWay,
                new ComparedConverter(1, true, 1));
            // The window starts on page 1, the same page loseConnected and btnMenuHome_Click
            // return to.
            Global.Config.MainPageNo = 1;
            SearchDeviceTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, 1000)
            };
            SearchDeviceTimer.Tick += SearchDeviceTimer_Tick;
            // This first thread is created but not started. The first tick sees it neither alive
            // nor running and replaces it with a new started thread.
            SearchDeviceThreadStart = comPortExist;
            SearchDeviceThread = new Thread(SearchDeviceThreadStart);
            CommunicatorTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, 120)
            };
            CommunicatorTimer.Tick += CommunicatorTimer_Tick;
        }

        /// <summary>
        /// The custom title bar lets the user drag the window with the left mouse button.
        /// </summary>
        private void bdrWindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between maximized and normal; a minimized window also goes to maximized.
            WindowState = WindowState != WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "************* 開始運行 ************* at Window_ContentRendered");
        }

        /// <summary>
        ///     進入此頁面時立刻做的事情
        ///     DisclaimerPanel 偵測
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "************* 開始運行 ************* at Window_Loaded");
            // While the disclaimer is still to be shown, searching does not start here;
            // btnDisclaimer_Click starts it after the user accepts. Otherwise loseConnected resets
            // the screens and starts searching at once.
            if (Properties.Settings.Default.ShowDisclaimer)
            {
                Global.Config.DisclaimerPanelVisibility = Visibility.Visible;
            }
            else
            {
                loseConnected();
            }
        }

        /// <summary>
        ///     每秒都會檢查有無裝置連上來，
        ///     連上即進去判斷
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SearchDeviceTimer_Tick(object sender, EventArgs e)
        {
            // Each tick handles one of three cases. If a port has been opened, the device is
            // verified. If the last search thread is still busy, the tick is skipped. Otherwise a
            // new search thread is started.
            if (ConnState)
            {
                Log.ToConsole(LogMsgType.Incoming, "搜尋到裝置並連接成功");
                // This runs on the UI thread and makes blocking device requests. When the device
                // is verified or a result panel is shown, searching stops. Otherwise the port is
                // closed and ConnState cleared, so the next tick starts a new search thread.
                if (InformationVerify())
                {
                    SearchDeviceTimer.Stop();
                }
                else
                {
                    ConnState = false;
                    if (comm != null)
                    {
                        comm.Close();
                    }
                }
            }
            else if (SearchDeviceThread.IsAlive || SearchDeviceThread.ThreadState.Equals(System.Threading.ThreadState.Running))
            {
                Log.ToConsole(LogMsgType.Incoming, "上一個時間點的搜尋持續中");
            }
            else
            {
                SearchDeviceThread = new Thread(SearchDeviceThreadStart);
                SearchDeviceThread.Start();
            }
        }

        public void CommunicatorTimer_Tick(object sender, EventArgs e)
        {
            // Polls the device every 120 ms while connected.
            Global.commProcess.AskRadios();
        }

        /// <summary>
        ///     開始搜尋
        /// </summary>
        private void SearchStart()
        {
            // A second call while the timer is already running returns here, so ConnState is not
            // cleared in the middle of a search that is already running.
            if (SearchDeviceTimer.IsEnabled)
            {
                return;
            }
            ConnState = false;
            SearchDeviceTimer.Start();
        }

        /// <summary>
        ///     裝置要求，斷線
        /// </summary>
        public void loseConnected()
        {
            // Called from the UI, from the Communicator as its loss callback, from DeviceRemove,
            // and from UpdatingThread when an update ends. If the window was connected, it returns
            // to the home panel on page 1 and clears OnConnected. In both cases it stops polling,
            // closes the port, clears the device information and starts searching again.
            ConnState = false;
            Log.ToConsole(LogMsgType.Normal, "loseConnected");
            if (Global.Config.OnConnected)
            {
                Global.Config.HomePanelVisibility = Visibility.Visible;
                Global.Config.MainPageNo = 1;
                Global.Config.OnConnected = false;
            }
            else
            {
                Log.ToConsole(LogMsgType.Error, "EEEEEEEEEEEOOOOOO");
            }
            CommunicatorTimer.Stop();
            if (comm != null)
            {
                comm.Close();
            }
            // Clearing the information also clears the version texts bound to it until the next
            // AskVersion fills them in.
            Global.Informations.Clear();
            SearchProcess();
        }

        public void SearchProcess()
        {
            // Every overlay panel is collapsed and only the searching panel is shown, so it does
            // not matter which screen was visible before. SearchStart does nothing if the timer is
            // already running.
            Global.Config.MainPanelIsEnabled = true;
            Global.Config.GrayScaleMaskVisibility = Visibility.Collapsed;
            Global.Config.SetBTPWPanelVisibility = Visibility.Collapsed;
            Global.Config.ReUpdatePanelVisibility = Visibility.Collapsed;
            Global.Config.NeedUpdatePanelVisibility = Visibility.Collapsed;
            Global.Config.UpdateFailedPanelVisibility = Visibility.Collapsed;
            Global.Config.UpdatingPanelVisibility = Visibility.Collapsed;
            Global.Config.SearchingPanelVisibility = Visibility.Visible;
            Global.Config.FwVersionPanelVisibility = Visibility.Collapsed;
            SearchStart();
        }

        /// <summary>
        /// Returning true stops the search timer. That happens either when the device is fully
        /// connected or when a result panel (update failed, or update needed) has been shown for
        /// the user. Returning false makes the caller close the port and search again.
        /// </summary>
        public bool InformationVerify()
        {
            var bootState = Global.commProcess.AskBootState();
            switch (bootState)
            {
                // The device is in its bootloader, so it is asked to reset into the application.
                // If it does not answer (null), the result is false and the search retries. If it
                // accepts (true), the result is also false, so the next search pass finds it again
                // once it has reset. If it refuses (false), the update-failed panel is shown and
                // searching stops.
                case BootState.BootLoader:
                    var isReset = Global.commProcess.SendReset(BootState.Application);
                    if (!isReset.HasValue)
                    {
                        return false;
                    }
                    if (isReset.Value)
                    {
                        return false;
                    }
                    Global.Config.SearchingPanelVisibility = Visibility.Collapsed;
                    Global.Config.UpdateFailedPanelVisibility = Visibility.Visible;
                    return true;

                case BootState.Application:
                    // A null result means the version request failed, and the search retries.
                    var isVersionMatched = checkFWVersion();
                    if (!isVersionMatched.HasValue)
                    {
                        return false;
                    }
                    // If the versions do not match, the need-update panel is shown and searching
                    // stops. Polling is not started and OnConnected stays false.
                    if (!isVersionMatched.Value)
                    {
                        Global.Config.NeedUpdatePanelVisibility = Visibility.Visible;
                        return true;
                    }
                    //Application
                    if (Global.commProcess.AskParameters() && Global.commProcess.AskSettings())
                    {
                        // If the user is on a page rather than the home panel, a message box
                        // explains the jump and the window returns to the home panel on page 1.
                        if (Global.Config.HomePanelVisibility == Visibility.Collapsed)
                        {
                            MessageBox.Show("Gpro 已連接，將為您跳回首頁", "Gpro 已連接", MessageBoxButton.OK);
                            Global.Config.HomePanelVisibility = Visibility.Visible;
                            Global.Config.MainPageNo = 1;
                        }
                        Global.Config.OnConnected = true;
                        Global.Config.SearchingPanelVisibility = Visibility.Collapsed;
                        Global.Config.FwVersionPanelVisibility = Visibility.Visible;
                        CommunicatorTimer.Start();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
            }
            // Any other boot state is treated as not verified, and the search retries.
            return false;
        }

        /// <summary>
        /// Returns null when the version request fails. Otherwise it compares only the first
        /// element of the software and firmware versions, so later elements may differ: with
        /// SwVersion [1,0,14] and FwVersion [1,2,3] the result is true.
        /// </summary>
        public bool? checkFWVersion()
        {
            if (!Global.commProcess.AskVersion())
            {
                return null;
            }
            if (Global.Informations.SwVersion[0] == Global.Informations.FwVersion[0])
            {
                return true;
            }
            Log.ToConsole(LogMsgType.Warning, "版本不符");
            return false;
        }

        /// <summary>
        /// Runs on a search thread started by the timer, or directly inside UpdatingThread's
        /// reconnect loop. Only the first device found for Informations.UsbID is used. If the port
        /// cannot be opened, ConnState is left unchanged. On success Global.commProcess is replaced
        /// before ConnState is set, so a reader that sees true already has the new process.
        /// </summary>
        public void comPortExist()
        {
            Log.ToConsole(LogMsgType.Normal, "搜尋執行緒啟動");
            var sw = new Stopwatch();
            sw.Reset();
            sw.Start();
            var devices = Communicator.findSerialDevices(Global.Informations.UsbID);
            sw.Stop();
            Log.ToConsole(LogMsgType.Warning, "搜尋時間 : " + sw.Elapsed.TotalMilliseconds);
            if (devices.Length == 0)
            {
                ConnState = false;
                Log.ToConsole(LogMsgType.Warning, "沒有搜尋到裝置");
                return;
            }
            // loseConnected and DeviceRemove are handed to the Communicator as callbacks, so a
            // dropped link or a removed device goes back through the normal disconnect path.
            comm = new Communicator(devices[0].PortName, loseConnected, DeviceRemove);
            if (!comm.Open())
            {
                Log.ToConsole(LogMsgType.Error, "有裝置卻無法開啟 COM Port");
                return;
            }
            Global.commProcess = new CommunicationProcess(comm);
            ConnState = true;
        }

        /// <summary>
        /// Hides the update dialogs and shows the updating panel, then starts the transfer thread
        /// and returns right away. It always returns true, so the result does not report whether
        /// the update worked.
        /// </summary>
        public bool FirmwareUpdate()
        {
            Global.Config.ReUpdatePanelVisibility = Visibility.Collapsed;
            Global.Config.NeedUpdatePanelVisibility = Visibility.Collapsed;
            Global.Config.UpdateFailedPanelVisibility = Visibility.Collapsed;
            Global.Config.UpdatingPanelVisibility = Visibility.Visible;
            // A new UpdateInfo is made and bound for each update, so text and progress start from
            // scratch. The transfer runs on its own background thread, so closing the window ends it.
            updateInfo = new UpdateInfo();
            Global.setBinding(txtUpdating, TextBlock.TextProperty, updateInfo, "StateText", BindingMode.OneWay);
            Global.setBinding(barUpdating, RangeBase.ValueProperty, updateInfo, "StatePercent", BindingMode.OneWay);
            var ft = new Thread(UpdatingThread) { IsBackground = true };
            ft.Start();
            return true;
        }

        /// <summary>
        /// The update runs these steps in order: reset the device into its bootloader, wait, reopen
        /// the port, send the image size, stream the image in packets, then reset into the
        /// application. Every outcome ends with a two-second pause and loseConnected, which
        /// restarts the normal search.
        /// </summary>
        public void UpdatingThread()
        {
            // The firmware image is read from an embedded application resource. Its length is cast
            // to int and used as the total byte count for the transfer.
            var uri = new Uri("/G_pro 1.0.14.bin", UriKind.Relative);
            using var image = Application.GetResourceStream(uri).Stream;
            var length = (int) image.Length;
            updateInfo.StateText = "Initial Device";
            // A null result (no answer) and false (refused) both fail this step.
            bool? isReset = Global.commProcess.SendReset(BootState.BootLoader);
            if (!isReset.HasValue || !isReset.Value)
            {
                updateInfo.StateText = "Initial Device Failed";
                Thread.Sleep(2000);
                loseConnected();
                return;
            }
            // The loop runs four times with 400 ms pauses, about 1.6 s in all, and adds one dot
            // each time.
            for (var i = 1; i < 5; i++)
            {
                updateInfo.StateText += ".";
                Thread.Sleep(400);
            }
            // This calls comPortExist directly every 200 ms until a port opens. There is no
            // attempt limit, and the loop ends only when ConnState becomes true. The accepted reset
            // closed the port, so ConnState is cleared first. A successful open also replaces
            // Global.commProcess, so the calls below talk to the reopened port.
            ConnState = false;
            do
            {
                updateInfo.StateText += ".";
                Thread.Sleep(200);
                comPortExist();
            }
            while (!ConnState);
            updateInfo.StateText = "Updating...";
            // A refused or unanswered step below ends the update as Failed, as the final reset does.
            if (!Global.commProcess.SetBinarySize(length))
            {
                updateInfo.StateText = "Failed";
                Thread.Sleep(2000);
                loseConnected();
                return;
            }
            // The device reports the packet size, and that sets the buffer size. The last Read may
            // return fewer bytes, so only readLength bytes are sent and counted.
            var packetsize = Global.commProcess.AskPacketSize();
            // Logging is switched off for the packet loop and switched back on both on the failure
            // path and after the loop.
            Log.LogState = false;
            var packet = new byte[packetsize];
            var sentLength = 0;
            while (sentLength < length)
            {
                // sentLength grows by what Read actually returned, so the loop ends once the full
                // image length has been read and sent.
                var readLength = image.Read(packet, 0, packetsize);
                if (!Global.commProcess.SendBinary(packet, 0, readLength))
                {
                    Log.LogState = true;
                    updateInfo.StateText = "Failed";
                    Thread.Sleep(2000);
                    loseConnected();
                    return;
                }
                sentLength += readLength;
                // StatePercent is scaled to 98 so the bar only reaches 100 after the final reset
                // to the application succeeds. For example, with a 40000-byte image and sentLength =
                // 20000, it shows 98 * 20000 / 40000 = 49. The product 98 * sentLength is int
                // arithmetic, so it stays exact only while the image is under about 21.9 MB.
                updateInfo.StatePercent = (98 * sentLength) / length;
            }
            Log.LogState = true;
            // Comparing to true means a null (unanswered) reset counts as a failure, the same as a
            // refused one.
            if (Global.commProcess.SendReset(BootState.Application) == true)
            {
                updateInfo.StatePercent = 100;
                updateInfo.StateText = "Success";
            }
            else
            {
                updateInfo.StateText = "Failed";
            }
            // The pause leaves the result text on screen before loseConnected resets the panels.
            Thread.Sleep(2000);
            loseConnected();
        }

        /// <summary>
        /// Handler for the device-removal event passed to the Communicator, which takes a
        /// System.Management EventArrivedEventArgs. It only logs and then runs the normal
        /// disconnect path.
        /// </summary>
        public void DeviceRemove(object sender, EventArrivedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Warning, "偵測到拔除裝置...");
            loseConnected();
        }

        /// <summary>
        ///     免責聲明的按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDisclaimer_Click(object sender, RoutedEventArgs e)
        {
            // The choice is saved, so Window_Loaded skips the disclaimer on later runs. Searching
            // starts before the disclaimer panel is hidden.
            Properties.Settings.Default.ShowDisclaimer = false;
            Properties.Settings.Default.Save();
            loseConnected();
            Global.Config.DisclaimerPanelVisibility = Visibility.Collapsed;
        }

        private void btnBTPW_H_Click(object sender, RoutedEventArgs e)
        {
            // Each time the dialog opens, the password fields and the error text are cleared, so
            // earlier input does not carry over.
            pwEnterNew.Password = "";
            pwConfirm.Password = "";
            txtEnterFailed.Visibility = Visibility.Collapsed;
            Global.Config.GrayScaleMaskVisibility = Visibility.Visible;
            Global.Config.SetBTPWPanelVisibility = Visibility.Visible;
        }

        #region 主畫面

        private void btnSetting_H_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnSetting_H Click ");
            // When offline, the user gets a notice but the settings page still opens.
            if (!Global.Config.OnConnected)
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/OfflineTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/OfflineTip/Content").InnerText;
                MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            Global.Config.MainPageNo = 0;
            Global.Config.HomePanelVisibility = Visibility.Collapsed;
        }

        private void btnParameter_H_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnParameter_H Click ");
            // When connected, the user must confirm before the parameter page opens, and choosing
            // No leaves the screen as it is. When offline, the user only gets a notice, and the
            // page still opens.
            if (Global.Config.OnConnected)
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/ParamTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/ParamTip/Content").InnerText;
                MessageBoxResult result = MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.No)
                    return;
            }
            else
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/OfflineTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/OfflineTip/Content").InnerText;
                MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            Global.Config.MainPageNo = 1;
            Global.Config.HomePanelVisibility = Visibility.Collapsed;
        }

        #endregion

        #region dispMode Config

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnSetting Click ");
            Global.Config.MainPageNo = 0;
            Global.Config.HomePanelVisibility = Visibility.Collapsed;
        }

        private void btnParameter_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnParameter Click ");
            // No confirmation is asked when already on page 1 or when offline.
            if (Global.Config.OnConnected && Global.Config.MainPageNo != 1)
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/ParamTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/ParamTip/Content").InnerText;
                MessageBoxResult result = MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.No)
                    return;
            }
            Global.Config.MainPageNo = 1;
            Global.Config.HomePanelVisibility = Visibility.Collapsed;
        }

        private void btnSettingLoad_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnSettingLoad_Click");
            // The whole file is read into memory and handed to Global.RecoverDatas. Only when that
            // succeeds and a device is connected are the settings sent with UpdateSettings and
            // read back with AskSettings. When offline, the recovered data is not sent to the
            // device.
            var openFileDialog = new OpenFileDialog
                                 {Filter = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/SetupFilter").InnerText};
            var result = openFileDialog.ShowDialog();
            if (result != true)
            {
                e.Handled = true;
                return;
            }
            var filename = openFileDialog.FileName;
            byte[] data;
            using (var fileStream = File.OpenRead(filename))
            {
                var reader = new BinaryReader(fileStream);
                data = reader.ReadBytes((int) fileStream.Length);
            }
            FileRecoveryState frState = Global.RecoverDatas(DataType.SettingData, data);
            // FileFormatFailed is tested as a flag, so any result that includes it counts.
            // UnSupportedVersion below is tested by equality, so it matches only when it is the
            // whole result.
            if ((frState & FileRecoveryState.FileFormatFailed) != 0)
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/FileFormatFailedTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/FileFormatFailedTip/Content").InnerText;
                MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (frState == FileRecoveryState.UnSupportedVersion)
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/UnSupportedVersionTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/UnSupportedVersionTip/Content").InnerText;
                MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (Global.commProcess == null || !Global.Config.OnConnected)
            {
                return;
            }
            // Reading back after the write makes the values held in the program match what the
            // device now reports.
            Global.commProcess.UpdateSettings();
            Global.commProcess.AskSettings();
            e.Handled = true;
        }

        #endregion

        private void btnSettingSave_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnSettingSave_Click");
            // When connected, the settings are refreshed from the device first, so the file holds
            // the device's current values. When offline, the values already held are saved.
            if (Global.Config.OnConnected)
            {
                Global.commProcess.AskSettings();
            }
            var data = Global.BackupDatas(DataType.SettingData);
            var savefileDialog = new SaveFileDialog {Filter = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/SetupFilter").InnerText};
            var result = savefileDialog.ShowDialog();
            if (result != true)
            {
                e.Handled = true;
                return;
            }
            var fileName = savefileDialog.FileName;
            using (var fileStream = File.Create(fileName))
            {
                var bw = new BinaryWriter(fileStream);
                // The backup bytes are written raw, with nothing added, and disposing the file
                // stream closes the file.
                bw.Write(data);
            }
            e.Handled = true;
        }

        private void btnParameterLoad_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnParameterLoad_Click");
            // Same flow as loading settings, but for parameter data, with UpdateParameters and
            // AskParameters.
            var openFileDialog = new OpenFileDialog{Filter = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/ParamFilter").InnerText};
            var result = openFileDialog.ShowDialog();
            if (result != true)
            {
                e.Handled = true;
                return;
            }
            var filename = openFileDialog.FileName;
            byte[] data;
            using (var fileStream = File.OpenRead(filename))
            {
                var reader = new BinaryReader(fileStream);
                data = reader.ReadBytes((int) fileStream.Length);
            }
            FileRecoveryState frState = Global.RecoverDatas(DataType.ParameterData, data);
            if ((frState & FileRecoveryState.FileFormatFailed) != 0)
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/FileFormatFailedTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/FileFormatFailedTip/Content").InnerText;
                MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (frState == FileRecoveryState.UnSupportedVersion)
            {
                string noticeTitle = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/UnSupportedVersionTip/Title").InnerText;
                string noticeContent = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/UnSupportedVersionTip/Content").InnerText;
                MessageBox.Show(noticeContent, noticeTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (Global.commProcess == null || !Global.Config.OnConnected)
            {
                return;
            }
            Global.commProcess.UpdateParameters();
            Global.commProcess.AskParameters();
            e.Handled = true;
        }

        private void btnParameterSave_Click(object sender, RoutedEventArgs e)
        {
            Log.ToConsole(LogMsgType.Normal, "btnParameterSave_Click");
            // Same flow as saving settings, but the parameters are refreshed from the device
            // before the backup.
            if (Global.Config.OnConnected)
            {
                Global.commProcess.AskParameters();
            }
            var data = Global.BackupDatas(DataType.ParameterData);
            var savefileDialog = new SaveFileDialog
                                 {Filter = Global.xmlDocument.Document.SelectSingleNode("/Lang/HomePage/ParamFilter").InnerText};
            var result = savefileDialog.ShowDialog();
            if (result != true)
            {
                e.Handled = true;
                return;
            }
            var filename = savefileDialog.FileName;
            using (var fileStream = File.Create(filename))
            {
                var bw = new BinaryWriter(fileStream);
                bw.Write(data);
            }
            e.Handled = true;
        }

        private void btnMenuHome_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the home panel and resets the frame to page 1.
            Global.Config.HomePanelVisibility = Visibility.Visible;
            Global.Config.MainPageNo = 1;
        }

        private void btnSetBTPW_OK_Click(object sender, RoutedEventArgs e)
        {
            var password = pwEnterNew.Password;
            int newPW;
            // The single | operators evaluate all three checks every time, so TryParse always
            // runs. The input must be exactly four characters, match the confirmation and parse as
            // an int. For example, "0123" passes and is sent as the int 123.
            if (password.Length != 4 | !password.Equals(pwConfirm.Password) | !int.TryParse(password, out newPW))
            {
                txtEnterFailed.Visibility = Visibility.Visible;
                return;
            }
            txtEnterFailed.Visibility = Visibility.Collapsed;
            // This dialog opens from btnBTPW_H, which the OnConnected binding enables only while
            // connected.
            Global.commProcess.SetPassword(newPW);
            Global.Config.GrayScaleMaskVisibility = Visibility.Collapsed;
            Global.Config.SetBTPWPanelVisibility = Visibility.Collapsed;
        }

        private void btnSetBTPW_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Global.Config.GrayScaleMaskVisibility = Visibility.Collapsed;
            Global.Config.SetBTPWPanelVisibility = Visibility.Collapsed;
        }

        private void btnMenuUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Polling stays stopped while the update confirmation is shown and, if the user
            // confirms, for the whole update. btnCancel_Click starts it again.
            CommunicatorTimer.Stop();
            Global.Config.MainPanelIsEnabled = false;
            Global.Config.GrayScaleMaskVisibility = Visibility.Visible;
            Global.Config.ReUpdatePanelVisibility = Visibility.Visible;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Global.Config.MainPanelIsEnabled = true;
            CommunicatorTimer.Start();
            Global.Config.ReUpdatePanelVisibility = Visibility.Collapsed;
            Global.Config.GrayScaleMaskVisibility = Visibility.Collapsed;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The result of FirmwareUpdate is ignored, because progress and the outcome are shown
            // through updateInfo.
            FirmwareUpdate();
        }
    }
}
