/*
 * Dialog for adding or editing a custom command; it binds straight to the object passed in, so
 * edits land on that object live. On OK it tells the main view model that the action list changed:
 * always when adding, and when editing only if the object now differs from a clone taken at open.
 * Cancel only sets a false result, and the caller undoes any edits.
 */
using quadaNix.Common;
using quadaNix.GFigure;
using quadaNix.GFigure.Controls;
using quadaNix.Main.Models;
using quadaNix.Theme;
using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;





namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_addCustomCmd.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_addCustomCmd : QuadaNixWindow
    {
        /// <summary>
        /// Snapshot of the command as opened, compared on OK to detect edits; it stays null when
        /// the data context is not a CustomCmd.
        /// </summary>
        private CustomCmd cmdBack = null;
        private bool m_isEdit=false;
        public wnd_addCustomCmd(object dataContext,bool isEdit=false)
        {
            this.InitializeComponent();

            // 在此点下面插入创建对象所需的代码。
            this.DataContext = dataContext;
            m_isEdit = isEdit;
            if (dataContext is CustomCmd)
            {
                cmdBack = (dataContext as CustomCmd).Clone();
            }
        }

        /// <summary>
        /// Handles the Click event of the btn_ok control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {

            if (!m_isEdit)
            {
               UserEdit.CommonData.CMainWindowViewModel.ActionManagerCollectionOnChange();
            }
            else if ((this.DataContext is CustomCmd) && cmdBack != null)
            {
                // IsEqual compares the untouched snapshot with the live, possibly edited context.
                if (!cmdBack.IsEqual(this.DataContext))
                {
                    UserEdit.CommonData.CMainWindowViewModel.ActionManagerCollectionOnChange();
                }
            }
            
            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }


        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        
    }
}
