/*
 * A dialog for setting up a check-button command, either as a preset device command (input type,
 * channel, control type, IP) or as a list of custom network or serial commands. Init fills the
 * combo boxes with localized labels, and changing the input type rebuilds the control-type list.
 * Window_Loaded takes a snapshot of the current selections into private fields. When the window
 * unloads, IsEdit compares that snapshot with the controls, and any difference sets the shared
 * NeedSave flag. Custom commands are added, edited and removed in the list bound as the grid's
 * DataContext, so that context must be an IList.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using quadaNix.GFigure.Controls;
using SimpleMvvmToolkit;
using quadaNix.Theme;
using quadaNix.GFigure;
using quadaNix.Config.Models;
using UserEdit;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_editCheckBtnCommand.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_editCheckBtnCommand : QuadaNixWindow
    {
        #region 变量参数

        /// <summary>
        /// These fields hold the snapshot written by Window_Loaded. Their initial values only
        /// matter until the window has loaded.
        /// </summary>
        private bool? IsSystemCmd = null;
        private EnumSystemCmdype CMDType = EnumSystemCmdype.INPUT;
        private string ipaddr;
        private int inputID;
        private int outputID;
        private EnumCMDType controlType = EnumCMDType.MUTE;
        #endregion






        #region 构造函数

        /// <summary>
        /// Init must run after InitializeComponent, because it fills combo boxes that the XAML
        /// creates.
        /// </summary>
        public wnd_editCheckBtnCommand()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            Dictionary<EnumSystemCmdype, string> dicinputtype = new Dictionary<EnumSystemCmdype, string>();
            // The labels come from localized string resources, looked up by key.
            dicinputtype.Add(EnumSystemCmdype.INPUT, this.TryFindResource("STR_INPUT").ToString());
            dicinputtype.Add(EnumSystemCmdype.OUTPUT, this.TryFindResource("STR_OUTPUT").ToString());
            dicinputtype.Add(EnumSystemCmdype.SYSTEM, this.TryFindResource("STR_SYSTEM").ToString());
            dicinputtype.Add(EnumSystemCmdype.MATRIX, this.TryFindResource("STR_MATRIX").ToString());
            cbox_inputType.ItemsSource = dicinputtype;

            // Keys run from 0 to 63 and each label is one higher, so key 5 shows as "6". The same
            // dictionary instance feeds both channel boxes.
            Dictionary<int, string> diccount = new Dictionary<int, string>();
            for (int i = 0; i < 64; i++)
            {
                diccount.Add(i, (i + 1).ToString());
            }
            cbox_chan_in.ItemsSource = diccount;
            cbox_chan_out.ItemsSource = diccount;

            Dictionary<EnumCMDType, string> diccontrol = new Dictionary<EnumCMDType, string>();
            diccontrol.Add(EnumCMDType.MUTE, this.TryFindResource("STR_MUTE").ToString());
            diccontrol.Add(EnumCMDType.PHANT, this.TryFindResource("STR_PHANT").ToString());
            diccontrol.Add(EnumCMDType.PHASE, this.TryFindResource("STR_PHASE").ToString()); 
            cbox_controlType.ItemsSource = diccontrol;
        }
        #region 自定义命令

        
            /// <summary>
        /// 编辑
        /// </summary>
        private void button_edit_Click(object sender, RoutedEventArgs e)
        {
            // The command comes from the clicked row's DataContext.
            CustomCmd cummand = (sender as Button).DataContext as CustomCmd;
            // The copy is taken before the editor opens. If the editor returns false, SetData
            // restores the command's fields from this copy.
            CustomCmd cloneCummand = cummand.Clone();
            wnd_addCustomCmd window = new wnd_addCustomCmd(cummand, true);
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // This gives the editor's first grid row star sizing before it is shown.
            window.grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            var resuleValue = window.ShowDialog();
            // Only an explicit false restores the copy. A null result keeps whatever edits were
            // made.
            if (resuleValue == false)
            {
                cummand.SetData(cloneCummand);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void button_del_Click(object sender, RoutedEventArgs e)
        {
            (dg.DataContext as System.Collections.IList).Remove((sender as Button).DataContext);
            
        }

        /// <summary>
        /// 添加
        /// </summary>
        private void addBtn_Click(object sender, RoutedEventArgs e)
        {
            // The new command starts out as UDP with hex encoding, port 50000 and the limited
            // broadcast address 255.255.255.255. It is only added to the list if the editor is
            // confirmed.
            CustomCmd customCmd = new CustomCmd()
            {
                CMD = "",
                CmdCode = EnumCode.HEX,
                CMDType = EnumProtocolType.UDP,
                CmdActionType = EnumCommandActionType.Checked,
                DelayTime = 0, Port = 50000,
                IPAddr = "255.255.255.255"
            };
            wnd_addCustomCmd window = new wnd_addCustomCmd(customCmd,false);
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            window.grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            if ((bool)window.ShowDialog())
            {
                if (window.DataContext is CustomCmd)
                {
                    CustomCmd custom = (CustomCmd)window.DataContext;
                    // RS232 and RS485 are serial links, so the port is cleared before the command
                    // is added.
                    if (custom.CMDType == EnumProtocolType.RS232 || custom.CMDType == EnumProtocolType.RS485)
                    {
                        custom.Port = null;
                    }
                    (dg.DataContext as System.Collections.IList).Add(custom);
                }
            }
        }

        /// <summary>
        /// cboxinputType值发生改变时
        /// </summary>
        private void cbox_inputType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The control-type choices are rebuilt to suit the new input type: SYSTEM offers MUTE;
            // INPUT offers MUTE, PHANT and PHASE; OUTPUT offers MUTE and PHASE.
            KeyValuePair<EnumSystemCmdype, string> pair = (KeyValuePair<EnumSystemCmdype, string>)cbox_inputType.SelectedItem;
            EnumSystemCmdype type = pair.Key;
            Dictionary<EnumCMDType, string> diccontrol = new Dictionary<EnumCMDType, string>();

            switch (type)
            {
                case EnumSystemCmdype.SYSTEM:

                    diccontrol.Add(EnumCMDType.MUTE, this.TryFindResource("STR_MUTE").ToString());
                    cbox_controlType.ItemsSource = diccontrol;
                    break;
                case EnumSystemCmdype.INPUT:
                    diccontrol.Add(EnumCMDType.MUTE, this.TryFindResource("STR_MUTE").ToString());
                    diccontrol.Add(EnumCMDType.PHANT, this.TryFindResource("STR_PHANT").ToString());
                    diccontrol.Add(EnumCMDType.PHASE, this.TryFindResource("STR_PHASE").ToString());
                    cbox_controlType.ItemsSource = diccontrol;
                    break;
                case EnumSystemCmdype.OUTPUT:
                    diccontrol.Add(EnumCMDType.MUTE, this.TryFindResource("STR_MUTE").ToString());
                    diccontrol.Add(EnumCMDType.PHASE, this.TryFindResource("STR_PHASE").ToString());
                    cbox_controlType.ItemsSource = diccontrol;
                    break;
                // For MATRIX the ItemsSource is not replaced, so cbox_controlType keeps the items
                // it had before.
                case EnumSystemCmdype.MATRIX:
                    break;
                default:
                    break;
            }
        }
        #endregion
        


        /// <summary>
        /// 关闭窗口时若命令有修改则标记需要保存
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // This uses the snapshot taken in Window_Loaded, so Loaded must have run before
            // Unloaded for the comparison to mean anything.
            if (IsEdit())
            {

                UserEdit.CommonData.CMainWindowViewModel.NeedSave = true;
            }
        }

        #endregion

        /// <summary>
        /// The snapshot records the preset flag and the input type, plus only the fields that
        /// matter for that type. For example, INPUT stores the control type, the input channel
        /// index and the IP text. MATRIX and MATRIX_VIDEO store both channel indexes and the IP.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IsSystemCmd = rbtn_preset.IsChecked;
            CMDType = ((KeyValuePair<EnumSystemCmdype, string>)cbox_inputType.SelectedItem).Key;
            switch (CMDType)
            {
                case EnumSystemCmdype.INPUT:
                    controlType = ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key;
                    inputID = cbox_chan_in.SelectedIndex;                  
                    ipaddr = tBox_ip.Text;
                    break;
                case EnumSystemCmdype.OUTPUT:
                    controlType = ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key;
                    outputID = cbox_chan_out.SelectedIndex;                    
                    ipaddr = tBox_ip.Text;
                    break;
                case EnumSystemCmdype.MATRIX:
                    inputID = cbox_chan_in.SelectedIndex;
                    outputID = cbox_chan_out.SelectedIndex;                    
                    ipaddr = tBox_ip.Text;
                    break;
                case EnumSystemCmdype.SYSTEM:
                    controlType = ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key;                    
                    ipaddr = tBox_ip.Text;
                    break;
                case EnumSystemCmdype.MATRIX_VIDEO:
                    inputID = cbox_chan_in.SelectedIndex;
                    outputID = cbox_chan_out.SelectedIndex;                    
                    ipaddr = tBox_ip.Text;
                    break;
            }
        }

        /// <summary>
        /// The method returns true at the first difference it finds. A change of preset flag or of
        /// input type counts as an edit before any per-type field is compared.
        /// </summary>
        private bool IsEdit()
        {
            // 系统命令和普通命令
            if (IsSystemCmd != rbtn_preset.IsChecked)
                return true;
            if (CMDType != ((KeyValuePair<EnumSystemCmdype, string>)cbox_inputType.SelectedItem).Key)
                return true;
            // The switch uses the snapshot type. That is safe here because a different current
            // type has already returned true above.
            switch (CMDType)
            {
                case EnumSystemCmdype.INPUT:
                    if (controlType != ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key
                    || inputID != cbox_chan_in.SelectedIndex 
                    || ipaddr != tBox_ip.Text)
                        return true;
                    break;
                case EnumSystemCmdype.OUTPUT:
                    if (controlType != ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key
                    || outputID != cbox_chan_out.SelectedIndex 
                    || ipaddr != tBox_ip.Text)
                        return true;
                    break;
                case EnumSystemCmdype.MATRIX:
                    if (inputID != cbox_chan_in.SelectedIndex
                    || outputID != cbox_chan_out.SelectedIndex 
                    || ipaddr != tBox_ip.Text)
                        return true;
                    break;
                case EnumSystemCmdype.SYSTEM:
                    if (controlType != ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key                       
                    || ipaddr != tBox_ip.Text)
                        return true;
                    break;
                case EnumSystemCmdype.MATRIX_VIDEO:
                    if (inputID != cbox_chan_in.SelectedIndex
                    || outputID != cbox_chan_out.SelectedIndex 
                    || ipaddr != tBox_ip.Text)
                        return true;
                    break;
                default:
                    break;
            }
            // Reaching this point means every field recorded for this type still matches, or the
            // type has no case in the switch.
            return false;
        }
    }



    
}
