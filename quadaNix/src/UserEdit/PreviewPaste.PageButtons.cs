/*
 * Handles a click on a page button of a mixer or router matrix on the drawing. It finds the matrix
 * toggle buttons, mute buttons and labels that share the page button's module ID, then re-binds
 * and renumbers them so that only rows or columns StartIndex through EndIndex are shown. The page
 * button's DataContext picks the model, and its InputType picks the paged axis: INPUT pages rows
 * by InIndex and OUTPUT pages columns by OutIndex. Rpb_Click handles the buttons and then calls
 * UpdatePageLabels. The class also holds the drag and alignment state for the paste preview, which
 * the constructor resets.
 */
using quadaNix.GFigure;
using quadaNix.GFigure.CtrlExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using System.Windows.Data;

namespace UserEdit
{
    /// <summary>
    /// 预览粘贴行为
    /// </summary>
    public partial class PreviewPaste : Behavior
    {
        #region Private Members
        /// <summary>
        /// 选择框
        /// </summary>
        List<Rectangle> _lstRect = null;

        /// <summary>
        /// 鼠标按下位置点
        /// </summary>
        Point _ptMouseDown = new Point();

        /// <summary>
        /// True while the previews are snapped to a vertical guide on the X axis. While it is true,
        /// horizontal moves are held at zero until the pointer leaves the 5-unit dead zone (see
        /// MouseMove).
        /// </summary>
        Boolean curHIsEquel;

        /// <summary>
        /// The same as curHIsEquel, but for the Y axis.
        /// </summary>
        Boolean curVIsEquel;

        /// <summary>
        /// Alignment guide points filled in by Utilities.CheckAlignLine and passed to
        /// Drawing.InvalidRender for drawing. The constructor, MouseUp and Stopping reset it to two
        /// empty slots so that old guides are not drawn again.
        /// </summary>
        Point[][] lstPt = new Point[2][];
        #endregion

        #region Override

        /// <summary>
        /// 分页按钮选中
        /// </summary>
        private void Rpb_Click(object sender, RoutedEventArgs e)
        {
            // The sender is expected to be a RoutePageButton inside a UsCtrlContainer. The drawing
            // is reached through that container's parent.
            var btn = (RoutePageButton)sender;
            // If the container's parent is not a DrawingControl, parent is null and both branches
            // below skip all paging.
            var parent = (btn.Parent as UsCtrlContainer).Parent as DrawingControl;

            // A MainMixer gets matrix, gain text and mute paging, and a Router gets only matrix
            // paging. Any other DataContext does nothing.
            if (btn.DataContext is MainMixer)
            {
                // Matrix holds the MixMatrix, InputGain and mute arrays that the buttons are bound
                // into.
                var Matrix = btn.DataContext as MainMixer;

                if (parent != null)
                {
                    // Only matrix buttons of the same module as the page button are paged. Mute
                    // buttons and labels are handled afterwards.
                    var toggeleBtns = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                     && (c as UsCtrlContainer).UsType == Enum_UsType.MixerButton
                     && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID)
                        .Select(m => (m as UsCtrlContainer).Content)
                        .OfType<EditCornerToggleButton>().ToList();
                    // Min and Max below throw on an empty list, so the Count check must stay ahead
                    // of them.
                    if (toggeleBtns != null && toggeleBtns.Count > 0)
                    {
                        // An InputType other than INPUT or OUTPUT leaves the matrix buttons
                        // untouched, but the code still goes on to the mute and label passes.
                        switch (btn.InputType)
                        {
                            case Enum_InputType.INPUT:
                                // INPUT paging goes through each output column from the lowest to
                                // the highest OutIndex. Inside a column, the buttons are ordered
                                // by their current InIndex and given rows StartIndex through
                                // EndIndex.
                                var outIndexMin = toggeleBtns.Min(c => c.OutIndex);
                                // The bounds come from the buttons' current OutIndex, which INPUT
                                // paging never rewrites, so the columns stay fixed across pages.
                                var outIndexMax = toggeleBtns.Max(c => c.OutIndex);

                                // Every column number between the smallest and largest OutIndex is
                                // visited; a number with no buttons just gives an empty list.
                                for (int j = outIndexMin; j <= outIndexMax; j++)
                                {
                                    // OrderBy is stable, so buttons with the same InIndex keep
                                    // their drawing order.
                                    var ctr = toggeleBtns.Where(c => c.OutIndex == j).ToList().OrderBy(k => k.InIndex).ToList();

                                    // curRow is the button's position within its column, counted
                                    // from 0. The matrix row it shows is curRow plus StartIndex.
                                    var curRow = 0;
                                    foreach (var item in ctr)
                                    {
                                        // For example, with StartIndex 8 and EndIndex 15, the
                                        // first 8 buttons in a column are bound to
                                        // MixMatrix[8..15, column] and shown. Any further buttons
                                        // are hidden.
                                        if (curRow <= btn.EndIndex - btn.StartIndex)
                                        {
                                            // The cell object itself is the source and
                                            // NotifyValue.Value is the path. With TwoWay and
                                            // PropertyChanged, a toggle reaches the model at once.
                                            // The button's own OutIndex keeps the column fixed
                                            // while the row follows the page.
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[curRow + btn.StartIndex, item.OutIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            // Setting a binding replaces the one left from the
                                            // previous page on the same property.
                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            // The gain is read from the same row and column as the
                                            // cell above, so the caption matches the crosspoint.
                                            var inputGainBind = new Binding()
                                            {
                                                Source = Matrix.InputGain[curRow + btn.StartIndex, item.OutIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, EditCornerToggleButton.TextProperty, inputGainBind);

                                            // Shown buttons are made visible again in case an
                                            // earlier page hid them.
                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            // Hidden rather than Collapsed, so the button keeps
                                            // its place in the layout.
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        // InIndex is rewritten even for hidden buttons, so they
                                        // continue at 16, 17 and so on. The order by InIndex stays
                                        // the same for the next page change.
                                        item.InIndex = curRow + btn.StartIndex;

                                        curRow++;
                                    }
                                }
                                break;

                            // OUTPUT paging leaves InIndex as it is and rewrites only OutIndex.
                            case Enum_InputType.OUTPUT:
                                // OUTPUT paging is the same with the axes swapped. Each input row
                                // is taken, its buttons are ordered by OutIndex, and they are
                                // given columns StartIndex through EndIndex.
                                var inIndexMin = toggeleBtns.Min(c => c.InIndex);
                                // These bounds use InIndex, which OUTPUT paging never rewrites, so
                                // the rows stay fixed across pages.
                                var inIndexMax = toggeleBtns.Max(c => c.InIndex);

                                // Each input row from the lowest to the highest InIndex is
                                // visited; a gap just gives an empty list.
                                for (int j = inIndexMin; j <= inIndexMax; j++)
                                {
                                    var ctr = toggeleBtns.Where(c => c.InIndex == j).ToList().OrderBy(k => k.OutIndex).ToList();

                                    // Example: StartIndex 4 and EndIndex 7 on a row of six buttons
                                    // shows columns 4 to 7 and hides the last two, which get
                                    // OutIndex 8 and 9.
                                    var curColumn = 0;
                                    foreach (var item in ctr)
                                    {
                                        if (curColumn <= btn.EndIndex - btn.StartIndex)
                                        {
                                            // Here the button's InIndex fixes the row and the page
                                            // position picks the column, the reverse of the INPUT
                                            // case.
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[item.InIndex, curColumn + btn.StartIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            // The gain comes from the same crosspoint, so the
                                            // caption follows the column page.
                                            var inputGainBind = new Binding()
                                            {
                                                Source = Matrix.InputGain[item.InIndex, curColumn + btn.StartIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, EditCornerToggleButton.TextProperty, inputGainBind);

                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        // This is the same as in INPUT mode. Hidden buttons also
                                        // get numbers past EndIndex, so the column order survives
                                        // later page changes.
                                        item.OutIndex = curColumn + btn.StartIndex;

                                        curColumn++;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // For a MainMixer the mute pass runs whether or not matrix buttons were found.
                    // It matches MixerMuteButton containers of the same module.
                    toggeleBtns = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                     && (c as UsCtrlContainer).UsType == Enum_UsType.MixerMuteButton
                     && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID)
                        .Select(m => (m as UsCtrlContainer).Content)
                        .OfType<EditCornerToggleButton>().ToList();
                    // The same Count guard applies here; a mixer without mute buttons goes
                    // straight on to the labels.
                    if (toggeleBtns != null && toggeleBtns.Count > 0)
                    {
                        switch (btn.InputType)
                        {
                            // Mutes page on the same axis as the matrix: INPUT uses InputMute by
                            // InIndex and OUTPUT uses OutputMute by OutIndex.
                            case Enum_InputType.INPUT:
                                // Mute buttons form a single strip, not a grid. Those with a
                                // negative InIndex are left out. The rest are numbered in order
                                // from StartIndex and bound to InputMute.
                                var inputMutes = toggeleBtns.Where(c => c.InIndex >= 0).ToList().OrderBy(k => k.InIndex).ToList();

                                // Example: StartIndex 8 and EndIndex 15 binds the first mute to
                                // InputMute[8] and the eighth to InputMute[15].
                                var curRow = 0;
                                foreach (var item in inputMutes)
                                {
                                    // If EndIndex is below StartIndex, the bound is negative and
                                    // every mute is hidden, since curRow starts at 0.
                                    if (curRow <= btn.EndIndex - btn.StartIndex)
                                    {
                                        // The mute strip is one-dimensional, so only the page
                                        // position picks the entry.
                                        var binding = new Binding()
                                        {
                                            Source = Matrix.InputMute[curRow + btn.StartIndex],
                                            Path = new PropertyPath("NotifyValue.Value"),
                                            Mode = BindingMode.TwoWay,
                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                        };

                                        // Replaces the binding left from the previous page.
                                        BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }

                                    // Buttons with a negative index never reach this point, so
                                    // they keep their index and stay out of later pages too.
                                    item.InIndex = curRow + btn.StartIndex;

                                    curRow++;
                                }
                                break;

                            case Enum_InputType.OUTPUT:
                                // On the output side, mute buttons with a negative OutIndex are
                                // left out. The rest are bound to OutputMute in OutIndex order.
                                var outputMutes = toggeleBtns.Where(c => c.OutIndex >= 0).ToList().OrderBy(k => k.OutIndex).ToList();

                                // curColumn counts output mutes from 0; the OutputMute entry bound
                                // is curColumn plus StartIndex.
                                var curColumn = 0;
                                foreach (var item in outputMutes)
                                {
                                    // Output mutes past the window are hidden. With StartIndex 0
                                    // and EndIndex 7, that is the ninth mute and every one after
                                    // it.
                                    if (curColumn <= btn.EndIndex - btn.StartIndex)
                                    {
                                        var binding = new Binding()
                                        {
                                            Source = Matrix.OutputMute[curColumn + btn.StartIndex],
                                            Path = new PropertyPath("NotifyValue.Value"),
                                            Mode = BindingMode.TwoWay,
                                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                        };

                                        BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                        item.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        item.Visibility = Visibility.Hidden;
                                    }

                                    // Set after the visibility choice, as in the other passes, so
                                    // hidden mutes also move past EndIndex.
                                    item.OutIndex = curColumn + btn.StartIndex;

                                    curColumn++;
                                }

                                break;
                            default:
                                break;
                        }
                    }

                    // Labels are renumbered only after the buttons, and only when a drawing was
                    // found.
                    UpdatePageLabels(parent, btn);
                }
            }
            else if (btn.DataContext is Router)
            {
                // Router paging only re-binds the MixMatrix cells. There is no input gain text and
                // no mute strip, unlike the MainMixer branch.
                var Matrix = btn.DataContext as Router;

                // Without a DrawingControl parent nothing is paged, labels included.
                if (parent != null)
                {
                    // Router matrix buttons are matched the same way: MixerButton containers
                    // holding an EditCornerToggleButton with the page button's ModuelID.
                    var toggeleBtns = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
                    && (c as UsCtrlContainer).Content is EditCornerToggleButton
                     && (c as UsCtrlContainer).UsType == Enum_UsType.MixerButton
                     && ((c as UsCtrlContainer).Content as EditCornerToggleButton).ModuelID == btn.ModuelID)
                        .Select(m => (m as UsCtrlContainer).Content)
                        .OfType<EditCornerToggleButton>().ToList();

                    // As above, the Count check keeps Min and Max from throwing on a router page
                    // that has no matrix buttons.
                    if (toggeleBtns != null && toggeleBtns.Count > 0)
                    {
                        switch (btn.InputType)
                        {
                            case Enum_InputType.INPUT:
                                // Row paging works as in the MainMixer INPUT case: OutIndex fixes
                                // the column and the page position picks the row.
                                var outIndexMin = toggeleBtns.Min(c => c.OutIndex);
                                var outIndexMax = toggeleBtns.Max(c => c.OutIndex);

                                for (int j = outIndexMin; j <= outIndexMax; j++)
                                {
                                    var ctr = toggeleBtns.Where(c => c.OutIndex == j).ToList().OrderBy(k => k.InIndex).ToList();

                                    // This is the position within the column, and the row is
                                    // curRow plus StartIndex. For example, the third button with
                                    // StartIndex 16 binds row 18.
                                    var curRow = 0;
                                    foreach (var item in ctr)
                                    {
                                        if (curRow <= btn.EndIndex - btn.StartIndex)
                                        {
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[curRow + btn.StartIndex, item.OutIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        item.InIndex = curRow + btn.StartIndex;

                                        curRow++;
                                    }
                                }
                                break;

                            case Enum_InputType.OUTPUT:
                                // Column paging: each row's buttons are ordered by OutIndex and
                                // given columns counting up from StartIndex.
                                var inIndexMin = toggeleBtns.Min(c => c.InIndex);
                                var inIndexMax = toggeleBtns.Max(c => c.InIndex);

                                // Every row between the smallest and largest InIndex is visited;
                                // gaps give empty lists.
                                for (int j = inIndexMin; j <= inIndexMax; j++)
                                {
                                    var ctr = toggeleBtns.Where(c => c.InIndex == j).ToList().OrderBy(k => k.OutIndex).ToList();

                                    var curColumn = 0;
                                    foreach (var item in ctr)
                                    {
                                        if (curColumn <= btn.EndIndex - btn.StartIndex)
                                        {
                                            // The row comes from the button's InIndex and the
                                            // column from the page position, as in the mixer
                                            // OUTPUT case.
                                            var binding = new Binding()
                                            {
                                                Source = Matrix.MixMatrix[item.InIndex, curColumn + btn.StartIndex],
                                                Path = new PropertyPath("NotifyValue.Value"),
                                                Mode = BindingMode.TwoWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                            };

                                            BindingOperations.SetBinding(item, ToggleButton.IsCheckedProperty, binding);

                                            item.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            item.Visibility = Visibility.Hidden;
                                        }

                                        item.OutIndex = curColumn + btn.StartIndex;

                                        curColumn++;
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }

                    // Router labels are renumbered the same way as mixer labels.
                    UpdatePageLabels(parent, btn);
                }
            }
        }

        /// <summary>
        /// 分页后更新标签
        /// </summary>
        private void UpdatePageLabels(DrawingControl parent, RoutePageButton btn)
        {
            // Labels are matched by module ID and Label type, the same way the buttons are. Ones
            // with a negative index on the paged axis are left alone.
            var labels = parent.Drawing.Figures.Where(c => c is UsCtrlContainer
            && (c as UsCtrlContainer).Content is LabelExt
             && (c as UsCtrlContainer).UsType == Enum_UsType.Label
             && ((c as UsCtrlContainer).Content as LabelExt).ModuelID == btn.ModuelID)
                .Select(m => (m as UsCtrlContainer).Content)
                .OfType<LabelExt>().ToList();
            // Labels are only renumbered and retitled; they are given no binding.
            if (labels != null && labels.Count > 0)
            {
                // The paged axis follows the page button's InputType; labels on the other axis
                // keep their index and text.
                switch (btn.InputType)
                {
                    case Enum_InputType.INPUT:
                        // In INPUT mode only labels with an InIndex of 0 or more are renumbered,
                        // and their OutIndex is left alone.
                        var inputLabels = labels.Where(c => c.InIndex >= 0).ToList().OrderBy(k => k.InIndex).ToList();

                        // curRow counts labels from 0 in InIndex order, and the label's new
                        // InIndex is curRow plus StartIndex.
                        var curRow = 0;
                        foreach (var item in inputLabels)
                        {
                            // The index is set before the visibility check, so hidden labels also
                            // move past EndIndex and keep their order.
                            item.InIndex = curRow + btn.StartIndex;

                            // This is the same window as the buttons use: EndIndex minus
                            // StartIndex plus one labels are shown.
                            if (curRow <= btn.EndIndex - btn.StartIndex)
                            {
                                // The label text is 1-based. InIndex 8 is shown as "Input 9".
                                item.Text = "Input " + (item.InIndex + 1).ToString();
                                item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.Visibility = Visibility.Hidden;
                            }

                            curRow++;
                        }
                        break;

                    case Enum_InputType.OUTPUT:
                        // Example: StartIndex 0 and EndIndex 3 titles the first four output labels
                        // "Output 1" to "Output 4" and hides the rest.
                        var outputLabels = labels.Where(c => c.OutIndex >= 0).ToList().OrderBy(k => k.OutIndex).ToList();
                        var curColumn = 0;

                        foreach (var item in outputLabels)
                        {
                            // Set before the visibility check, as in the INPUT case, so the title
                            // below already uses the new number.
                            item.OutIndex = curColumn + btn.StartIndex;

                            if (curColumn <= btn.EndIndex - btn.StartIndex)
                            {
                                // Only the shown labels are retitled; hidden ones keep their old
                                // text.
                                item.Text = "Output " + (item.OutIndex + 1).ToString();
                                item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.Visibility = Visibility.Hidden;
                            }

                            curColumn++;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Resets the snap flags and guide points that the paste preview's mouse handling reads.
        /// </summary>
        public PreviewPaste()
        {
            // Both snap flags start false, so the first drag is not held in a dead zone.
            curHIsEquel = false;
            curVIsEquel = false;
            lstPt = new Point[2][];
        }
    }
}
