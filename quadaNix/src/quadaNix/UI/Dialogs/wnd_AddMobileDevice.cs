/*
 * Modal dialog that asks for one IP address. Apply checks the trimmed text with Lib.IsValidIP and,
 * on failure, shows an error popup owned by this window while the dialog stays open. Otherwise it
 * parses the text into IPAddr and closes with a true DialogResult, and Cancel closes with false.
 */
using quadaNix.Theme;
using System.Windows;
namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_AddMobileDevice.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_AddMobileDevice : QuadaNixWindow
    {
        /// <summary>
        /// Stays null unless Apply passes validation, so it is meaningful only after a true
        /// DialogResult.
        /// </summary>
        public System.Net.IPAddress IPAddr = null;
        public wnd_AddMobileDevice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 保存结果并关闭对话框
        /// </summary>
        void OnApplyClick(object sender, RoutedEventArgs e)
        {
            if (!quadaNix.Common.Lib.IsValidIP(this.tBox_ip.Text.Trim()))
            {
                PopupWindow wnd = new PopupWindow();
                wnd.Owner = this;
                var message = TryFindResource("l_wnd_addmobiledevice_iperror2").ToString();
                wnd.ShowMessage(message, EnumButtonStyle.OK, EnumWndMessageType.ERROR);
            }
            else
            {
                IPAddr = System.Net.IPAddress.Parse(this.tBox_ip.Text.Trim());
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
