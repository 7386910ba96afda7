/*
 * Lists the custom commands held in the window's DataContext, which must be an IList, and lets the
 * user add, edit or remove them through row buttons. Editing opens wnd_addCustomCmd on the live
 * command and restores a clone when that dialog is cancelled. Adding builds a default UDP command
 * and appends it only on OK. Removing takes effect at once, with no confirmation.
 */
using quadaNix.Config;
using quadaNix.GFigure;
using quadaNix.GFigure.Controls;
using quadaNix.Theme;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_editCommand.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_editCommand : QuadaNixWindow
    {
        public wnd_editCommand()
        {
            this.InitializeComponent();
          
        }


        private void EditCmd(object sender, RoutedEventArgs e)
        {
            var cmd = (sender as Button).DataContext as CustomCmd;
            // The dialog edits cmd directly, so this copy is taken first and written back with
            // SetData if the user cancels.
            CustomCmd Tmpcmd = cmd.Clone();

            var dialog = new wnd_addCustomCmd(cmd,true);
            
            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool ret = dialog.ShowDialog().Value;
            if (!ret)
                cmd.SetData(Tmpcmd);
        }


        private void DelCallCmd(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IList).Remove((sender as Button).DataContext);

        }

        private void addCallCmd(object sender, RoutedEventArgs e)
        {
            CustomCmd cmd = new CustomCmd() 
            { 
                CMD = "",
                CmdCode= EnumCode.HEX,
                CMDType = EnumProtocolType.UDP,
                DelayTime=0,
                Port=50000,
                CmdActionType= EnumCommandActionType.Clicked,
                IPAddr="127.0.0.1"
            };
            var dialog = new wnd_addCustomCmd(cmd);

            dialog.Owner = Application.Current.MainWindow;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool ret = dialog.ShowDialog().Value;
            if (ret)
            {
                if (dialog.DataContext is CustomCmd)
                {
                    // Serial types (RS232 or RS485) have no port, so Port is cleared to null
                    // before the command joins the list.
                    var newcmd = (CustomCmd)dialog.DataContext;

                    //串口时删除端口号
                    if (newcmd.CMDType == EnumProtocolType.RS232 || newcmd.CMDType == EnumProtocolType.RS485)
                        newcmd.Port = null;
                    (this.DataContext as IList).Add(newcmd);
                }
                   
            }
        }

        
    }
}
