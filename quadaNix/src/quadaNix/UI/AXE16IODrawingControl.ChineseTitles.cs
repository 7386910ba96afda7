/*
 * Sets up a DSP drawing canvas with fixed analog input, analog output and USB modules, plus Dante
 * modules in groups of eight, and reports a rescaled CPU load. InitDSPUI drives CreateModules,
 * which places each module at the current y of the left input or right output column. Each
 * placement moves that column's cursor down by channel count times 10 plus 40. Modules queued in
 * lstNeedMagicLinks are linked through Utilities.MagicLinkLine when the control loads. The
 * DragEnter override lets an AEC module be dropped only while none exists on the drawing.
 */
using quadaNix.Common;
using quadaNix.GFigure;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using quadaNix.UI.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace quadaNix.UI
{
    /// <summary>
    /// DSP drawing control with auto-placed, non-removable modules, a rescaled CPU value and a rule
    /// allowing only one AEC module.
    /// </summary>
    public class AXE16IODrawingControl : DSPDrawingControl
    {
        #region 构造函数

        /// <summary>
        /// Both column cursors start at 40. Loaded can fire more than once in WPF, so the handler
        /// empties the list after linking; this keeps already linked modules from being passed
        /// again.
        /// </summary>
        public AXE16IODrawingControl(ScrollViewer scrollViewer, ModuleControlBase refModule) : base(scrollViewer, refModule)
        {
            aIndexAnalogIn_y = 40;
            aIndexAnalogOut_y = 40;
            lstNeedMagicLinks = new List<ModuleControlBase>();
            Loaded += (s, e) =>
            {
                if (lstNeedMagicLinks.Count > 0)
                {
                    Utilities.MagicLinkLine(lstNeedMagicLinks, Drawing, true);
                    lstNeedMagicLinks.Clear();
                }

            };
        }

        #endregion

        #region 对象属性

        #region CPU占用  
        /// <summary>
        /// CPU占用度
        /// </summary>
        public override float CPU
        {
            // Returns the stored, already rescaled value, not the value last assigned.
            get { return mCPU; }

            set
            {
                // The incoming load is divided by 0.7 and rounded to one decimal: 0.35 becomes 0.5
                // and 14 becomes 20. The comparison uses the rounded result, so assignments that
                // round to the current value raise no notification.
                if (mCPU != (float)Math.Round(value / 0.7f, 1))
                {
                    mCPU = (float)Math.Round(value / 0.7f, 1);
                    
                    // Only a real change notifies the main window view model that DSP resources
                    // changed.
                    CommonData.CMainWindowViewModel.NotifyDSPResourceChange();
                }
            }
        }
        #endregion

        #endregion  

        #region 对象字段

        #region 自动对齐计数

        /// <summary>
        /// 自动对齐计数  模拟量输入
        /// </summary>
        private double aIndexAnalogIn_y;

        /// <summary>
        /// Next y in the right-hand output column. It starts at 40 and is advanced by each
        /// output-side module.
        /// </summary>
        private double aIndexAnalogOut_y;

        /// <summary>
        /// 需要创建关联线的模块
        /// </summary>
        private List<ModuleControlBase> lstNeedMagicLinks; 
        #endregion

        /// <summary>
        /// CPU占用度
        /// </summary>
        private float mCPU;
       
        #endregion

        #region 对象方法

        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        public override void InitDSPUI()
        {
            // With no menu data or no reference module, nothing is created; the action manager is
            // cleared just as at the end of the normal path.
            if (ComponentMenuData == null)
            {
                Drawing.ActionManager.Clear();
                return;
            }
            if (RefModule == null)
            {
                Drawing.ActionManager.Clear();
                return;
            }
            // The output column x is the scroll viewer's rendered width less 130, so it reflects
            // the width at the time this runs.
            double outParrent_x = mCanvsScrollViewer.RenderSize.Width - 130;
            // 音频输入
            CreateModules(Enum_IninitoIO_Type.ANALOG_IN, 0);
            // 音频输出
            CreateModules(Enum_IninitoIO_Type.ANALOG_OUT, 1);
            // USB
            CreateModules(Enum_IninitoIO_Type.USB, 2);
            // DANTE输入
            if (ComponentMenuData.DanteInNum > 0)
            {
                // One eight-channel Dante input is created per full group of eight channels, and
                // integer division drops any remainder: 12 channels give one module and 7 give
                // none. With AnalogInNum = 8, the analog input sits at y 40 (cursor to 120) and
                // the USB input at 120 (cursor to 180), so the first Dante input starts at y 180.
                int num = ComponentMenuData.DanteInNum / 8;
                for (int i = 0; i < num; i++)
                {
                    ComponentMenu menu = new ComponentMenu();
                    menu.Name = "DANTE输入模块";
                    menu.AnalogOutNum = 8;
                    menu.TParams = menu.AnalogOutNum.ToString();
                    menu.USType = Enum_ComponentType.DSP;
                    menu.ModueType = Enum_DSPModuleType.DanteInput;
                    menu.TargetSource = "quadaNix.UI.DSPModuleView.DanteInputSourceView";
                    Point p = new Point(20, aIndexAnalogIn_y);
                    string ID = quadaNix.Common.Lib.NewGuid16();
                    mCurrentDragModule = createFixedTrackDSPModuleControl(menu, p, "自动添加模块", ID, string.Empty, this.ID, i);
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.IsShowTitle = true;
                    // Each Dante module takes 8 * 10 + 40 = 120 units of height.
                    aIndexAnalogIn_y += menu.AnalogOutNum * 10 + 40;
                    finishAutoCreate();
                }

            }
            // DANTE输出
            if (ComponentMenuData.DanteOutNum > 0)
            {
                // Outputs use the same grouping by eight, placed in the right column. With
                // AnalogOutNum = 8, they start below the analog output (40 to 120) and the USB
                // output (120 to 180), at y 180.
                int num = ComponentMenuData.DanteOutNum / 8;
                for (int i = 0; i < num; i++)
                {
                    ComponentMenu menu = new ComponentMenu();
                    menu.Name = "DANTE输出模块";
                    menu.AnalogInNum = 8;
                    menu.TParams = menu.AnalogInNum.ToString();
                    menu.USType = Enum_ComponentType.DSP;
                    menu.ModueType = Enum_DSPModuleType.DanteOutput;
                    menu.TargetSource = "quadaNix.UI.DSPModuleView.DanteOutputSourceView";
                    string ID = quadaNix.Common.Lib.NewGuid16();
                    Point p = new Point(outParrent_x, aIndexAnalogOut_y);
                    mCurrentDragModule = createFixedTrackDSPModuleControl(menu, p, "DanteOut模块", ID, string.Empty, this.ID, i);
                    mCurrentDragModule.IsShowTitle = true;
                    mCurrentDragModule.CanRemove = false;

                    aIndexAnalogOut_y += menu.AnalogInNum * 10 + 40;
                    finishAutoCreate();
                }

            }
            Drawing.ActionManager.Clear();

        }
        #endregion

        #region 自动添加模块
        /// <summary>
        /// 自动添加模块
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tagId"></param>
        private List<DSPModule> CreateModules(Enum_IninitoIO_Type type, int tagId, string tag = "")
        {
            double outParrent_x = mCanvsScrollViewer.RenderSize.Width - 130;
            List<DSPModule> lstModules = new List<DSPModule>();
            // The case bodies have no braces, so all their locals share the switch's scope; a new
            // case needs names not already used in another case.
            switch (type)
            {
                case Enum_IninitoIO_Type.ANALOG_IN:
                    ComponentMenu cm_ai = new ComponentMenu();
                    cm_ai.Name = "模拟量输入模块";
                    // The channel count comes from the menu data, so the block height varies: 8
                    // inputs take 8 * 10 + 40 = 120, and zero inputs still take 40.
                    cm_ai.AnalogOutNum = ComponentMenuData.AnalogInNum;
                    cm_ai.TParams = cm_ai.AnalogOutNum.ToString();
                    cm_ai.USType = Enum_ComponentType.DSP;
                    cm_ai.TargetSource = "quadaNix.UI.DSPModuleView.InputSourceView";
                    cm_ai.ModueType = Enum_DSPModuleType.AnaInput;
                    cm_ai.BgColor = "#FF683070";
                    Point p_ai = new Point(20, aIndexAnalogIn_y);
                    string IDai = Lib.NewGuid16();
                    lstModules.Add(createFixedTrackDSPModuleControl(cm_ai, p_ai, "自动添加模块", IDai, tag, this.ID, tagId)); ;
                    mCurrentDragModule = lstModules[0];
                    mCurrentDragModule.IsShowTitle = true;
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagId;
                    aIndexAnalogIn_y += cm_ai.AnalogOutNum * 10 + 40;
                    finishAutoCreate();
                    break;
                case Enum_IninitoIO_Type.ANALOG_OUT:
                    ComponentMenu cm_ao = new ComponentMenu();
                    cm_ao.Name = "模拟量输出模块";
                    // The output module's input count mirrors ComponentMenuData.AnalogOutNum, and
                    // the module goes in the right column.
                    cm_ao.AnalogInNum = ComponentMenuData.AnalogOutNum;
                    cm_ao.TParams = cm_ao.AnalogInNum.ToString();
                    cm_ao.USType = Enum_ComponentType.DSP;
                    cm_ao.ModueType = Enum_DSPModuleType.AnaOutput;
                    cm_ao.TargetSource = "quadaNix.UI.DSPModuleView.OutputSettingView";
                    cm_ao.BgColor = "#FF683070";
                    Point p_ao = new Point(outParrent_x, aIndexAnalogOut_y);
                    string IDao = Lib.NewGuid16();
                    lstModules.Add(createFixedTrackDSPModuleControl(cm_ao, p_ao, "自动添加模块", IDao, tag, this.ID, tagId));
                    mCurrentDragModule = lstModules[0];
                    mCurrentDragModule.IsShowTitle = true;
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagId;
                    aIndexAnalogOut_y += cm_ao.AnalogInNum * 10 + 40;
                    finishAutoCreate();
                    break;
                case Enum_IninitoIO_Type.AEC:
                    ComponentMenu pIn = new ComponentMenu();
                    pIn.Name = "AEC输入通道";
                    pIn.AnalogOutNum = 4;
                    pIn.USType = Enum_ComponentType.DSP;
                    pIn.TParams = pIn.AnalogOutNum.ToString();
                    pIn.TargetSource = "quadaNix.UI.DSPModuleView.InputSourceView";
                    pIn.ModueType = Enum_DSPModuleType.AECInput;
                    pIn.BgColor = "#FF187458";
                    // The input, processing and output modules of an AEC row share the current
                    // input y at x 20, 160 and 300. Their titles are set hidden.
                    Point p = new Point(20, aIndexAnalogIn_y);
                    string ID = Lib.NewGuid16();
                    AECModule aecIn = createAECModuleControl(pIn, p, "自动添加模块", ID, tag, this.ID, tagId);
                    lstModules.Add(aecIn);
                    aecIn.ProcessType = Enum_AECProcessType.AECIN;
                    mCurrentDragModule = aecIn;
                    mCurrentDragModule.IsShowTitle = false;
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagId;
                    // Only the input and processing modules are queued for linking on load.
                    lstNeedMagicLinks.Add(mCurrentDragModule as ModuleControlBase);
                    finishAutoCreate();

                    //处理模块
                    ComponentMenu processModule = new ComponentMenu();
                    processModule.Name = "AEC处理模块";
                    processModule.AnalogInNum = 4;
                    processModule.AnalogOutNum = 4;
                    processModule.TParams = processModule.AnalogOutNum.ToString();
                    processModule.USType = Enum_ComponentType.DSP;
                    processModule.TargetSource = "quadaNix.UI.DSPModuleView.AECView";
                    processModule.ModueType = Enum_DSPModuleType.AEC;
                    processModule.BgColor = "#FF187458";
                    Point pProcess = new Point(160, aIndexAnalogIn_y);
                    string aecID = Lib.NewGuid16();
                    AECModule aecCenter = createAECModuleControl(processModule, pProcess, string.Empty, aecID, tag, this.ID, tagId);
                    aecCenter.ProcessType = Enum_AECProcessType.AECPRO;
                    lstModules.Add(aecCenter);

                    mCurrentDragModule = aecCenter;
                    mCurrentDragModule.IsShowTitle = false;
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagId;
                    lstNeedMagicLinks.Add(mCurrentDragModule as ModuleControlBase);
                    finishAutoCreate();

                    ComponentMenu cm_ai_out = new ComponentMenu();
                    cm_ai_out.Name = "AEC输出通道";
                    cm_ai_out.AnalogInNum = 4;
                    cm_ai_out.USType = Enum_ComponentType.DSP;
                    cm_ai_out.ModueType = Enum_DSPModuleType.AECOutput;
                    cm_ai_out.BgColor = "#FF187458";
                    Point p_ai_out = new Point(300, aIndexAnalogIn_y);
                    string IDaioAEC = Lib.NewGuid16();
                    AECModule aecOut = createAECModuleControl(cm_ai_out, p_ai_out, "自动添加模块", IDaioAEC, tag, this.ID, tagId);
                    lstModules.Add(aecOut);
                    aecOut.ProcessType = Enum_AECProcessType.AECREF;

                    mCurrentDragModule = aecOut;
                    mCurrentDragModule.IsShowTitle = false;
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagId;
                    finishAutoCreate();

                    // The input cursor moves once for the whole row, by 4 * 10 + 40 = 80.
                    aIndexAnalogIn_y += pIn.AnalogOutNum * 10 + 40;

                    break;
                case Enum_IninitoIO_Type.USB:// USB输入2个端口
                    ComponentMenu usbIN = new ComponentMenu();
                    usbIN.Name = "USB输入模块";
                    usbIN.AnalogOutNum = 2;
                    usbIN.TParams = usbIN.AnalogOutNum.ToString();
                    usbIN.USType = Enum_ComponentType.DSP;
                    usbIN.ModueType = Enum_DSPModuleType.USBInput;
                    usbIN.TargetSource = "quadaNix.UI.DSPModuleView.USBInputSourceView";
                    usbIN.BgColor = "#FF325C71";
                    // The USB input goes in the left column and the USB output in the right, each
                    // two channels high: 2 * 10 + 40 = 60.
                    Point usbP = new Point(20, aIndexAnalogIn_y);
                    string USBID = Lib.NewGuid16();
                    lstModules.Add(createFixedTrackDSPModuleControl(usbIN, usbP, "自动添加模块", USBID, tag, this.ID, tagId));
                    mCurrentDragModule = lstModules[0];
                    mCurrentDragModule.IsShowTitle = true;
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagId;
                    aIndexAnalogIn_y += usbIN.AnalogOutNum * 10 + 40;
                    finishAutoCreate();

                    ComponentMenu usbOut = new ComponentMenu();
                    usbOut.Name = "USB输出模块";
                    usbOut.AnalogInNum = 2;
                    usbOut.TParams = usbOut.AnalogInNum.ToString();
                    usbOut.USType = Enum_ComponentType.DSP;
                    usbOut.ModueType = Enum_DSPModuleType.USBOutput;
                    usbOut.TargetSource = "quadaNix.UI.DSPModuleView.USBOutputSourceView";
                    usbOut.BgColor = "#FF325C71";
                    Point usbPout = new Point(outParrent_x, aIndexAnalogOut_y);
                    string IDusbOut = Lib.NewGuid16();
                    lstModules.Add(createFixedTrackDSPModuleControl(usbOut, usbPout, "自动添加模块", IDusbOut, tag, this.ID, tagId));
                    // Index 1 is the output module, because the input was added at index 0.
                    mCurrentDragModule = lstModules[1];
                    mCurrentDragModule.IsShowTitle = true;
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagId;
                    aIndexAnalogOut_y += usbOut.AnalogInNum * 10 + 40;
                    finishAutoCreate();
                    break;
                default:
                    break;
            }
            return lstModules;
        }

        #endregion 

        #region 事件处理   
        /// <summary>
        /// 阻止AEC处理模块添加不兼容的 音频处理模块 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void DrawingControl_DragEnter(object sender, DragEventArgs e)
        {
            // The as cast yields null when the drag carries no ComponentMenu, which sends it to
            // the else branch and the base handler.
            var content = e.Data.GetData(typeof(ComponentMenu)) as ComponentMenu;
            if (content != null && content.ModueType == Enum_DSPModuleType.AEC)
            {
                // Counts every DSPModule on the drawing whose ModuleType is AEC. If one already
                // exists (count 1 or more), the base handler is not called for an AEC drag.
                // Content that is not an AEC module always reaches the base handler.
                var sameModules = Drawing.Figures.Where(c => (c is DSPModule) && (c as DSPModule).ModuleType == Enum_DSPModuleType.AEC).Count();
                if (sameModules < 1)
                {
                    base.DrawingControl_DragEnter(sender, e);
                }
            }
            else
            {
                base.DrawingControl_DragEnter(sender, e);
            }
        }

        #endregion
        #endregion
    }
}
