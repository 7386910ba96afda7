/*
 * Modal dialog that collects a search IP, a replacement IP and a page range. The caller's page
 * dictionary gets one extra entry for the all-pages choice and becomes the range combo box source.
 * Apply validates the two trimmed IP boxes in order and stops at the first invalid one with an
 * error popup. Only when both pass does it store the parsed addresses and selected index and close
 * with a true DialogResult.
 */
using quadaNix.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_replaceIp.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_replaceIp : QuadaNixWindow
    {

        /// <summary>
        /// These three stay null or zero until Apply succeeds.
        /// </summary>
        public System.Net.IPAddress SearchIP = null;
        public System.Net.IPAddress ReplaceIP = null;
        public int ReplacePageIndex;

        public wnd_replaceIp(Dictionary<int,string> dicPage)
        {
            InitializeComponent();
            initPage(dicPage);
        }

        /// <summary>
        /// 添加所有选项
        /// </summary>
        /// <param name="dicPage">只读取所有页</param>
        void initPage(Dictionary<int, string> dicPage)
        {
            // The new key equals the current count, so pages keyed 0 to n-1 give the all-pages
            // entry key n; for example, three pages (0, 1, 2) gain key 3. This adds to the
            // caller's own dictionary, and Add throws if a key already equals Count.
            dicPage.Add(dicPage.Count, (TryFindResource("l_wnd_replaceip_choiceAll")).ToString());

            cbox_range.ItemsSource = dicPage;
            this.cbox_range.DisplayMemberPath = "Value";
            this.cbox_range.SelectedValuePath = "Key";
            // Preselects the last listed item, which is normally the all-pages entry just added.
            this.cbox_range.SelectedIndex = dicPage.Count - 1;
        }

        /// <summary>
        /// 保存结果并关闭对话框
        /// </summary>
        void OnApplyClick(object sender, RoutedEventArgs e)
        {
            if (!quadaNix.Common.Lib.IsValidIP(this.tBox_searchip.Text.Trim()))
            {
                PopupWindow wnd = new PopupWindow();
                wnd.Owner = this;
                var message = TryFindResource("l_wnd_addmobiledevice_iperror2").ToString();
                wnd.ShowMessage(message, EnumButtonStyle.OK, EnumWndMessageType.ERROR);

                // Focusing and selecting the rejected text lets the user retype it at once while
                // the dialog stays open.
                this.tBox_searchip.Focus();
                this.tBox_searchip.SelectAll();
            }
            else if (!quadaNix.Common.Lib.IsValidIP(this.tBox_replaceip.Text.Trim()))
            {
                PopupWindow wnd = new PopupWindow();
                wnd.Owner = this;
                var message = TryFindResource("l_wnd_addmobiledevice_iperror2").ToString();
                wnd.ShowMessage(message, EnumButtonStyle.OK, EnumWndMessageType.ERROR);

                this.tBox_replaceip.Focus();
                this.tBox_replaceip.SelectAll();
            }
            else
            {
                this.SearchIP = System.Net.IPAddress.Parse(this.tBox_searchip.Text.Trim());
                this.ReplaceIP = System.Net.IPAddress.Parse(this.tBox_replaceip.Text.Trim());
                // Stores the combo box position, not its SelectedValue key, so with pages keyed 0
                // to n-1 the all-pages choice yields n, the caller's original page count.
                this.ReplacePageIndex = this.cbox_range.SelectedIndex;
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// 取消对话框
        /// </summary>
        void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
