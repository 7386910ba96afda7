/*
 * Builds the fixed, non-removable module layout for a DSP device canvas: analog inputs and outputs
 * sized from the component menu data, a two-channel USB input/output pair, and Dante input and
 * output blocks of eight channels each. Left-column modules take their y from mAItemGap and
 * right-column ones from mBItemGap, each offset growing by ten per channel plus 40 after a module
 * is placed. Each created module becomes mCurrentDragModule before finishAutoCreate is called. The
 * class also rescales the reported CPU load and, on drag enter, skips the base handling when an
 * AEC module is already on the drawing.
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

namespace quadaNix.UI
{
    public class AXE16IODrawingControl : DSPDrawingControl
    {
        /// <summary>
        /// Next y position in the left column, where analog, USB and Dante inputs go; starts at 40
        /// and only grows.
        /// </summary>
        private double mAItemGap = 40;
        /// <summary>
        /// Next y position in the right column, where outputs go; advanced separately from the left
        /// column.
        /// </summary>
        private double mBItemGap = 40;
        /// <summary>
        /// Modules queued by the AEC case of AddIninitoIOModule and linked, then cleared, by the
        /// Loaded handler.
        /// </summary>
        private List<ModuleControlBase> lstConnected = new List<ModuleControlBase>();
        /// <summary>
        /// Scaled load value returned by CPU; written only by the CPU setter.
        /// </summary>
        private float cpuRate;

        #region 重写属性
        /// <summary>
        /// 负载率
        /// </summary>
        public override float CPU
        {
            // Returns the stored scaled value, not the raw value last passed to the setter.
            get
            {
                return cpuRate;
            }
            set
            {
                // Stores the incoming load divided by 0.7 and rounded to one decimal: 35 becomes
                // 50.0 and 10 becomes 14.3. The main window is notified only when this rounded
                // value changes, so inputs that round to the same value raise no notification.
                if (cpuRate!=(float)Math.Round(value / 0.7f, 1))
                {
                    cpuRate = (float)Math.Round(value / 0.7f, 1);
                    //负载率存在变化
                    CommonData.CMainWindowViewModel.NotifyDSPResourceChange();
                }
            }
        }
        #endregion

        /// <summary>
        /// Resets both offsets to 40 and defers linking to Loaded, so it runs on whatever InitDSPUI
        /// queued before the control loaded.
        /// </summary>
        public AXE16IODrawingControl(ScrollViewer scrollViewer, ModuleControlBase refModule) : base(scrollViewer, refModule)
        {
            //记录画布之间的间隙
            this.mAItemGap = 40;
            this.mBItemGap = 40;
            //记录创建的AEC模块
            this.lstConnected = new List<ModuleControlBase>();

            //在了加载玩画布之后 进行连接
            this.Loaded += (a,b)=> {
                // Clearing after linking keeps a later Loaded from linking the same modules again.
                if (this.lstConnected.Count > 0)
                {
                    Domain.Utilities.MagicLinkLine(this.lstConnected, this.Drawing, true);
                    this.lstConnected.Clear();
                }
            };
        }
        /// <summary>
        /// 将界面添加到DSP控制元件上去
        /// </summary>
        public override void InitDSPUI()
        {
            // Both menu data and a reference module are required; if either is null nothing is
            // created, but the action manager is still cleared.
            if(this.ComponentMenuData!=null)
            {
                if(this.RefModule!=null)
                {
                    //应用于AEC进行定位使用的
                    double RefWidth = this.mCanvsScrollViewer.RenderSize.Width - 130d;
                    // Left column: analog inputs at y 40, then the USB input below them; right
                    // column: analog outputs at y 40, then the USB output. With 16 analog inputs
                    // the USB input lands at 40+16*10+40 = 240. Titles are passed empty.
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.ANALOG_IN,0, "");
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.ANALOG_OUT, 1, "");
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.USB, 2, "");

                    //增加当前的模拟输入 模拟输出
                    if (this.ComponentMenuData.DanteInNum>0)
                    {
                        // One block per full eight channels by integer division: 20 channels give
                        // two blocks, 7 give none; j becomes the block's tag.
                        for (int i= this.ComponentMenuData.DanteInNum / 8,j=0;j<i;j++)
                        {
                            //UI设计
                            var data = new ComponentMenu();
                            data.Name = @"Dante Input";
                            data.AnalogOutNum = 8;
                            data.TParams = data.AnalogOutNum.ToString();
                            data.USType = Enum_ComponentType.DSP;
                            data.ModueType = Enum_DSPModuleType.DanteInput;
                            data.TargetSource = @"quadaNix.UI.DSPModuleView.DanteInputSourceView";
                            //设置坐标
                            Point point = new Point(20, this.mAItemGap);
                            //设置ID
                            var ck3 = Lib.NewGuid16();
                            // Each Dante input block is 8*10+40 = 120 tall in the layout, so
                            // consecutive blocks are 120 apart at x 20.
                            this.mCurrentDragModule = this.createFixedTrackDSPModuleControl(data, point, @"最右边", ck3,string.Empty,this.ID, j);
                            //设置成固定的
                            mCurrentDragModule.CanRemove = false;
                            this.mCurrentDragModule.IsShowTitle = true;
                            //下一个位置
                            this.mAItemGap += (data.AnalogOutNum * 10 + 40);
                            //完成任务
                            this.finishAutoCreate();
                        }
                    }
                    if (this.ComponentMenuData.DanteOutNum > 0)
                    {
                        for (int i = this.ComponentMenuData.DanteOutNum / 8, j = 0; j < i; j++)
                        {
                            //UI设计
                            var data = new ComponentMenu();
                            data.Name = @"Dante Output";
                            data.AnalogInNum = 8;
                            data.TParams = data.AnalogInNum.ToString();
                            data.USType = Enum_ComponentType.DSP;
                            data.ModueType = Enum_DSPModuleType.DanteOutput;
                            data.TargetSource = @"quadaNix.UI.DSPModuleView.DanteOutputSourceView";
                            //设置ID
                            var id = Lib.NewGuid16();
                            //设置坐标
                            Point point = new Point(RefWidth, this.mBItemGap);
                            // Dante outputs start below the USB output at RefWidth, 120 apart.
                            this.mCurrentDragModule = this.createFixedTrackDSPModuleControl(data, point, @"最左边", id, string.Empty, this.ID, j);
                            this.mCurrentDragModule.IsShowTitle = true;
                            //设置成固定的
                            mCurrentDragModule.CanRemove = false;
                            //下一个位置
                            this.mBItemGap += (data.AnalogInNum * 10 + 40);
                            //完成任务
                            this.finishAutoCreate();
                        }
                    }
                }
            }
            // Runs after all auto-creation, whether or not any module was made.
            this.Drawing.ActionManager.Clear();
        }
        #region 界面加载


        /// <summary>
        /// 增加输入输出模块
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tagID"></param>
        private List<DSPModule> AddIninitoIOModule(Enum_IninitoIO_Type type,int tagID,string title)
        {
            // Creates the modules for one IO type, tags, titles and fixes them, and returns them
            // in creation order; a type with no case here returns an empty list and moves neither
            // offset.
            double RefWidth = this.mCanvsScrollViewer.RenderSize.Width - 130d;

            List<DSPModule> lstDSPModules = new List<DSPModule>();
            switch (type)
            {
                // The device's analog input count becomes this module's AnalogOutNum, with TParams
                // holding the same number as text; its height step follows that count.
                case Enum_IninitoIO_Type.ANALOG_IN:
                    //3.增加模拟输入UI
                    var data = new ComponentMenu();
                    data.Name = @"模拟输入";
                    data.AnalogOutNum = ComponentMenuData.AnalogInNum;
                    data.TParams = data.AnalogOutNum.ToString();
                    data.USType = Enum_ComponentType.DSP;
                    data.TargetSource = @"quadaNix.UI.DSPModuleView.InputSourceView";
                    data.ModueType = Enum_DSPModuleType.AnaInput;
                    data.BgColor = "#DC2bd1";
                    //设置坐标
                    Point point = new Point(20, this.mAItemGap);
                    //设置ID
                    var ck2 = Lib.NewGuid16();
                    // Index 0 below is this module, since the list is new in this call.
                    lstDSPModules.Add(this.createFixedTrackDSPModuleControl(data, point, @"最右边", ck2,title, this.ID, tagID));
                    this.mCurrentDragModule = lstDSPModules[0];
                    this.mCurrentDragModule.IsShowTitle = true;

                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;
                    //下一个位置
                    this.mAItemGap += (data.AnalogOutNum * 10 + 40);
                    //完成任务
                    this.finishAutoCreate();
                    break;
                // Mirrors the input case: the menu's AnalogOutNum becomes this module's
                // AnalogInNum; with 8 outputs mBItemGap grows by 8*10+40 = 120.
                case Enum_IninitoIO_Type.ANALOG_OUT:
                    //4.增加模拟输出UI
                    var data2 = new ComponentMenu();
                    data2.Name = @"模拟输出";
                    data2.AnalogInNum = ComponentMenuData.AnalogOutNum;
                    data2.TParams = data2.AnalogInNum.ToString();
                    data2.USType = Enum_ComponentType.DSP;
                    data2.ModueType = Enum_DSPModuleType.AnaOutput;
                    data2.TargetSource = @"quadaNix.UI.DSPModuleView.OutputSettingView";
                    data2.BgColor = "#DC2bd1";
                    //设置坐标
                    Point point2 = new Point(RefWidth, this.mBItemGap);
                    //设置ID
                    var ck3 = Lib.NewGuid16();

                    lstDSPModules.Add(this.createFixedTrackDSPModuleControl(data2, point2, @"最左边", ck3, title, this.ID, tagID));
                    this.mCurrentDragModule = lstDSPModules[0];
                    this.mCurrentDragModule.IsShowTitle = true;

                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;
                    //下一个位置
                    this.mBItemGap += (data2.AnalogInNum * 10 + 40);
                    //完成任务
                    this.finishAutoCreate();
                    break;
                // Same three-module row as elsewhere, input at x 20, processing at 160, output at
                // 300, but here all three hide their titles.
                case Enum_IninitoIO_Type.AEC:
                    //AEC的
                    var data3 = new ComponentMenu();
                    
                    data3.Name = @"AEC Input";
                    data3.AnalogOutNum = 4;
                    data3.USType = Enum_ComponentType.DSP;
                    data3.TParams = data3.AnalogOutNum.ToString();
                    data3.TargetSource = @"quadaNix.UI.DSPModuleView.InputSourceView";
                    data3.ModueType = Enum_DSPModuleType.AECInput;
                    data3.BgColor = "#ed5e29";
                    //设置坐标
                    Point point3 = new Point(20, this.mAItemGap);
                    //设置ID
                    var ckq3 = Lib.NewGuid16();
                    var dsp = this.createAECModuleControl(data3, point3, @"最右边", ckq3, title,this.ID, tagID);
                    lstDSPModules.Add(dsp);
                    dsp.ProcessType = Enum_AECProcessType.AECIN;
                    
                    this.mCurrentDragModule = dsp;
                    mCurrentDragModule.IsShowTitle = false;
                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;

                    // Input and processing modules are queued for linking; the output module is
                    // not.
                    this.lstConnected.Add(this.mCurrentDragModule as ModuleControlBase);

                    //下一个位置
                    this.finishAutoCreate();

                    //增加处理控件
                    data2 = new ComponentMenu();
                    data2.Name = "WORKBENCH";
                    data2.AnalogInNum = 4;
                    data2.AnalogOutNum = 4;
                    data2.TParams = data2.AnalogOutNum.ToString();
                    data2.USType = Enum_ComponentType.DSP;
                    data2.TargetSource = @"quadaNix.UI.DSPModuleView.AECView";
                    data2.ModueType = Enum_DSPModuleType.AEC;
                    data2.BgColor = "#ed5e29";
                    //设置坐标
                    var p2 = new Point(160, this.mAItemGap);
                    //设置ID
                    var ckq2 = Lib.NewGuid16();
                    var dsp2 = this.createAECModuleControl(data2, p2, string.Empty, ckq2,title, this.ID, tagID);
                    dsp2.ProcessType = Enum_AECProcessType.AECPRO;
                    lstDSPModules.Add(dsp2);

                    this.mCurrentDragModule = dsp2;
                    mCurrentDragModule.IsShowTitle = false;
                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;

                    this.lstConnected.Add(this.mCurrentDragModule as ModuleControlBase);
                    //下一个位置
                    this.finishAutoCreate();

                    //最右边的减去
                    var data4 = new ComponentMenu();
                    data4.Name = @"AEC OUTPUT";
                    data4.AnalogInNum = 4;
                    data4.USType = Enum_ComponentType.DSP;
                    data4.ModueType = Enum_DSPModuleType.AECOutput;
                    data4.BgColor = "#ed5e29";
                    //设置坐标
                    Point point4= new Point(300, this.mAItemGap);
                    //设置ID
                    var ckq4 = Lib.NewGuid16();
                    var dsp4 = this.createAECModuleControl(data4, point4, @"最右边", ckq4, title, this.ID, tagID);
                    // ProcessType AECREF marks this module as the group's output end.
                    dsp4.ProcessType = Enum_AECProcessType.AECREF;
                    lstDSPModules.Add(dsp4);

                    this.mCurrentDragModule = dsp4;
                    mCurrentDragModule.IsShowTitle = false;
                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;
                    //下一个位置
                    this.finishAutoCreate();

                    // Grows the left offset once for the whole row, by 4*10+40 = 80.
                    this.mAItemGap += (data3.AnalogOutNum* 10 + 40);
                    break;
                // Two modules in one branch: a two-channel USB input in the left column and a
                // two-channel USB output at RefWidth in the right column, each offset growing by
                // 2*10+40 = 60.
                case Enum_IninitoIO_Type.USB:
                    //USB模拟输入UI
                    var dataUSBIN = new ComponentMenu();
                    dataUSBIN.Name = @"USB输入";
                    dataUSBIN.AnalogOutNum =2;
                    dataUSBIN.TParams = dataUSBIN.AnalogOutNum.ToString();
                    dataUSBIN.USType = Enum_ComponentType.DSP;
                    dataUSBIN.ModueType = Enum_DSPModuleType.USBInput;
                    dataUSBIN.TargetSource = @"quadaNix.UI.DSPModuleView.USBInputSourceView";
                    dataUSBIN.BgColor = "#DC2bd1";
                    //设置坐标
                    point4 = new Point(20, this.mAItemGap);
                    //设置ID
                    var ck4 = Lib.NewGuid16();

                    // point4 is the variable declared in the AEC case; all switch sections share
                    // one scope, and it is assigned here before use.
                    lstDSPModules.Add(this.createFixedTrackDSPModuleControl(dataUSBIN, point4, @"最左边", ck4, title, this.ID, tagID));
                    this.mCurrentDragModule = lstDSPModules[0];
                    this.mCurrentDragModule.IsShowTitle = true;

                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;
                    //下一个位置
                    this.mAItemGap += (dataUSBIN.AnalogOutNum * 10 + 40);
                    //完成任务
                    this.finishAutoCreate();
                    //USB模拟输出UI
                    var dataUSBOUT = new ComponentMenu();
                    dataUSBOUT.Name = @"USB输出";
                    dataUSBOUT.AnalogInNum = 2;
                    dataUSBOUT.TParams = dataUSBOUT.AnalogInNum.ToString();
                    dataUSBOUT.USType = Enum_ComponentType.DSP;
                    dataUSBOUT.ModueType = Enum_DSPModuleType.USBOutput;
                    dataUSBOUT.TargetSource = @"quadaNix.UI.DSPModuleView.USBOutputSourceView";
                    dataUSBOUT.BgColor = "#DC2bd1";
                    //设置坐标
                    Point point5 = new Point(RefWidth, this.mBItemGap);
                    //设置ID
                    var ck5 = Lib.NewGuid16();

                    lstDSPModules.Add(this.createFixedTrackDSPModuleControl(dataUSBOUT, point5, @"最右边", ck5, title, this.ID, tagID));
                    // Index 1 is the USB output, because the USB input was added first in this
                    // branch.
                    this.mCurrentDragModule = lstDSPModules[1];
                    this.mCurrentDragModule.IsShowTitle = true;

                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;
                    //下一个位置
                    this.mBItemGap += (dataUSBOUT.AnalogInNum * 10 + 40);
                    //完成任务
                    this.finishAutoCreate();
                    break;
            }
            // For USB the order is input then output.
            return lstDSPModules;
         }
        #endregion

        #region 重写基类

        /// <summary>
        /// Looks for a ComponentMenu in the drag data and, for an AEC module, checks whether the
        /// drawing already holds one before handing off to the base handler.
        /// </summary>
        protected override void DrawingControl_DragEnter(object sender, DragEventArgs e)
        {
            // as yields null when the drag data is not a ComponentMenu, and that case goes
            // straight to the base call.
            var data = e.Data.GetData(typeof(ComponentMenu)) as ComponentMenu;
            if (data != null)
            {
                // When at least one DSPModule with ModuleType AEC is already among the figures,
                // the method returns early and the base handling is skipped.
                if (data.ModueType == Enum_DSPModuleType.AEC)
                {
                    //AEC输入输出模块
                    if(this.Drawing.Figures.Count(c=>(c is DSPModule)&&(c as DSPModule).ModuleType==Enum_DSPModuleType.AEC)>=1)
                    {
                        return;
                    }
                }
            }

            // Reached for every non-AEC module, for missing data, and for the first AEC module.
            base.DrawingControl_DragEnter(sender, e);
        }
        #endregion
    }
}
