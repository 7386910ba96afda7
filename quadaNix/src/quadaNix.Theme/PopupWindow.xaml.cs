using System.Windows;
using System.Windows.Media;

namespace quadaNix.Theme
{
    /// <summary>
    /// The message box of the programs: a message with a sign for its kind and OK or Yes/No buttons.
    /// </summary>
    public partial class PopupWindow : QuadaNixWindow
    {
        /// <summary>
        /// The answer; closing the window without a button leaves CANCEL.
        /// </summary>
        private EnumDialogResult _result = EnumDialogResult.CANCEL;

        public PopupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the message modally and returns the button pressed, or CANCEL when the window was
        /// closed without one. Without an Owner the window is centred on the screen.
        /// </summary>
        public EnumDialogResult ShowMessage(string message, EnumButtonStyle buttonStyle, EnumWndMessageType messageType)
        {
            tb_message.Text = message;
            btn_ok.Visibility = buttonStyle == EnumButtonStyle.OK ? Visibility.Visible : Visibility.Collapsed;
            btn_yes.Visibility = buttonStyle == EnumButtonStyle.YESORNO ? Visibility.Visible : Visibility.Collapsed;
            btn_no.Visibility = btn_yes.Visibility;
            switch (messageType)
            {
                case EnumWndMessageType.OK:
                    ShowKind("Theme_Title_OK", "\u2714", Brushes.SeaGreen);
                    break;
                case EnumWndMessageType.WARNING:
                    ShowKind("Theme_Title_Warning", "!", Brushes.DarkOrange);
                    break;
                case EnumWndMessageType.ERROR:
                    ShowKind("Theme_Title_Error", "\u2716", Brushes.Firebrick);
                    break;
                case EnumWndMessageType.QUESTION:
                    ShowKind("Theme_Title_Question", "?", Brushes.SteelBlue);
                    break;
            }
            if (Owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            ShowDialog();
            return _result;
        }

        private void ShowKind(string titleKey, string sign, Brush signBrush)
        {
            SetResourceReference(TitleProperty, titleKey);
            tb_sign.Text = sign;
            tb_sign.Foreground = signBrush;
        }

        private void Answer(EnumDialogResult result)
        {
            _result = result;
            Close();
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            Answer(EnumDialogResult.OK);
        }

        private void btn_yes_Click(object sender, RoutedEventArgs e)
        {
            Answer(EnumDialogResult.YES);
        }

        private void btn_no_Click(object sender, RoutedEventArgs e)
        {
            Answer(EnumDialogResult.NO);
        }
    }
}
