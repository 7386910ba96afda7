/*
 * Lets the user pick an input or output command type, a volume command, a channel from 1 to 64 and
 * the text in tBox_ip. The constructor fills the combo boxes, and each input type choice refills
 * the control type list. Window_Loaded stores the current choices as a snapshot. On unload,
 * IsValueChanged compares the controls with that snapshot, and any difference flags the main view
 * model as needing a save. Both the input type and the control type must be selected before
 * Loaded, because the snapshot unboxes those selections.
 */
using quadaNix.GFigure;
using quadaNix.GFigure.Models.DSP;
using quadaNix.Theme;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using quadaNix.Common;
using MC = quadaNix.GFigure.Models.DSP;
namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_editVolumeBtnCommand.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_editVolumeBtnCommand : QuadaNixWindow
    {
        public wnd_editVolumeBtnCommand()
        {
            InitializeComponent();
            this.init_controltype();
        }

        void init_controltype()
        {
            Dictionary<EnumSystemCmdype, string> inputtype = new Dictionary<EnumSystemCmdype, string>();
            // TryFindResource returns null when a key is missing, so every label key used here
            // must exist in the resources or ToString throws.
            inputtype.Add(EnumSystemCmdype.INPUT, (TryFindResource("l_editvolumebtncommandwnd_1")).ToString());
            inputtype.Add(EnumSystemCmdype.OUTPUT, (TryFindResource("l_editvolumebtncommandwnd_2")).ToString());
            cbox_inputType.ItemsSource = inputtype;

            Dictionary<int, string> channel = new Dictionary<int, string>();
            // Keys are 0-63 and the visible labels are 1-64, so a key equals the combo box index.
            for (int i = 0; i < 64; i++)
            {
                channel.Add(i, (i + 1).ToString());
            }

            // Both channel boxes are given the same dictionary instance as their item source.
            this.cbox_chan_in.ItemsSource = channel;
            this.cbox_chan_out.ItemsSource = channel;
            
            Dictionary<EnumCMDType, string> controltype = new Dictionary<EnumCMDType, string>();
            controltype.Add(EnumCMDType.MUTE, (TryFindResource("l_editvolumebtncommandwnd_7")).ToString());
            // This MUTE-only list is a placeholder. The first input-type selection replaces it.
            cbox_controlType.ItemsSource = controltype;
        }

        private void cbox_inputType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection would leave SelectedItem null, and this unboxing cannot take
            // that. Each call builds a fresh dictionary, so the control type list is replaced
            // rather than added to.
            KeyValuePair<EnumSystemCmdype, string> selected = (KeyValuePair<EnumSystemCmdype, string>)cbox_inputType.SelectedItem;
            Dictionary<EnumCMDType, string> controltype = new Dictionary<EnumCMDType, string>();
            // An input type outside these two cases leaves the previous control type list in
            // place.
            switch (selected.Key)
            {
                case EnumSystemCmdype.INPUT:
                    controltype.Add(EnumCMDType.ADDVOLUME, (TryFindResource("l_editvolumebtncommandwnd_3")).ToString());
                    controltype.Add(EnumCMDType.SUBVOLUME, (TryFindResource("l_editvolumebtncommandwnd_4")).ToString());
                    cbox_controlType.ItemsSource = controltype;
                    break;
                case EnumSystemCmdype.OUTPUT:
                    // Both input types currently offer the same volume up and down commands.
                    controltype.Add(EnumCMDType.ADDVOLUME, (TryFindResource("l_editvolumebtncommandwnd_3")).ToString());
                    controltype.Add(EnumCMDType.SUBVOLUME, (TryFindResource("l_editvolumebtncommandwnd_4")).ToString());
                    cbox_controlType.ItemsSource = controltype;
                    break;
            }
        }

        #region 数据发生变化提示保存

        /// <summary>
        /// A change only marks the project as needing a save; nothing is written here.
        /// </summary>
        void wnd_editVolumeBtnCommand_Unloaded(object sender, RoutedEventArgs e)
        {
            // This runs after Window_Loaded has taken its snapshot. The flag is only ever set to
            // true here, never cleared.
            if (IsValueChanged() == true)
            {
                UserEdit.CommonData.CMainWindowViewModel.NeedSave = true;
            }
        }
        
        /// <summary>
        /// These fields hold the snapshot taken at load time. Only the fields for the loaded type
        /// are filled, so the channel for the other direction keeps its default of 0.
        /// </summary>
        bool? IsSystemCmd;
        EnumSystemCmdype cmdType;
        string IpAddr;

        int inChan;

        int outChan;

        EnumCMDType ctrlType;


        /// <summary>
        /// This is a snapshot for IsValueChanged. cbox_inputType and cbox_controlType must have a
        /// selection by now, because unboxing a null SelectedItem to KeyValuePair throws.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.cmdType = ((KeyValuePair<EnumSystemCmdype, string>)cbox_inputType.SelectedItem).Key;
            switch (this.cmdType)
            {
                case EnumSystemCmdype.INPUT:
                    this.ctrlType = ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key;
                    this.inChan = cbox_chan_in.SelectedIndex;
                    this.IpAddr = tBox_ip.Text;
                    break;
                case EnumSystemCmdype.OUTPUT:
                    this.ctrlType = ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key;
                    this.outChan = cbox_chan_out.SelectedIndex;
                    this.IpAddr = tBox_ip.Text;
                    break;
            } 
        }

        
        private bool IsValueChanged()
        {
            // A change of input type counts as a change by itself. For example, if the window
            // loaded as INPUT on channel 3 and is switched to OUTPUT, this returns true without
            // looking at any channel.
            if (this.cmdType != ((KeyValuePair<EnumSystemCmdype, string>)cbox_inputType.SelectedItem).Key)
            {
                return true;
            }

            // Only the fields that belong to the current type are compared; the channel for the
            // other direction is ignored.
            switch (this.cmdType)
            {
                case EnumSystemCmdype.INPUT:
                    // Channels are compared by SelectedIndex, which equals the key. An empty
                    // selection gives -1, which differs from any stored index from 0 to 63. The
                    // address text must match exactly, so added spaces count as a change.
                    if (this.ctrlType != ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key ||
                        this.inChan != cbox_chan_in.SelectedIndex || this.IpAddr != this.tBox_ip.Text)
                    {
                        return true;
                    }
                    break;
                case EnumSystemCmdype.OUTPUT:
                    if (this.ctrlType != ((KeyValuePair<EnumCMDType, string>)cbox_controlType.SelectedItem).Key ||
                        this.outChan != cbox_chan_out.SelectedIndex || this.IpAddr != this.tBox_ip.Text)
                    {
                        return true;
                    }
                    break;
            }
            // This is reached only when every compared field still matches the snapshot.
            return false;
        }

        #endregion

    }
}
