using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using quadaNix.GFigure.CArrow;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models.DSP;
using quadaNix.Protocol;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 画板: the editing state of one page canvas: its figures and their selection, the undo
    /// stack, the selection box, the alignment guide lines and the editing behaviour that takes
    /// the canvas's mouse and keys.
    /// </summary>
    public class Drawing
    {
        private Behavior behavior;
        private ResizeBox resizeBox;
        private GuideLines guideLines;

        internal Drawing(DrawingControl canvas)
        {
            Canvas = canvas;
        }

        /// <summary>
        /// The editing behaviour changed (its new value, null for none).
        /// </summary>
        public event Action<Behavior> BehaviorChanged;

        /// <summary>
        /// An exception the behaviour raised while handling the mouse or keys. Without a listener
        /// the exception goes on up.
        /// </summary>
        public event EventHandler<UnhandledExceptionNotificationEventArgs> UnhandledException;

        public FigureCollection<IFigure> Figures { get; } = new FigureCollection<IFigure>();

        public ActionManager ActionManager { get; } = new ActionManager();

        /// <summary>
        /// 设备组件: the DSPDeviceModule put on this drawing, if any.
        /// </summary>
        public ModuleControlBase DeviceModule { get; private set; }

        /// <summary>
        /// 当前行为: takes the canvas's mouse and keys. The old behaviour is stopped, the new one
        /// started; a behaviour set again while the old one stops wins.
        /// </summary>
        public Behavior Behavior
        {
            get { return behavior; }
            set
            {
                if (behavior == value)
                {
                    return;
                }
                Behavior old = behavior;
                behavior = value;
                if (old != null && old.Drawing == this)
                {
                    old.Stopping();
                }
                if (behavior == value && value != null)
                {
                    value.Drawing = this;
                    value.Started();
                }
                BehaviorChanged?.Invoke(behavior);
            }
        }

        internal DrawingControl Canvas { get; }

        public List<ControlBase> GetSelectedModule()
        {
            return Figures.OfType<ControlBase>().Where(f => f.Selected).ToList();
        }

        public List<ControlBase> GetUnSelectedModule()
        {
            return Figures.OfType<ControlBase>().Where(f => !f.Selected).ToList();
        }

        public IEnumerable<IFigure> GetSelectedFigures()
        {
            return Figures.Where(f => f.Selected).ToList();
        }

        /// <summary>
        /// The selected figures that can be copied: those shown, since a copy is previewed from
        /// how its source looks.
        /// </summary>
        public IEnumerable<IFigure> GetCanCopySelectedFigures()
        {
            return GetSelectedModule().Where(f => f.IsVisible).Cast<IFigure>().ToList();
        }

        /// <summary>
        /// Moves the selection box onto the selection and asks for the selected figures' properties.
        /// </summary>
        public void RaiseSelectionChanged(IEnumerable<IFigure> figures)
        {
            UpdateResizeBox();
            MsgManager.Notify_DisplayProperties(this, new SelectionChangedEventArgs(figures.ToList()));
        }

        /// <summary>
        /// Asks for the page's own properties.
        /// </summary>
        public void RaiseShowDrawingProperty()
        {
            MsgManager.Notify_DisplayProperties(this, null);
        }

        /// <summary>
        /// 更新选择框: draws the selection box around the selected figures (with size handles for
        /// a single one) or hides it when nothing is selected.
        /// </summary>
        public void UpdateResizeBox()
        {
            List<ControlBase> selected = GetSelectedModule();
            if (selected.Count == 0)
            {
                if (resizeBox != null)
                {
                    resizeBox.Visibility = Visibility.Collapsed;
                }
                return;
            }
            Rect bounds = selected[0].Rect;
            foreach (ControlBase figure in selected)
            {
                bounds.Union(figure.Rect);
            }
            ResizeBox.Show(bounds, selected.Count == 1);
        }

        /// <summary>
        /// 绘制对齐线: shows the given guide lines (null entries are skipped); null hides them.
        /// </summary>
        public void InvalidRender(List<Point[]> alignLines)
        {
            if (guideLines == null)
            {
                guideLines = new GuideLines();
                System.Windows.Controls.Panel.SetZIndex(guideLines, int.MaxValue);
                Canvas.Children.Add(guideLines);
            }
            guideLines.Lines = alignLines;
        }

        public void Add(IFigure figure)
        {
            Actions.Add(this, figure);
        }

        public void Group(List<ControlBase> figures, string groupId)
        {
            Actions.Group(this, figures, groupId);
        }

        public void MoveMany(List<ControlBase> figures, List<Point> offsets)
        {
            Actions.MoveMany(this, figures, offsets);
        }

        public void SetZIndex(List<ControlBase> figures, List<int> zIndexes)
        {
            Actions.SetZIndex(this, figures, zIndexes);
        }

        internal ResizeBox ResizeBox
        {
            get
            {
                if (resizeBox == null)
                {
                    resizeBox = new ResizeBox(this);
                    System.Windows.Controls.Panel.SetZIndex(resizeBox, int.MaxValue - 1);
                    Canvas.Children.Add(resizeBox);
                }
                return resizeBox;
            }
        }

        internal void AddFigure(IFigure figure)
        {
            Figures.Add(figure);
            Canvas.Children.Add((UIElement)figure);
            ControlBase control = figure as ControlBase;
            if (control != null)
            {
                control.Drawing = this;
            }
            if (figure is DSPDeviceModule)
            {
                DeviceModule = (ModuleControlBase)figure;
            }
        }

        internal void RemoveFigure(IFigure figure)
        {
            figure.Selected = false;
            Figures.Remove(figure);
            Canvas.Children.Remove((UIElement)figure);
            if (figure == DeviceModule)
            {
                DeviceModule = null;
            }
        }

        /// <summary>
        /// The topmost shown figure whose area holds the point, or null. Hit by area, so disabled
        /// controls (which take no mouse input) are found too.
        /// </summary>
        internal ControlBase HitTest(Point point)
        {
            return Figures.OfType<ControlBase>()
                .Where(f => f.Visibility == Visibility.Visible && f.Rect.Contains(point))
                .OrderByDescending(f => f.ZIndex)
                .ThenByDescending(f => Canvas.Children.IndexOf(f))
                .FirstOrDefault();
        }

        /// <summary>
        /// Makes the behaviour (possibly shared with other drawings) work on this drawing.
        /// </summary>
        internal void AttachBehavior()
        {
            if (behavior != null)
            {
                behavior.Drawing = this;
            }
        }

        /// <summary>
        /// Hands a mouse or key event to the behaviour; its exceptions go to UnhandledException.
        /// </summary>
        internal void Dispatch(Action<Behavior> handle)
        {
            if (behavior == null)
            {
                return;
            }
            AttachBehavior();
            try
            {
                handle(behavior);
            }
            catch (Exception ex) when (UnhandledException != null)
            {
                UnhandledException(this, new UnhandledExceptionNotificationEventArgs(ex));
            }
        }

        /// <summary>
        /// 选择变更参数: the figures now selected.
        /// </summary>
        public class SelectionChangedEventArgs : EventArgs
        {
            public SelectionChangedEventArgs(IEnumerable<IFigure> selectedFigures)
            {
                SelectedFigures = selectedFigures;
            }

            public IEnumerable<IFigure> SelectedFigures { get; }
        }
    }
}
