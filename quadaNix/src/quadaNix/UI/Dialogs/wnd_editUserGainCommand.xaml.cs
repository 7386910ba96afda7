/*
 * Edits a gain command's channels in a modal dialog whose layout depends on whether the command
 * targets inputs, outputs or a matrix. The constructor stores that type, fills eight channel
 * pickers and shows the matching panels. Window_Loaded then snapshots every picker and
 * chk_moreChanIndex, and Window_Unloaded compares against that snapshot to raise the project's
 * unsaved flag. OK and Cancel only set DialogResult, so the flag follows edits, not which button
 * closed the window.
 */
using quadaNix.GFigure;
using quadaNix.UI.SysLib;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for wnd_editUserGainCommand.xaml
    /// </summary>
    public partial class wnd_editUserGainCommand : Theme.QuadaNixWindow
    {
        /// <summary>
        /// Selection positions captured by Window_Loaded; they stay 0 until then, and
        /// Window_Unloaded compares them with the live SelectedIndex values.
        /// </summary>
        private int iInChanIndex;
        private int iOutChanIndex;
        private int iInChanIndex_2;
        private int iOutChanIndex_2;
        private int iInChanIndex_3;
        private int iOutChanIndex_3;
        private int iInChanIndex_4;
        private int iOutChanIndex_4;
        /// <summary>
        /// Nullable because CheckBox.IsChecked is bool?, so an indeterminate state is recorded and
        /// compared as null.
        /// </summary>
        private bool? bMoreChanIndex;
        private EnumSystemCmdype stype;

        public wnd_editUserGainCommand(EnumSystemCmdype control_type = EnumSystemCmdype.MATRIX)
        {
            InitializeComponent();
            // stype must be set before mGainType_init reads it; the MATRIX default shows both
            // panels.
            stype = control_type;
            mSelectNum_init();
            mGainType_init();
        }

        private void mSelectNum_init()
        {
            // The first pair of pickers lists only 1 to 64, while the other six share a list with
            // an extra key 0 entry added first. The same channel therefore sits at different
            // positions: channel 5 is SelectedIndex 4 in cbox_chan_in but 5 in cbox_chan_in_2.
            Dictionary<int, string> outIndex = new Dictionary<int, string>();
            Dictionary<int, string> inIndex = new Dictionary<int, string>();
            inIndex.Add(0, "lb_inHardMem");

            // The bounds give keys 1 through 64 inclusive.
            for (int i = 1; i < 65; i++)
            {
                outIndex.Add(i, i.ToString());
                inIndex.Add(i, i.ToString());
            }

            cbox_chan_in.ItemsSource = outIndex;
            cbox_chan_out.ItemsSource = outIndex;
            cbox_chan_in_2.ItemsSource = inIndex;
            cbox_chan_out_2.ItemsSource = inIndex;
            cbox_chan_in_3.ItemsSource = inIndex;
            cbox_chan_out_3.ItemsSource = inIndex;
            cbox_chan_in_4.ItemsSource = inIndex;
            cbox_chan_out_4.ItemsSource = inIndex;
        }

        private void mGainType_init()
        {
            // Any other command type leaves the label and both panels as the XAML declares them.
            switch (stype)
            {
                case EnumSystemCmdype.INPUT:
                    lb_ContrlType.Content = this.TryFindResource("lcoallbl_inrutine").ToString();
                    pannel_chan_in.Visibility = Visibility.Visible;
                    // Hidden, unlike Collapsed, keeps the unused panel's layout space, so the
                    // dialog keeps its size across types.
                    pannel_chan_out.Visibility = Visibility.Hidden;
                    break;
                case EnumSystemCmdype.OUTPUT:
                    lb_ContrlType.Content = this.TryFindResource("lcoallbl_outrutine").ToString();
                    pannel_chan_in.Visibility = Visibility.Hidden;
                    pannel_chan_out.Visibility = Visibility.Visible;
                    break;
                case EnumSystemCmdype.MATRIX:
                    lb_ContrlType.Content = this.TryFindResource("lcoallbl_matrixrutine").ToString();
                    pannel_chan_in.Visibility = Visibility.Visible;
                    pannel_chan_out.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloaded fires however the window closes, so the project is marked as needing a save
            // only when a selection or the crosspoints check differs from what Loaded recorded.
            if (iInChanIndex != cbox_chan_in.SelectedIndex || iInChanIndex_2 != cbox_chan_in_2.SelectedIndex
                || iInChanIndex_3 != cbox_chan_in_3.SelectedIndex || iInChanIndex_4 != cbox_chan_in_4.SelectedIndex
                || iOutChanIndex != cbox_chan_out.SelectedIndex || iOutChanIndex_2 != cbox_chan_out_2.SelectedIndex
                || iOutChanIndex_3 != cbox_chan_out_3.SelectedIndex || iOutChanIndex_4 != cbox_chan_out_4.SelectedIndex
                || bMoreChanIndex != chk_moreChanIndex.IsChecked)
            {
                UserEdit.CommonData.CMainWindowViewModel.NeedSave = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // This runs after the constructor has filled the pickers and the XAML bindings have
            // selected the channels of SystemCmd, so it records the opening selections.
            iInChanIndex = cbox_chan_in.SelectedIndex;
            iInChanIndex_2 = cbox_chan_in_2.SelectedIndex;
            iInChanIndex_3 = cbox_chan_in_3.SelectedIndex;
            iInChanIndex_4 = cbox_chan_in_4.SelectedIndex;

            iOutChanIndex = cbox_chan_out.SelectedIndex;
            iOutChanIndex_2 = cbox_chan_out_2.SelectedIndex;
            iOutChanIndex_3 = cbox_chan_out_3.SelectedIndex;
            iOutChanIndex_4 = cbox_chan_out_4.SelectedIndex;
            bMoreChanIndex = chk_moreChanIndex.IsChecked;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and returns true
            // to the caller. Window_Unloaded still decides NeedSave on its own.
            DialogResult = true;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog returning false; nothing here restores the opening selections.
            DialogResult = false;
        }
    }
}
