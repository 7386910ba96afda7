/*
 * Lets the user pick a device template, either from the locally saved list or from devices found
 * on the network, and manage the local list. Add, edit and delete change
 * LocalTemplateJson.ListTemplate and then rewrite the whole list to the template config file as
 * JSON. Opening the second tab, the refresh button or adding a device by IP starts a network
 * search and a 3-second timer; when it fires, the devices found so far are sorted, turned into
 * templates for the online grid, and the busy mask is hidden. OK stores the selection in
 * SelectedTemplate; the apply-all button also sets ApplyMode.
 */
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Theme;
using Newtonsoft.Json;
using SimpleMvvmToolkit.Lite;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;



namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_resTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_resTemplate : QuadaNixWindow
    {
        /// <summary>
        /// Used as a one-shot: each search starts it and the Tick handler stops it, so each search
        /// gets a single collection pass.
        /// </summary>
        DispatcherTimer m_dtimer;

        public wnd_resTemplate()
        {
            // Created before InitializeComponent, so it is non-null for any handler that runs
            // while the XAML loads.
            m_dtimer = new DispatcherTimer();
            this.InitializeComponent();
            this.InitControl();
        }

        private void InitControl()
        {
            // TimeSpan(days, hours, minutes, seconds, milliseconds): 3000 ms, so the found devices
            // are collected 3 seconds after a search starts.
            m_dtimer.Interval = new TimeSpan(0, 0, 0, 0, 3000);


            // The grid binds the shared list itself, not a copy, so the edits below act on the
            // same list that SaveTemplate writes.
            local_dg.ItemsSource = UserEdit.CommonData.LocalTemplateJson.ListTemplate;
            m_dtimer.Tick += m_dtimer_Tick;

            
           
        }

        void m_dtimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the handler runs once per search.
            m_dtimer.Stop();
            UserEdit.CommonData.DeviceListViewModel.SortDevices();

            // A new collection is built on each tick, so the online grid shows only the current
            // device list; these templates get no Title.
            var devices = new System.Collections.ObjectModel.ObservableCollection<DesignerTemplate>();
            foreach (var device in UserEdit.CommonData.DeviceListViewModel.DeviceList)
            {
                DesignerTemplate tool = new DesignerTemplate();
                tool.Density = device.Density;
                tool.DeviceIdom = device.DeviceType;
                tool.DeviceName = device.Name;
                tool.DevicePlatform = device.DevicePlatform;
                tool.IPAddr = device.IPAddr.ToString();
                tool.MHeight = device.Height;
                tool.MWidth = device.Width;

                devices.Add(tool);
            }

            online_dg.ItemsSource = devices;


            gridMask.Visibility = Visibility.Hidden;
            progressRing.IsIndeterminate = false;
        }

        private void edit_btn_Click(object sender, RoutedEventArgs e)
        {
            var template =  (sender as Button).DataContext as DesignerTemplate;
            // The dialog receives the live template, so this copy lets Cancel restore it with
            // SetData, while OK keeps the edits and saves the whole list.
            var tmp = template.Clone();
            var dialog = new wnd_addTemplate(template);
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool ret = (bool)dialog.ShowDialog();
            if (!ret)
            {
                template.SetData(tmp);
            }
            else
            {
                SaveTemplate();
            }
          
        }

        private void del_Click(object sender, RoutedEventArgs e)
        {
            UserEdit.CommonData.LocalTemplateJson.ListTemplate.Remove((sender as Button).DataContext as DesignerTemplate);
            SaveTemplate();
        }


        private void btn_addTemplate_Click(object sender, RoutedEventArgs e)
        {
            // New templates start as an Android phone, 400 x 800, density 1.0; the template is
            // added and saved only on OK and is dropped on cancel.
            var template = new DesignerTemplate() { Title="自定义模板.Custom Template",DevicePlatform = Enum_DevicePlatform.Android, DeviceIdom = Enum_DeviceIdom.Phone,MWidth=400,MHeight=800,Density=1.0f, };
            var dialog = new wnd_addTemplate(template);
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool ret = (bool)dialog.ShowDialog();
            if (ret)
            {
                UserEdit.CommonData.LocalTemplateJson.ListTemplate.Add(template);
                SaveTemplate();
            }
        }


        private void getOnline()
        {

            // BeginInvoke queues the work on the UI thread instead of running it inside the
            // current event handler.
            this.Dispatcher.BeginInvoke((Action)delegate()
                       {
                           UDPCollection.GetMultiNetIp();
                           m_dtimer.Start();

                           gridMask.Visibility = Visibility.Visible;
                           progressRing.IsIndeterminate = true;

                           // The message table and device list are cleared before the search, so
                           // the list the tick reads starts empty for this search.
                           HelperCollection.DicMsgManager.Clear();
                           UserEdit.CommonData.DeviceListViewModel.DeviceList.Clear();
                           CmdManager.SearchNetMobleDevices();
                       });
        }



        private void tab_main_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as the data grids; checking
            // e.Source limits this to the tab control's own changes.
            if (e.Source is TabControl)
            {
                // Index 1 is the online tab; leaving it stops a pending timer so no collection
                // pass runs for a hidden tab.
                if (tab_main.SelectedIndex == 1)
                {
                    getOnline();
                }
                else
                {
                    m_dtimer.Stop();
                }
            }
        }

        private void setOnline_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            getOnline();
        }

        private void btn_cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The dialog stays open when nothing is selected in the current tab.
            if (SelectTemplate())
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Set only by SelectTemplate, from the grid of the current tab.
        /// </summary>
        public DesignerTemplate SelectedTemplate;

        private bool SelectTemplate()
        {
            bool ret = false;
            // Index 0 reads the local grid and index 1 the online grid; any other index returns
            // false.
            switch (tab_main.SelectedIndex)
            {
                case 0:
                    if (local_dg.SelectedItem != null)
                    {
                        SelectedTemplate = local_dg.SelectedItem as DesignerTemplate;
                        ret = true;
                    }
                    break;

                case 1:
                    if (online_dg.SelectedItem != null)
                    {
                        SelectedTemplate = online_dg.SelectedItem as DesignerTemplate;
                        ret = true;
                    }
                    break;
            }
            
            return ret;
        }


        /// <summary>
        /// Keeps the enum's default unless the apply-all button is used; plain OK leaves it
        /// unchanged.
        /// </summary>
        public Enum_TemplateApplyMode ApplyMode;

        /// <summary>
        /// Writes the full local template list as JSON; a write or serialize error is shown, and the
        /// list stays in memory only.
        /// </summary>
        private void SaveTemplate()
        {
            try
            {
                var json = JsonConvert.SerializeObject(UserEdit.CommonData.LocalTemplateJson);
                if(!string.IsNullOrEmpty(json))
                   File.WriteAllText(ConfigBase.TemplateConfigFileName, json);
            }
            catch (Exception ex)
            {
                var dialog = new PopupWindow();
                dialog.Owner = this;
                dialog.ShowMessage(ex.Message, EnumButtonStyle.OK, EnumWndMessageType.ERROR);
            }
           
        }

        private void AddmobileDevice(object sender, RoutedEventArgs e)
        {
            wnd_AddMobileDevice dialog = new wnd_AddMobileDevice();
            dialog.Owner = this;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool ret = (bool)dialog.ShowDialog();

            if (ret)
            {
                // Unlike getOnline, this runs directly and does not clear the device list or
                // message table, so the tick lists earlier devices together with any new one.
                UDPCollection.GetMultiNetIp();
                m_dtimer.Start();

                gridMask.Visibility = Visibility.Visible;
                progressRing.IsIndeterminate = true;
                CmdManager.GetMobleDevice(dialog.IPAddr);
            }
        }

        private void btn_applayAll_Click(object sender, RoutedEventArgs e)
        {
            if (SelectTemplate())
            {
                // ApplyMode is set only once a template is selected, just before the dialog
                // closes.
                ApplyMode = Enum_TemplateApplyMode.ApplyAllPage;
                this.DialogResult = true;
            }
        }
    }
}
