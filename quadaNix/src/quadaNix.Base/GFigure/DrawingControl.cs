using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using quadaNix.Common;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models;
using quadaNix.Main.Models;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 页面画布: the canvas of one page. Its children are the page's controls; its Drawing (made by
    /// InitDrawing) edits them. It takes a toolbox drop of a ComponentMenu whose Source names a
    /// control type and puts a new control of that type where it was dropped, as an undoable
    /// action. The members marked [PropertyGridVisible(true)] are the page's own properties.
    /// </summary>
    public class DrawingControl : Canvas
    {
        private static readonly Pen GridPen = CreateGridPen();
        private readonly Enum_ComponentType componentType;
        private Visibility gridVisible = Visibility.Hidden;

        internal DrawingControl(Enum_ComponentType componentType)
        {
            this.componentType = componentType;
            AllowDrop = true;
            Background = Brushes.White;
            ClipToBounds = true;
            Width = 1920;
            Height = 1080;
        }

        /// <summary>
        /// The page size or zoom changed.
        /// </summary>
        internal event EventHandler PageChanged;

        public Drawing Drawing { get; private set; }

        /// <summary>
        /// 页面标题
        /// </summary>
        [PropertyGridVisible(true)]
        public string Title { get; set; }

        /// <summary>
        /// 页面宽度
        /// </summary>
        [PropertyGridVisible(true)]
        public double DisplayPageWidth
        {
            get { return Width; }
            set
            {
                Width = value;
                PageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 页面高度
        /// </summary>
        [PropertyGridVisible(true)]
        public double DisplayPageHeight
        {
            get { return Height; }
            set
            {
                Height = value;
                PageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 页面背景
        /// </summary>
        [PropertyGridVisible(true)]
        public Brush Bkground
        {
            get { return Background; }
            set { Background = value; }
        }

        /// <summary>
        /// 屏幕缩放倍数 the page is designed for.
        /// </summary>
        [PropertyGridVisible(true)]
        public Enum_ScreenScale ScreenScale { get; set; }

        /// <summary>
        /// 设备显示分类 the page is designed for.
        /// </summary>
        public Enum_DeviceIdom DeviceIdom { get; set; }

        /// <summary>
        /// 网格: a 10 unit grid drawn under the controls when visible.
        /// </summary>
        public Visibility GridVisible
        {
            get { return gridVisible; }
            set
            {
                gridVisible = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// 缩放比例 the page is shown at; the page is not zoomed.
        /// </summary>
        public double Scale { get; } = 1;

        /// <summary>
        /// The mouse position on the page.
        /// </summary>
        public Point MousePosition
        {
            get { return Mouse.GetPosition(this); }
        }

        /// <summary>
        /// Makes the page's Drawing if it has none. An editable drawing (true) takes the default
        /// behaviour, so the page can be edited with the mouse.
        /// </summary>
        public void InitDrawing(bool editable)
        {
            if (Drawing == null)
            {
                Drawing = new Drawing(this);
            }
            if (editable && Drawing.Behavior == null)
            {
                Drawing.Behavior = Behavior.Default;
            }
        }

        public void Undo()
        {
            if (Drawing != null)
            {
                Drawing.ActionManager.Undo();
            }
        }

        public void Redo()
        {
            if (Drawing != null)
            {
                Drawing.ActionManager.Redo();
            }
        }

        /// <summary>
        /// Puts a module control on the page as an undoable action: it keeps the menu it was made
        /// from, takes a non-empty title and joins the page's drawing.
        /// </summary>
        public void AutoCreateModuleControl(ModuleControlBase module, ComponentMenu menu, string title)
        {
            InitDrawing(true);
            module.MComponentMenu = menu;
            if (!string.IsNullOrEmpty(title))
            {
                module.Title = title;
            }
            module.InitData(Drawing);
            Actions.Add(Drawing, module);
        }

        /// <summary>
        /// 相关控件: the controls of the skip page with this ID (the skip buttons that switch to it
        /// are not among them).
        /// </summary>
        public List<ControlBase> GetRelateControlBase(string skipPageID)
        {
            return Children.OfType<ControlBase>()
                .Where(c => c.SkipPageID == skipPageID && c.ControlType != ControlType.UserSkipButton)
                .ToList();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (gridVisible != Visibility.Visible)
            {
                return;
            }
            for (double x = 10; x < ActualWidth; x += 10)
            {
                dc.DrawLine(GridPen, new Point(x, 0), new Point(x, ActualHeight));
            }
            for (double y = 10; y < ActualHeight; y += 10)
            {
                dc.DrawLine(GridPen, new Point(0, y), new Point(ActualWidth, y));
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            Drawing?.Dispatch(b => b.MouseDown(this, e));
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            Drawing?.Dispatch(b => b.MouseMove(this, e));
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            Drawing?.Dispatch(b => b.MouseUp(this, e));
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            ShowDropEffect(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            ShowDropEffect(e);
        }

        /// <summary>
        /// 放置组件: makes the control the dropped tool names, at the drop point. A module control
        /// goes on the page itself; any other element goes in a UsCtrlContainer. The new control
        /// is then the selection.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            ComponentMenu menu = DroppedMenu(e);
            Type type = menu == null ? null : FindControlType(menu.Source);
            if (type == null)
            {
                return;
            }
            object created = Activator.CreateInstance(type);
            Point point = e.GetPosition(this);
            InitDrawing(true);
            ControlBase figure;
            ModuleControlBase module = created as ModuleControlBase;
            if (module != null)
            {
                module.MoveTo(point.X, point.Y);
                AutoCreateModuleControl(module, menu, string.Empty);
                figure = module;
            }
            else
            {
                UsCtrlContainer container = new UsCtrlContainer();
                container.Content = created;
                IUserBase userBase = created as IUserBase;
                if (userBase != null)
                {
                    container.MWidth = userBase.MWidth + 2;
                    container.MHeight = userBase.MHeight + 2;
                }
                container.IsEnabled = false;
                container.MoveTo(point.X, point.Y);
                Actions.Add(Drawing, container);
                figure = container;
            }
            Drawing.Figures.ClearSelection();
            figure.Selected = true;
            Drawing.RaiseSelectionChanged(new List<IFigure> { figure });
            e.Handled = true;
        }

        private void ShowDropEffect(DragEventArgs e)
        {
            e.Effects = DroppedMenu(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// The dragged ComponentMenu when it is for this kind of page, else null.
        /// </summary>
        private ComponentMenu DroppedMenu(DragEventArgs e)
        {
            ComponentMenu menu = e.Data.GetData(typeof(ComponentMenu)) as ComponentMenu;
            return menu != null && menu.USType == componentType ? menu : null;
        }

        /// <summary>
        /// The UI element type with this full name in any loaded assembly.
        /// </summary>
        private static Type FindControlType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(fullName))
                .FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t));
        }

        private static Pen CreateGridPen()
        {
            Pen pen = new Pen(Brushes.Gainsboro, 0.5);
            pen.Freeze();
            return pen;
        }
    }
}
