/*
 * A dialog that searches the network for mobile devices, lists them and starts an upgrade on the
 * ones the user selects. Each search, whether on load or on refresh, clears the shared message and
 * device lists and sends the search. It then shows a mask with a spinning progress ring and starts
 * a 3-second timer. When the timer ticks, it stops itself, sorts the shared device list view
 * model, binds it, and hides the mask. Devices can also be added by IP through a child dialog.
 */
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Theme;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UserEdit;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_sendToMobile.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_sendToMobile : QuadaNixWindow
    {
        #region 变量参数


        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        #endregion

        #region 构造函数

        public wnd_sendToMobile()
        {
            InitializeComponent();
            InitEvents();
        }

        private void InitEvents()
        {
            // Removing the handler before adding it keeps the subscription single, even if
            // InitEvents runs more than once.
            this.Loaded -= quadaNixWindow_Loaded;
            this.Loaded += quadaNixWindow_Loaded;

            // 3000 ms is the interval, so results are shown 3 seconds after a search starts.
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            this.dispatcherTimer.Tick -= dispatcherTimer_tick;
            this.dispatcherTimer.Tick += dispatcherTimer_tick;
        }


        #endregion

        #region

        private void quadaNixWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SearchOnline();
        }

        private void dispatcherTimer_tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes each search produce exactly one tick.
            dispatcherTimer.Stop();
            UserEdit.CommonData.DeviceListViewModel.SortDevices();
            // The list is only bound after the wait, once the search has had time to fill it.
            this.DataContext = UserEdit.CommonData.DeviceListViewModel;
            gridMask.Visibility = Visibility.Hidden;
            progressRing.IsIndeterminate = false;


        }


        /// <summary>
        /// 全部选择
        /// </summary>
        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var device in UserEdit.CommonData.DeviceListViewModel.DeviceList)
            {
                device.IsSelected = true;
            }
        }

        /// <summary>
        /// 取消全部选择
        /// </summary>
        private void SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var device in UserEdit.CommonData.DeviceListViewModel.DeviceList)
            {
                device.IsSelected = false;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // Only devices marked IsSelected get StartUpgrade. This handler leaves the dialog
            // open.
            foreach (var device in UserEdit.CommonData.DeviceListViewModel.DeviceList)
            {
                if (device.IsSelected)
                {
                    // 发送
                    device.StartUpgrade();
                }
            }
        }

        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            SearchOnline();
        }

        private void SearchOnline()
        {
            UDPCollection.GetMultiNetIp();
            // 开启定时器，等待搜索结果
            dispatcherTimer.Start();

            gridMask.Visibility = Visibility.Visible;
            progressRing.IsIndeterminate = true;

            // Both lists are cleared before the search is sent, so replies to a previous search
            // are not mixed into the new results.
            HelperCollection.DicMsgManager.Clear();
            UserEdit.CommonData.DeviceListViewModel.DeviceList.Clear();
            CmdManager.SearchNetMobleDevices();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stopping the timer means a pending tick cannot update the window after it has
            // closed.
            dispatcherTimer.Stop();
            base.OnClosing(e);
        }

        #endregion


        

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            wnd_AddMobileDevice window = new wnd_AddMobileDevice();
            window.Owner = this;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // Only an explicit true from the child dialog leads to a lookup of the entered IP
            // address.
            if (window.ShowDialog() == true)
            {
                CmdManager.GetMobleDevice(window.IPAddr);
            }
        }
    }
}
