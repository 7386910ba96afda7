/*
 * Shows the selection outline over a page rectangle and places eight handles at the corners and
 * edge midpoints, and maps a page point back to the handle under it. Show must run first: it sets
 * the box's position, size and visibility, and HitHandle reads them back. The context menu is
 * built once; each time it opens, the drawing is passed to the notification and the window's
 * DataContext is copied onto the menu so its name bindings resolve. Nothing here hides the box
 * again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using quadaNix.Protocol;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 选择框: the dashed box around the selection, with eight size handles when one figure is
    /// selected. Its context menu carries the editor's selection commands, bound by name to the
    /// main window's view model; MsgManager.ResizeBoxMenuOpened is raised before it opens so the
    /// view model can set which items apply.
    /// </summary>
    internal class ResizeBox : Canvas
    {
        /// <summary>
        /// Handle side length in page units; each handle is centred on its point, so it sticks out
        /// by half of this.
        /// </summary>
        private const double HandleSize = 7;

        private readonly Drawing drawing;
        private readonly Rectangle outline;
        /// <summary>
        /// Handles follow HandleSides order, clockwise from the top-left corner.
        /// </summary>
        private readonly Rectangle[] handles = new Rectangle[8];
        /// <summary>
        /// Each entry gives a handle's side on each axis: -1 left or top, 0 middle, 1 right or
        /// bottom. UserEditDragger multiplies the mouse offset by these values when resizing.
        /// </summary>
        private static readonly Point[] HandleSides =
        {
            new Point(-1, -1), new Point(0, -1), new Point(1, -1), new Point(1, 0),
            new Point(1, 1), new Point(0, 1), new Point(-1, 1), new Point(-1, 0)
        };

        public ResizeBox(Drawing drawing)
        {
            this.drawing = drawing;
            // A transparent background makes the whole box area hit-testable, so right-clicks
            // inside it open the menu, not only clicks on the outline and handles.
            Background = Brushes.Transparent;
            outline = new Rectangle { Stroke = Brushes.DodgerBlue, StrokeDashArray = new DoubleCollection { 4, 2 } };
            Children.Add(outline);
            for (int i = 0; i < handles.Length; i++)
            {
                handles[i] = new Rectangle { Width = HandleSize, Height = HandleSize, Fill = Brushes.White, Stroke = Brushes.DodgerBlue };
                Children.Add(handles[i]);
            }
            ContextMenu = CreateMenu();
            ContextMenuOpening += ResizeBox_ContextMenuOpening;
        }

        /// <summary>
        /// Puts the box around the bounds (page coordinates), with handles or without.
        /// </summary>
        public void Show(Rect bounds, bool withHandles)
        {
            // These set Canvas.Left and Top on the box itself, so they place it only while it sits
            // in a Canvas.
            SetLeft(this, bounds.X);
            SetTop(this, bounds.Y);
            Width = bounds.Width;
            Height = bounds.Height;
            outline.Width = bounds.Width;
            outline.Height = bounds.Height;
            for (int i = 0; i < handles.Length; i++)
            {
                handles[i].Visibility = withHandles ? Visibility.Visible : Visibility.Collapsed;
                // (side + 1) / 2 maps -1, 0 and 1 to 0, 0.5 and 1 of the size. With width 100 and
                // side 1, the handle's left is 100 - 3.5 = 96.5, which centres the 7-unit handle
                // on the right edge.
                SetLeft(handles[i], (HandleSides[i].X + 1) / 2 * bounds.Width - HandleSize / 2);
                SetTop(handles[i], (HandleSides[i].Y + 1) / 2 * bounds.Height - HandleSize / 2);
            }
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The sides (-1, 0 or 1 on each axis) of the shown handle at the page point, or null.
        /// </summary>
        public Point? HitHandle(Point point)
        {
            // A hidden box, or handles collapsed by Show, never match.
            if (Visibility != Visibility.Visible)
            {
                return null;
            }
            for (int i = 0; i < handles.Length; i++)
            {
                if (handles[i].Visibility != Visibility.Visible)
                {
                    continue;
                }
                // Handle positions are relative to the box, so the box's own Left and Top are
                // added to get page coordinates.
                Rect area = new Rect(GetLeft(this) + GetLeft(handles[i]), GetTop(this) + GetTop(handles[i]), HandleSize, HandleSize);
                // Grows the area by 2 on each side, so a click anywhere in an 11-by-11 square
                // around a 7-unit handle hits it.
                area.Inflate(2, 2);
                if (area.Contains(point))
                {
                    return HandleSides[i];
                }
            }
            return null;
        }

        private void ResizeBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            MsgManager.Notify_ResizeBoxMenuOpened(drawing);
            Window window = Window.GetWindow(this);
            // A context menu is not in the box's visual tree and does not inherit the window's
            // DataContext, so it is copied on every opening and the bindings resolve against the
            // current view model.
            ContextMenu.DataContext = window == null ? null : window.DataContext;
        }

        private static ContextMenu CreateMenu()
        {
            MenuItem align = new MenuItem { Header = "对齐" };
            align.Items.Add(Item("左对齐", "AlignLeftCmd"));
            align.Items.Add(Item("右对齐", "AlignRightCmd"));
            align.Items.Add(Item("顶端对齐", "AlignTopCmd"));
            align.Items.Add(Item("底端对齐", "AlignBottomCmd"));
            align.Items.Add(Item("垂直居中", "AlignVCenterCmd"));
            align.Items.Add(Item("水平居中", "AlignHCenterCmd"));
            align.Items.Add(Item("纵向等距", "AlignEqVDistanceCmd"));
            align.Items.Add(Item("横向等距", "AlignEqHDistanceCmd"));
            align.Items.Add(Item("纵向紧排", "AlignNoneVDistanceCmd"));
            align.Items.Add(Item("横向紧排", "AlignNoneHDistanceCmd"));
            MenuItem order = new MenuItem { Header = "层次" };
            order.Items.Add(Item("置于顶层", "BringToFrontCmd"));
            order.Items.Add(Item("置于底层", "SendToBackCmd"));
            order.Items.Add(Item("上移一层", "BringForwardCmd"));
            order.Items.Add(Item("下移一层", "SendBackwardCmd"));
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(align);
            menu.Items.Add(order);
            // Items given an enabled or visible name also bind IsEnabled or Visibility; the others
            // stay shown and are enabled only through their command.
            menu.Items.Add(Item("组合", "GroupCmd", "GroupEnable"));
            menu.Items.Add(Item("取消组合", "UnGroupCmd", "UnGroupEnable"));
            menu.Items.Add(Item("分组锁定", "GroupLockCmd", "GroupLockEnable", "GroupLockVisibility"));
            menu.Items.Add(Item("取消分组锁定", "UnGroupLockCmd", "UnGroupLockEnable", "GroupLockVisibility"));
            // Passing null for enabled binds only Visibility.
            menu.Items.Add(Item("保存样式", "SaveStyleCmd", null, "SaveStyleVisibility"));
            menu.Items.Add(Item("编辑命令", "EditCommandCmd", null, "EditCommandCmdVisibility"));
            menu.Items.Add(Item("相关页联动", "RelateSkipPageCmd", "RelateSkipPageEnable"));
            return menu;
        }

        /// <summary>
        /// A menu item running the named command, enabled and shown by the named properties.
        /// </summary>
        private static MenuItem Item(string header, string command, string enabled = null, string visible = null)
        {
            MenuItem item = new MenuItem { Header = header };
            // Paths are relative to the menu's DataContext; a name the view model lacks leaves the
            // command unset and causes a binding error, not an exception.
            item.SetBinding(MenuItem.CommandProperty, new Binding(command));
            if (enabled != null)
            {
                item.SetBinding(IsEnabledProperty, new Binding(enabled));
            }
            if (visible != null)
            {
                item.SetBinding(VisibilityProperty, new Binding(visible));
            }
            return item;
        }
    }
}
