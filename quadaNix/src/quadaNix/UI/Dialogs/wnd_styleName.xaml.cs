using quadaNix.Theme;
using System.Windows;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// 样式名称: asks for the name a control's style is saved under (tb_styleName).
    /// </summary>
    public partial class wnd_styleName : QuadaNixWindow
    {
        public wnd_styleName()
        {
            InitializeComponent();
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
