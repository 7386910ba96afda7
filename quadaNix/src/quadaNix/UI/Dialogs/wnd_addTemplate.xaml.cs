/*
 * A modal dialog that shows whatever data context the caller passes in and reports the user's
 * choice through DialogResult, which ShowDialog returns to the caller.
 */
using quadaNix.Theme;
using System.Windows;
using SimpleMvvmToolkit;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure;
using quadaNix.Config.Models;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for wnd_addTemplate.xaml
    /// </summary>
    public partial class wnd_addTemplate : QuadaNixWindow
    {

        /// <summary>
        /// 窗口构造函数
        /// </summary>
        public wnd_addTemplate(object dataContext)
        {
            InitializeComponent();
			// The context is set after InitializeComponent, so the bindings declared in the XAML
			// resolve against the caller's object.
			this.DataContext = dataContext;
        }



        #region 事件处理

        /// <summary>
        /// 点击确认按钮，返回resut为true
        /// </summary>
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {            
            // Setting DialogResult also closes the modal window, and the caller's ShowDialog then
            // returns true.
            this.DialogResult = true;
        }

        /// <summary>
        /// 点击取消按钮，返回resut为false
        /// </summary>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {            
            this.DialogResult = false;
        }

        #endregion
    }
}
