/*
 * Builds a fixed module layout on a DSP drawing canvas. InitDSPUI calls CreateModules to place
 * three AEC rows and two analog output zones, then adds one Dante input or output module for each
 * full group of eight Dante channels. Modules stack in a left input column and a right output
 * column. Each column has its own y cursor, and every placement moves that cursor down by channel
 * count times 10 plus 40. AEC input and processing modules are collected in lstNeedMagicLinks and
 * passed to Utilities.MagicLinkLine when the control's Loaded event fires; the list is then
 * emptied.
 */
using quadaNix.Common;
using quadaNix.GFigure;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using quadaNix.UI.Domain;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace quadaNix.UI
{
    /// <summary>
    /// DSP drawing control whose InitDSPUI override fills the canvas with modules marked CanRemove
    /// = false.
    /// </summary>
    public class AXE1208DrawingControl : DSPDrawingControl
    {
        #region 构造函数

        /// <summary>
        /// Both column cursors start at 40, so the first module in each column sits 40 units from
        /// the top. The Loaded handler links only the modules queued before it runs. It then clears
        /// the list, so a later Loaded event (WPF can raise it again when the control is
        /// re-attached) does not pass the same modules a second time.
        /// </summary>
        public AXE1208DrawingControl(ScrollViewer scrollViewer, ModuleControlBase refModule) : base(scrollViewer, refModule)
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
        #region 对象字段

        #region 自动对齐计数

        /// <summary>
        /// 自动对齐计
        /// </summary>
        private double aIndexAnalogIn_y;

        /// <summary>
        /// Next y position in the right-hand output column. It starts at 40 and grows after each
        /// output-side module, independently of aIndexAnalogIn_y.
        /// </summary>
        private double aIndexAnalogOut_y;

        /// <summary>
        /// 需要创建关联线的模块
        /// </summary>
        private List<ModuleControlBase> lstNeedMagicLinks;
        #endregion

        #endregion

        #region 对象方法

        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        public override void InitDSPUI()
        {
            // Without menu data or a reference module, no modules are created, but the action
            // manager is still cleared, as on the normal path.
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
            // The output column x is 130 less than the scroll viewer's current RenderSize width,
            // so it depends on the width at the moment InitDSPUI runs.
            double outParrent_x = mCanvsScrollViewer.RenderSize.Width - 130;
            // The call order fixes the stacking. With both cursors at 40, AEC L lands at y 40, AEC
            // R at 120 and the scene-mix row at 200, since each AEC row adds 4 * 10 + 40 = 80;
            // this leaves the input cursor at 280. ZONE A and ZONE B take output y 40 and 120,
            // leaving the output cursor at 200. The numbers 0 to 4 become each module's TagID, and
            // the returned lists are not used.
            CreateModules(Enum_IninitoIO_Type.AEC, 0, "AEC L");
            CreateModules(Enum_IninitoIO_Type.AEC, 1, "AEC R");
            CreateModules(Enum_IninitoIO_Type.AEC, 2, "场景混音 MIC");
            CreateModules(Enum_IninitoIO_Type.ANALOG_OUT, 3, "ZONE A");
            CreateModules(Enum_IninitoIO_Type.ANALOG_OUT, 4, "ZONE B");
            // DANTE输入
            if (ComponentMenuData.DanteInNum > 0)
            {
                // Integer division gives one eight-channel module per full group of eight, so 16
                // gives 2, 12 gives 1, and the remainder gets no module. The loop index i is
                // passed as the last argument, numbering the Dante modules from 0.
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
                    // Each Dante module takes 8 * 10 + 40 = 120 units, and the first one starts at
                    // y 280, below the AEC rows.
                    aIndexAnalogIn_y += menu.AnalogOutNum * 10 + 40;
                    finishAutoCreate();
                }

            }
            // DANTE输出
            if (ComponentMenuData.DanteOutNum > 0)
            {
                // Same grouping by eight as the inputs. These modules go in the output column
                // below the two zones, the first at y 200.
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
        private List<DSPModule> CreateModules(Enum_IninitoIO_Type type, int tagId, string tag)
        {
            double outParrent_x = mCanvsScrollViewer.RenderSize.Width - 130;
            List<DSPModule> lstModules = new List<DSPModule>();
            switch (type)
            {
                case Enum_IninitoIO_Type.ANALOG_OUT:
                    {
                        ComponentMenu cm_ao = new ComponentMenu();
                        cm_ao.Name = "模拟量输出模块";
                        cm_ao.AnalogInNum = 4;
                        cm_ao.TParams = cm_ao.AnalogInNum.ToString();
                        cm_ao.USType = Enum_ComponentType.DSP;
                        cm_ao.ModueType = Enum_DSPModuleType.AnaOutput;
                        cm_ao.TargetSource = "quadaNix.UI.DSPModuleView.OutputSettingView";
                        cm_ao.BgColor = "#FF683070";
                        Point p_ao = new Point(outParrent_x, aIndexAnalogOut_y);
                        string IDao = Lib.NewGuid16();
                        lstModules.Add(createFixedTrackDSPModuleControl(cm_ao, p_ao, "自动添加模块", IDao, tag, this.ID, tagId));
                        // Index 0 is the module just added, because the list is new for this call.
                        mCurrentDragModule = lstModules[0];
                        mCurrentDragModule.IsShowTitle = true;
                        mCurrentDragModule.CanRemove = false;
                        mCurrentDragModule.TagID = tagId;
                        // With four channels, the output cursor moves 4 * 10 + 40 = 80.
                        aIndexAnalogOut_y += cm_ao.AnalogInNum * 10 + 40;
                        finishAutoCreate();
                    }
                    break;
                case Enum_IninitoIO_Type.AEC:
                    {
                        ComponentMenu pIn = new ComponentMenu();
                        pIn.Name = "AEC输入通道";
                        pIn.AnalogOutNum = 4;
                        pIn.USType = Enum_ComponentType.DSP;
                        pIn.TParams = pIn.AnalogOutNum.ToString();
                        pIn.TargetSource = "quadaNix.UI.DSPModuleView.InputSourceView";
                        pIn.ModueType = Enum_DSPModuleType.AECInput;
                        pIn.BgColor = "#FF187458";
                        Point p = new Point(20, aIndexAnalogIn_y);
                        string ID = Lib.NewGuid16();
                        // An AEC row is three modules on one line at x 20, 160 and 300, all at the
                        // current input y. The cursor is advanced only once, after the third
                        // module.
                        AECModule aecIn = createAECModuleControl(pIn, p, "自动添加模块", ID, tag, this.ID, tagId);
                        lstModules.Add(aecIn);
                        aecIn.ProcessType = Enum_AECProcessType.AECIN;
                        mCurrentDragModule = aecIn;
                        mCurrentDragModule.IsShowTitle = true;
                        mCurrentDragModule.CanRemove = false;
                        mCurrentDragModule.TagID = tagId;
                        // Only the input and processing modules are queued for linking; the output
                        // module is not added.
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
                        // Unlike the other two, the processing module gets string.Empty in place
                        // of "自动添加模块" as its third argument.
                        AECModule aecCenter = createAECModuleControl(processModule, pProcess, string.Empty, aecID, tag, this.ID, tagId);
                        aecCenter.ProcessType = Enum_AECProcessType.AECPRO;
                        lstModules.Add(aecCenter);

                        mCurrentDragModule = aecCenter;
                        mCurrentDragModule.IsShowTitle = true;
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
                        mCurrentDragModule.IsShowTitle = true;
                        mCurrentDragModule.CanRemove = false;
                        mCurrentDragModule.TagID = tagId;
                        finishAutoCreate();

                        // One row height of 80 covers all three modules, based on the input
                        // module's 4 channels.
                        aIndexAnalogIn_y += pIn.AnalogOutNum * 10 + 40;
                    }
                    break;
                default:
                    break;
            }
            return lstModules;
        }
        #endregion 
        #endregion
    }
}
