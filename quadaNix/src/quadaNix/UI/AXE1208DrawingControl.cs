/*
 * Builds the fixed, non-removable module layout for one DSP device canvas: three AEC groups down
 * the left column, two four-channel analog outputs down the right column, then Dante input and
 * output blocks sized from the component menu data. Two running offsets, mAItemGap for the left
 * column and mBItemGap for the right, give each new module its y position and grow by ten per
 * channel plus 40 after a module is placed. Each created module becomes mCurrentDragModule before
 * finishAutoCreate is called. AEC input and processing modules are collected in lstConnected and
 * linked by the Loaded handler.
 */
using quadaNix.Common;
using quadaNix.GFigure;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using quadaNix.UI.Domain;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace quadaNix.UI
{
    public class AXE1208DrawingControl : DSPDrawingControl
    {
        /// <summary>
        /// Next y position in the left column, where AEC groups and Dante inputs go; starts at 40
        /// and only grows.
        /// </summary>
        private double mAItemGap = 40;
        /// <summary>
        /// Next y position in the right column, where analog and Dante outputs go; advanced
        /// separately from the left column.
        /// </summary>
        private double mBItemGap = 40;
        /// <summary>
        /// AEC modules waiting to be linked; AddIninitoIOModule fills it and the Loaded handler
        /// empties it.
        /// </summary>
        private List<ModuleControlBase> lstConnected = new List<ModuleControlBase>();
        /// <summary>
        /// Resets both offsets to 40 so the layout starts at the top, and defers linking to Loaded
        /// so it runs after InitDSPUI has filled lstConnected, as long as InitDSPUI ran before the
        /// control loaded.
        /// </summary>
        public AXE1208DrawingControl(ScrollViewer scrollViewer, ModuleControlBase refModule) : base(scrollViewer, refModule)
        {
            //记录画布之间的间隙
            this.mAItemGap = 40;
            this.mBItemGap = 40;
            //记录创建的AEC模块
            this.lstConnected = new List<ModuleControlBase>();

            //在了加载玩画布之后 进行连接
            this.Loaded += (a,b)=> {
                // Modules queued after a Loaded event wait for the next one; clearing after
                // linking keeps a later Loaded from linking the same modules again.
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
            // Both menu data and a reference module are required; if either is null no module is
            // created, but the action manager is still cleared at the end.
            if(this.ComponentMenuData!=null)
            {
                if(this.RefModule!=null)
                {
                    //应用于AEC进行定位使用的
                    double RefWidth = this.mCanvsScrollViewer.RenderSize.Width - 130d;

                    // Left column after these three calls: AEC rows at y 40, 120 and 200, leaving
                    // mAItemGap at 280 for the Dante inputs.
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.AEC,0, @"AEC0-AEC3");
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.AEC, 1, @"AEC4-AEC7");
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.AEC, 2, @"AEC8-AEC11");

                    // Right column: outputs at y 40 and 120, leaving mBItemGap at 200 for the
                    // Dante outputs.
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.ANALOG_OUT, 3, @"OUT1-OUT4");
                    this.AddIninitoIOModule(Enum_IninitoIO_Type.ANALOG_OUT, 4, @"OUT5-OUT8");

                    //增加当前的模拟输入 模拟输出
                    if (this.ComponentMenuData.DanteInNum>0)
                    {
                        // One eight-channel block per full eight channels, by integer division: 20
                        // channels give two blocks and 7 give none even though the check above
                        // passed; j is passed on as the block's tag.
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
                            // Blocks sit at x 20; the first at 280, the next 8*10+40 = 120 lower
                            // at 400.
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
                            // Dante outputs sit at RefWidth, each 120 below the previous one,
                            // starting at 200.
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
        private  List<DSPModule> AddIninitoIOModule(Enum_IninitoIO_Type type,int tagID,string title)
        {
            // Creates the modules for one IO type, gives each the tag id and title, marks them
            // fixed, and returns them in creation order; a type with no case here returns an empty
            // list and moves neither offset.
            double RefWidth = this.mCanvsScrollViewer.RenderSize.Width - 130d;

            List<DSPModule> lstDSPModules = new List<DSPModule>();
            switch (type)
            {
                // One four-channel output in the right column; mBItemGap then grows by 4*10+40 =
                // 80.
                case Enum_IninitoIO_Type.ANALOG_OUT:
                    //4.增加模拟输出UI
                    var data2 = new ComponentMenu();
                    data2.Name = @"Analog Output";
                    data2.AnalogInNum = 4;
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
                    // Index 0 is the module just added, since the list starts empty in this
                    // branch.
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
                // Three modules on one row: input at x 20, processing at x 160, output at x 300,
                // all at the same mAItemGap, which grows only after the third.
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
                    // AEC modules go through createAECModuleControl, not the fixed-track path;
                    // ProcessType AECIN marks this one as the group's input.
                    var dsp = this.createAECModuleControl(data3, point3, @"最右边", ckq3, title,this.ID, tagID);
                    lstDSPModules.Add(dsp);
                    dsp.ProcessType = Enum_AECProcessType.AECIN;
                    
                    this.mCurrentDragModule = dsp;
                    mCurrentDragModule.IsShowTitle = true;
                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;

                    // Only the input and processing modules are queued for linking; the output
                    // module is not added.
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
                    // An empty string is passed where the input and output modules pass their side
                    // text.
                    var dsp2 = this.createAECModuleControl(data2, p2, string.Empty, ckq2,title, this.ID, tagID);
                    dsp2.ProcessType = Enum_AECProcessType.AECPRO;
                    lstDSPModules.Add(dsp2);

                    this.mCurrentDragModule = dsp2;
                    mCurrentDragModule.IsShowTitle = true;
                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;

                    this.lstConnected.Add(this.mCurrentDragModule as ModuleControlBase);
                    //下一个位置
                    this.finishAutoCreate();

                    //最右边的减去
                    var data4 = new ComponentMenu();
                    data4.Name = @"AEC Output";
                    data4.AnalogInNum = 4;
                    data4.USType = Enum_ComponentType.DSP;
                    data4.ModueType = Enum_DSPModuleType.AECOutput;
                    data4.BgColor = "#ed5e29";
                    //设置坐标
                    Point point4= new Point(300, this.mAItemGap);
                    //设置ID
                    var ckq4 = Lib.NewGuid16();
                    var dsp4 = this.createAECModuleControl(data4, point4, @"最右边", ckq4, title, this.ID, tagID);
                    dsp4.ProcessType = Enum_AECProcessType.AECREF;
                    lstDSPModules.Add(dsp4);

                    this.mCurrentDragModule = dsp4;
                    mCurrentDragModule.IsShowTitle = true;
                    //设置成固定的
                    mCurrentDragModule.CanRemove = false;
                    mCurrentDragModule.TagID = tagID;
                    //下一个位置
                    this.finishAutoCreate();

                    // Advance by the input's channel count, 4*10+40 = 80, so groups 0, 1 and 2
                    // take rows 40, 120 and 200.
                    this.mAItemGap += (data3.AnalogOutNum* 10 + 40);
                    break;
            }
            // For AEC the order is input, processing, output; for ANALOG_OUT it holds one module.
            return lstDSPModules;
         }
        #endregion
    }
}
