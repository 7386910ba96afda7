/*
 * Collects input count, output count, module ID and IP address for a video mixer and exposes them
 * as public fields. The fields start with defaults (8 inputs, 8 outputs, empty ID, margins of 1,
 * loopback address) and OK overwrites them. OK closes with a true result only when both counts
 * parse, neither exceeds 64 and the IP passes Lib.IsValidIP; otherwise an error popup is shown and
 * the dialog stays open.
 */
using quadaNix.Common;
using quadaNix.Theme;
using System;
using System.Net;
using System.CodeDom.Compiler;
using System.Windows;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_setVideoMixer.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_setVideoMixer : QuadaNixWindow
    {
        public int ReInputNum;
        public int ReOutputNum;
        public string ReModuleID;
        /// <summary>
        /// LineMargin_X and LintMargin_Y only get their defaults here; OK does not change them.
        /// </summary>
        public int LineMargin_X;
        public int LintMargin_Y;
        public IPAddress IPAddr;

        public wnd_setVideoMixer()
        {
            ReInputNum = 8;
            ReOutputNum = 8;
            ReModuleID = string.Empty;
            LineMargin_X = 1;
            LintMargin_Y = 1;
            IPAddr = IPAddress.Parse("127.0.0.1");

            this.InitializeComponent();
        }


        private void btn_ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A non-numeric input or output count throws here; the error is shown and the dialog
            // stays open.
            try
            {
                // The fields are assigned before validation, so a rejected OK (a count over 64 or
                // a bad IP) still leaves the new counts and ID in the fields.
                this.ReInputNum = Int32.Parse(cbox_input.Text.Trim());
                this.ReOutputNum = Int32.Parse(cbox_output.Text.Trim());
                this.ReModuleID = tBox_moduleId.Text.Trim();

                // Example: 64 inputs pass, while 65 inputs show the error and keep the dialog
                // open.
                if (ReOutputNum > 64 || ReInputNum > 64)
                {
                    var dialog = new PopupWindow();
                    dialog.Owner = this;
                    string text =this.TryFindResource("MSG_Error_OverInputOutput").ToString();
                    dialog.ShowMessage(text,EnumButtonStyle.OK,EnumWndMessageType.ERROR);
                    return;
                }

                if (Lib.IsValidIP(tBox_ip.Text.Trim()))
                {
                    // The same trimmed text that passed IsValidIP is parsed into the address.
                    this.IPAddr = IPAddress.Parse(tBox_ip.Text.Trim());
                    this.DialogResult = true;
                }
                else
                {
                    var dialog = new PopupWindow();
                    dialog.Owner = this;
                    string text = this.TryFindResource("MSG_Error_IP").ToString();
                    dialog.ShowMessage(text, EnumButtonStyle.OK, EnumWndMessageType.ERROR);
                }
            }
            catch (Exception ex)
            {
                // Besides non-numeric text, a count too large for Int32, such as 3000000000, also
                // ends here with the exception's message.
                var dialog = new PopupWindow();
                dialog.Owner = this;
                dialog.ShowMessage(ex.Message, EnumButtonStyle.OK, EnumWndMessageType.ERROR);
            }
        }

        private void btn_cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
