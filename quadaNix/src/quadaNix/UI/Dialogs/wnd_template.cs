/*
 * Hosts a module settings view inside a themed window and, for DSP modules, keeps a meter
 * subscription in step with the project state. The ClickedModuleArgs constructor builds the view
 * by reflection from the module menu's target type and picks a SizeToContent mode. It then sets
 * the title and tag, and for a DSPModule it records the device IP and ID and subscribes at once if
 * the project is running. Both constructors bind F5 to F7 and listen for project state changes:
 * RUNNING subscribes and EDITTING unsubscribes. Closing unsubscribes, detaches handlers and
 * disposes a BaseView.
 */
using quadaNix.GFigure;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using quadaNix.Theme;
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;
using quadaNix.Common;
using quadaNix.UI.Domain;
using quadaNix.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// wnd_template.xaml 的交互逻辑
    /// </summary>
    public partial class wnd_template : QuadaNixWindow
    {
        public System.Net.IPAddress mDevIP = null;
        public string ModuleID = string.Empty;//组件ID
        public Enum_DSPModuleType DSPModuleType = Enum_DSPModuleType.none;//组件类型

        private System.Windows.Controls.UserControl mview = null;
        public string DocID;//文档ID

        private DSPModule fDspModule;
        /// <summary>
        /// Set after the first oversize adjustment in ON_SizeChanged; from then on that handler no
        /// longer switches SizeToContent back to Width or Height.
        /// </summary>
        private bool fUserSizeChanged = false;
        /// <summary>
        /// 构造函数
        /// </summary>
        public wnd_template(ClickedModuleArgs args)
        {
            fUserSizeChanged = false;
            InitializeComponent();
            DocID = args.DocID;
            this.Loaded += ON_Wnd_ModuleSettings_Loaded;
            // Static event, so OnClosing must remove this handler or the closed window stays
            // referenced and keeps reacting.
            CommonProjectData.ProjectStateChanged += ON_ProjectStateChanged;
            this.addKeys();
            OnLoadUserControl(args.controlBase);
        }
      
        public wnd_template()
        {
            fUserSizeChanged = false;
            InitializeComponent();
            this.addKeys();
            CommonProjectData.ProjectStateChanged += ON_ProjectStateChanged;
        }
        
        #region 启动和停止实时匹配

        void ON_ProjectStateChanged(object sender,EventArgs e)
        {
            // The new state arrives as the sender, not in the event args; states other than
            // RUNNING and EDITTING are ignored.
            ProjectState state = (ProjectState)sender;
            switch (state)
            {
                case ProjectState.RUNNING:
                    LoadSubsRT();
                    break;
                case ProjectState.EDITTING:
                    UnLoadSubsRT();
                    break;
            }
        }

        /// <summary>
        /// 加载后限制路由界面窗口的最大尺寸
        /// </summary>
        private void ON_Wnd_ModuleSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Router views can grow the window through SizeToContent; once loaded they are capped
            // at 780 by 478.
            if (mview is DSPModuleView.IRouterView)
            {
                if (this.Width > 780)
                {
                    this.Width = 780;
                }
                if (this.Height > 478)
                {
                    this.Height = 478;
                }
            }
        }

        
        /// <summary>
        /// 加载 组件界面
        /// </summary>
        private void OnLoadUserControl(ModuleControlBase control)
        {
            // Without a target type name no view is built and the window keeps its default
            // content.
            if (control == null || control.MComponentMenu.TargetSource == null)
            {
                return;
            }

            // Type.GetType returns null for a name it cannot resolve, so an unknown target also
            // leaves the window empty.
            Type type = Type.GetType(control.MComponentMenu.TargetSource);

            if (type == null)
            {
                return;
            }
            List<object> paramList = new List<object>();
            if (!string.IsNullOrEmpty(control.MComponentMenu.TParams))
            {
                paramList = control.MComponentMenu.TParams.Split(',').ToList<object>();
            }
            // The control goes first, followed by each comma-separated TParams item as a string.
            // For example, "a,b" gives arguments (control, "a", "b"), so the target type needs a
            // constructor of that shape.
            paramList.Insert(0, control);
            this.mview = (System.Windows.Controls.UserControl)Activator.CreateInstance(type, paramList.ToArray());
            if (mview is DSPModuleView.IRouterView)
            {
                DSPModuleView.IRouterView isroter = (DSPModuleView.IRouterView)mview;
                // A side with at most 16 entries lets the window fit content in that direction.
                // For example, 8 inputs and 32 outputs size only the height, and when both exceed
                // 16 SizeToContent is left unchanged.
                if (isroter.InPageSize <= 16 && isroter.OutPageSize <= 16)
                {
                    this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                }
                else if (isroter.InPageSize <= 16 && isroter.OutPageSize > 16)
                {
                    this.SizeToContent = System.Windows.SizeToContent.Height;
                }
                else if (isroter.OutPageSize <= 16 && isroter.InPageSize > 16)
                {
                    this.SizeToContent = System.Windows.SizeToContent.Width;
                }
            }
            else
            {
                // Non-router views report their size changes so the window can be clamped to the
                // screen.
                this.mview.SizeChanged += ON_SizeChanged;
                this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }

            this.Content = this.mview;

            // Title falls back to Name when empty, then gets ExtendTitle and, for DSP modules, the
            // module ID. For example, Name "EQ", ExtendTitle "L" and ID "5" give "EQ - L [5]".
            this.Title = string.IsNullOrEmpty(control.Title) == true ? control.Name : control.Title;
            this.Tag = control.ID;
            if (!string.IsNullOrEmpty(control.ExtendTitle))
            {
                this.Title += " - ";
                this.Title += control.ExtendTitle;
            }

            if (control is DSPModule)
            {
                // The drawing's device module must be a DSPDeviceModule here, because the as-cast
                // result is dereferenced directly.
                this.mDevIP = (control.Drawing.DeviceModule as DSPDeviceModule).DevIP;
                this.DSPModuleType = control.ModuleType;
                this.ModuleID = control.ID;
                if (!string.IsNullOrEmpty(this.ModuleID))
                {
                    Title = this.Title + @" [" + this.ModuleID + @"]";
                }
                fDspModule = control as DSPModule;
                // A window opened while the project already runs receives no RUNNING event, so it
                // subscribes here.
                if(CommonProjectData.MProjectState == quadaNix.Common.ProjectState.RUNNING)
                {
                    LoadSubsRT();
                }
            }
        }

        /// <summary>
        /// 启动实时匹配，运行状态下启动
        /// </summary>
        private void LoadSubsRT()
        {
            // Subscribes only modules whose parameter data implements IMeterReciver, and only when
            // a device IP is known.
            if (fDspModule != null && fDspModule.BaseParamData != null && fDspModule.BaseParamData is IMeterReciver)
            {
                if (mDevIP != null)
                {
                    CmdManager.SubsMeter(this.mDevIP, ModuleID, true);
                }
            }
        }

        /// <summary>
        /// Unlike LoadSubsRT, this skips the meter-type check and sends the stop request for any
        /// module with a device IP.
        /// </summary>
        private void UnLoadSubsRT()
        {
            if (mDevIP != null)
            {
                CmdManager.SubsMeter(this.mDevIP, ModuleID, false);
            }
        }

        #endregion

        /// <summary>
        /// 界面尺寸改变后重设窗口自身尺寸，解决走马灯尺寸缩短后自身宽度没跟随问题
        /// </summary>
        private void ON_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Nothing changes while the width fits the screen and the height plus 30 fits the
            // screen height.
            if (e.NewSize.Width <= Lib.GetScreenPixel().Width && e.NewSize.Height + 30 <= Lib.GetScreenPixel().Height)
            { 
            }
            else
            {
                // Too wide: switch to manual sizing and clamp to the screen width. Otherwise,
                // until the first adjustment, the width keeps following the content.
                if (e.NewSize.Width > Lib.GetScreenPixel().Width)
                {
                    this.SizeToContent = System.Windows.SizeToContent.Manual;
                    this.Width = Lib.GetScreenPixel().Width;
                }
                else if (!fUserSizeChanged)
                {
                    this.SizeToContent = System.Windows.SizeToContent.Width;
                }
                // Too tall: use manual sizing at 50 below the screen height, then maximize. For
                // example, on a 1080-pixel screen a 1060-pixel view (1090 with the margin) sets
                // Height to 1030.
                if (e.NewSize.Height + 30 > Lib.GetScreenPixel().Height)
                {
                    this.SizeToContent = System.Windows.SizeToContent.Manual;
                    this.Height = Lib.GetScreenPixel().Height - 50;
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
                else if (!fUserSizeChanged)
                {
                    this.SizeToContent = System.Windows.SizeToContent.Height;
                }
                fUserSizeChanged = true;
            }
        }

        #region 窗口快捷键

        /// <summary>
        /// F5, F6 and F7 invoke the main view model's PushArchiveCmd, CompileCmd and
        /// UnrunProjectCmd, so these shortcuts also work while this window has focus.
        /// </summary>
        void addKeys()
        {
            //save
            KeyBinding saveK = new KeyBinding(UserEdit.CommonData.CMainWindowViewModel.PushArchiveCmd, Key.F5, ModifierKeys.None);
            this.InputBindings.Add(saveK);

            KeyBinding compileK = new KeyBinding(UserEdit.CommonData.CMainWindowViewModel.CompileCmd, Key.F6, ModifierKeys.None);
            this.InputBindings.Add(compileK);

            KeyBinding unrunK = new KeyBinding(UserEdit.CommonData.CMainWindowViewModel.UnrunProjectCmd, Key.F7, ModifierKeys.None);
            this.InputBindings.Add(unrunK);
        }

        #endregion

        #region 窗口关闭

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops any meter subscription and drops the static event handler before the view is
            // released.
            UnLoadSubsRT();
            CommonProjectData.ProjectStateChanged -= ON_ProjectStateChanged;
            if (this.mview != null)
            {
                mview.SizeChanged -= ON_SizeChanged;
                // Only BaseView instances are disposed; other view types are simply dropped.
                if (this.mview is DSPModuleView.BaseView)
                    (this.mview as DSPModuleView.BaseView).Dispose();
                this.mview = null;
            }
            base.OnClosing(e);
        }

        #endregion
    }
}
