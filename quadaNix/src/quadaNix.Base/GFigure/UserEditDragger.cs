/*
 * Turns mouse and keyboard input on the page into editing gestures. MouseDown picks the gesture
 * from what lies under the press and records it in the fields: handle for a resize, origins for a
 * move, band for a selection band. MouseMove reads those fields to update the gesture live, and
 * MouseUp turns the result into a recorded action. EndGesture then clears all of them. During a
 * drag the figures are moved directly; at MouseUp they are put back at their start before the
 * change is recorded, so the recorded action begins from the state its undo restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using quadaNix.GFigure.Controls;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 编辑拖拽: the editor's behaviour. A click selects the figure under the mouse (with its
    /// group; Ctrl adds or removes), dragging moves the selection with alignment to the other
    /// figures, dragging on empty canvas draws a selection band, dragging a handle of the
    /// selection box resizes a single figure. Ctrl+C copies the selection to the clipboard list,
    /// Ctrl+V asks the program for its paste behaviour.
    /// Every change is one undoable action.
    /// </summary>
    public class UserEditDragger : Behavior
    {
        /// <summary>
        /// Smallest width or height a resize can produce, in page units.
        /// </summary>
        private const double MinSize = 4;

        /// <summary>
        /// Start position of each figure in the current gesture; a resize holds only the one
        /// figure. It is empty between gestures, which lets MouseMove tell a move from no gesture.
        /// </summary>
        private readonly Dictionary<ControlBase, Point> origins = new Dictionary<ControlBase, Point>();
        private Point startPoint;
        /// <summary>
        /// Sides of the held handle during a resize, otherwise null.
        /// </summary>
        private Point? handle;
        private Rect startBounds;
        /// <summary>
        /// The band while one is being drawn, otherwise null.
        /// </summary>
        private Rectangle band;
        /// <summary>
        /// Guide line pair filled in by CheckAlignLine during a move and passed to InvalidRender.
        /// </summary>
        private Point[][] align = new Point[2][];

        /// <summary>
        /// Ctrl+V with copied figures: the program puts its paste behaviour (the editor's
        /// PreviewPaste) on the current page until the paste ends.
        /// </summary>
        public static event Action PasteRequested;

        public override void Stopping()
        {
            // Ends any gesture in progress, so no band or mouse capture is left behind when the
            // behaviour stops.
            EndGesture();
        }

        public override void MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point point = Coordinates(e);
            bool ctrl = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
            if (e.ChangedButton == MouseButton.Right)
            {
                // The selection box's menu then acts on the figure right-clicked.
                ControlBase hit = Drawing.HitTest(point);
                // Right-clicking an already selected figure keeps the whole selection, so the menu
                // acts on all of it.
                if (hit != null && !hit.Selected)
                {
                    Drawing.Figures.ClearSelection();
                    SelectWithGroup(hit, true);
                    Drawing.RaiseSelectionChanged(Drawing.GetSelectedFigures());
                }
                // A right-click never starts a gesture or captures the mouse, and it is not marked
                // handled.
                return;
            }
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            startPoint = point;
            List<ControlBase> selected = Drawing.GetSelectedModule();
            // Handles count only when exactly one figure is selected; with several selected, a
            // press on a handle area goes on to hit testing.
            handle = selected.Count == 1 ? Drawing.ResizeBox.HitHandle(point) : null;
            if (handle != null)
            {
                startBounds = selected[0].Rect;
                // The resized figure is the only key in origins; MouseMove and MouseUp read it
                // back with First().
                origins[selected[0]] = new Point(startBounds.X, startBounds.Y);
            }
            else
            {
                ControlBase figure = Drawing.HitTest(point);
                if (figure == null)
                {
                    // Without Ctrl the band replaces the selection; with Ctrl it adds to it.
                    if (!ctrl)
                    {
                        Drawing.Figures.ClearSelection();
                    }
                    band = new Rectangle { Stroke = Brushes.DodgerBlue, StrokeDashArray = new DoubleCollection { 3, 2 }, Fill = new SolidColorBrush(Color.FromArgb(30, 30, 144, 255)) };
                    // A z-index close to int.MaxValue keeps the band above children with ordinary
                    // z-indexes.
                    Panel.SetZIndex(band, int.MaxValue - 2);
                    ParentCanvas.Children.Add(band);
                    PlaceBand(point);
                }
                else
                {
                    if (ctrl)
                    {
                        // Ctrl toggles the clicked figure's whole group; a group that is
                        // deselected this way stays out of origins.
                        SelectWithGroup(figure, !figure.Selected);
                    }
                    else if (!figure.Selected)
                    {
                        Drawing.Figures.ClearSelection();
                        SelectWithGroup(figure, true);
                    }
                    // Start points are taken after the selection changes, and every selected
                    // figure then moves by the same offset.
                    foreach (ControlBase moving in Drawing.GetSelectedModule())
                    {
                        origins[moving] = new Point(moving.Pt_X, moving.Pt_Y);
                    }
                }
                // Raised on every left press that is not on a handle, even when the selection did
                // not change.
                Drawing.RaiseSelectionChanged(Drawing.GetSelectedFigures());
            }
            // Capture keeps move and up events arriving while the pointer is outside the canvas.
            ParentCanvas.CaptureMouse();
            e.Handled = true;
        }

        public override void MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point point = Coordinates(e);
            // The offset is measured from the press point, not from the last move, so positions
            // are recomputed from origins each time and do not drift.
            Vector moved = point - startPoint;
            if (band != null)
            {
                PlaceBand(point);
            }
            else if (handle != null)
            {
                Resize(origins.Keys.First(), Resized(moved));
                Drawing.UpdateResizeBox();
            }
            else if (origins.Count > 0)
            {
                foreach (var origin in origins)
                {
                    // Each figure goes to its start plus the total offset: a start of (40, 60)
                    // dragged by (5, -3) lands at (45, 57) before snapping.
                    origin.Key.MoveTo(origin.Value.X + moved.X, origin.Value.Y + moved.Y);
                }
                // Snaps the moved selection onto an edge or centre line of another figure.
                Point snap = Utilities.CheckAlignLine(origins.Keys, Drawing, ref align);
                // The snap is one extra offset applied to every moved figure, so their spacing is
                // kept.
                if (snap.X != 0 || snap.Y != 0)
                {
                    foreach (ControlBase figure in origins.Keys)
                    {
                        figure.MoveTo(figure.Pt_X + snap.X, figure.Pt_Y + snap.Y);
                    }
                }
                // Guide lines are redrawn on every move, even when nothing snapped.
                Drawing.InvalidRender(align.ToList());
                Drawing.UpdateResizeBox();
            }
        }

        public override void MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            if (band != null)
            {
                // The area is the band as the last PlaceBand left it.
                Rect area = new Rect(Canvas.GetLeft(band), Canvas.GetTop(band), band.Width, band.Height);
                // Only visible figures lying wholly inside the band are picked; overlapping it is
                // not enough. ToList fixes the set before SelectWithGroup changes the selection,
                // and group members outside the band are selected too.
                foreach (ControlBase figure in Drawing.Figures.OfType<ControlBase>().Where(f => f.Visibility == Visibility.Visible && area.Contains(f.Rect)).ToList())
                {
                    SelectWithGroup(figure, true);
                }
                Drawing.RaiseSelectionChanged(Drawing.GetSelectedFigures());
            }
            else if (handle != null)
            {
                ControlBase figure = origins.Keys.First();
                // Computed again from the release point, so the result matches where the mouse let
                // go even without a last move.
                Rect bounds = Resized(Coordinates(e) - startPoint);
                // A press on a handle with no movement records nothing.
                if (bounds != startBounds)
                {
                    Rect before = startBounds;
                    Resize(figure, before);
                    Drawing.ActionManager.RecordAction(new CallAction(() => Resize(figure, bounds), () => Resize(figure, before)));
                }
                Drawing.UpdateResizeBox();
            }
            else if (origins.Count > 0)
            {
                List<ControlBase> figures = origins.Keys.ToList();
                // Offsets include any snap: a start of (40, 60) ending at (45, 57) gives (5, -3).
                List<Point> offsets = figures.Select(f => new Point(f.Pt_X, f.Pt_Y).Minus(origins[f])).ToList();
                // A click without dragging leaves every offset at zero and records no action.
                if (offsets.Any(o => o.X != 0 || o.Y != 0))
                {
                    // Figures go back to their start points first, so the move built from the
                    // offsets starts where undo returns them.
                    figures.ForEach(f => f.MoveTo(origins[f].X, origins[f].Y));
                    Actions.MoveMany(Drawing, figures, offsets);
                }
                Drawing.UpdateResizeBox();
            }
            EndGesture();
        }

        public override void KeyDown(object sender, KeyEventArgs e)
        {
            bool ctrl = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
            if (ctrl && e.Key == Key.C)
            {
                // Copying replaces the previous list, and only the copyable selected figures that
                // are ControlBase are kept.
                CommonData.ClipBoradUserEdit.Clear();
                CommonData.ClipBoradUserEdit.AddRange(Drawing.GetCanCopySelectedFigures().OfType<ControlBase>());
                e.Handled = true;
            }
            else if (ctrl && e.Key == Key.V && CommonData.ClipBoradUserEdit.Count > 0)
            {
                // With nothing copied, Ctrl+V is left unhandled.
                PasteRequested?.Invoke();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects or deselects the figure and every figure of its group.
        /// </summary>
        private void SelectWithGroup(ControlBase figure, bool selected)
        {
            figure.Selected = selected;
            // Group members are found by equal GroupID among all figures, hidden ones included; a
            // null or empty ID affects only this figure.
            if (!string.IsNullOrEmpty(figure.GroupID))
            {
                foreach (ControlBase member in Drawing.Figures.OfType<ControlBase>().Where(f => f.GroupID == figure.GroupID))
                {
                    member.Selected = selected;
                }
            }
        }

        private void PlaceBand(Point point)
        {
            // A Rect built from two points is normalised, so dragging up and to the left still
            // gives a positive width and height.
            Rect area = new Rect(startPoint, point);
            Canvas.SetLeft(band, area.X);
            Canvas.SetTop(band, area.Y);
            band.Width = area.Width;
            band.Height = area.Height;
        }

        /// <summary>
        /// The bounds after dragging the held handle by the mouse offset; a side that is dragged
        /// past the opposite one stops at the minimum size.
        /// </summary>
        private Rect Resized(Vector moved)
        {
            double x = startBounds.X;
            double y = startBounds.Y;
            // The handle side multiplies the offset: dragging a left handle (-1) to the right by
            // 10 shrinks a width of 100 to 90, and a middle handle (0) leaves that axis unchanged.
            double width = startBounds.Width + handle.Value.X * moved.X;
            double height = startBounds.Height + handle.Value.Y * moved.Y;
            // A side dragged past the opposite one would give a negative size, so it is clamped to
            // MinSize.
            width = width < MinSize ? MinSize : width;
            height = height < MinSize ? MinSize : height;
            if (handle.Value.X < 0)
            {
                // For left and top handles the opposite edge stays fixed: with Right at 150 and
                // width 90, x becomes 60. At the minimum size the box stays pinned to that edge.
                x = startBounds.Right - width;
            }
            if (handle.Value.Y < 0)
            {
                y = startBounds.Bottom - height;
            }
            return new Rect(x, y, width, height);
        }

        private static void Resize(ControlBase figure, Rect bounds)
        {
            // Serves for the live resize as well as for both steps of the recorded action.
            figure.MoveTo(bounds.X, bounds.Y);
            figure.MWidth = bounds.Width;
            figure.MHeight = bounds.Height;
        }

        private void EndGesture()
        {
            if (band != null)
            {
                ParentCanvas.Children.Remove(band);
                band = null;
            }
            origins.Clear();
            handle = null;
            // A fresh pair of nulls, so the next move starts with no guide lines.
            align = new Point[2][];
            // The canvas is touched only when one is set; InvalidRender then gets null in place of
            // guide lines.
            if (ParentCanvas != null)
            {
                ParentCanvas.ReleaseMouseCapture();
                Drawing.InvalidRender(null);
            }
        }
    }
}
