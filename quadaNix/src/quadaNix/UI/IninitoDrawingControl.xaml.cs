/*
 * Lays out a device's signal canvas as two columns of fixed blocks. Input blocks sit at X 20 on
 * the left and output blocks 130 units in from the scroll viewer's right edge, and each column is
 * stacked down from Y 40 by its own cursor. InitDSPUI builds blocks for eight card slots and for
 * Dante channels in groups of eight, and subscribes to the device's card insert and remove events;
 * InitData only subscribes. When a card is inserted, createCardUI builds its blocks and the
 * handler moves them into the slot set by the card order, pushing later blocks down. When a card
 * is removed, its blocks, their link lines and the pins' link flags are cleared and later blocks
 * are pulled up.
 */
using quadaNix.Common;
using quadaNix.GFigure;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using quadaNix.UI.Domain;
using quadaNix.UI.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace quadaNix.UI
{
    /// <summary>
    /// A block with n pins takes n * 10 + 40 units of height throughout this class, so a 4-pin
    /// analog block takes 80, a 2-pin USB block 60 and an 8-channel Dante block 120.
    /// </summary>
    public class IninitoDrawingControl : DSPDrawingControl
    {
        /// <summary>
        /// Y for the next left-column block. It starts at 40, grows by each block's height, and is
        /// reset with the right cursor at the end of InitDSPUI but not after card inserts.
        /// </summary>
        private double lInitoStartYPosition;
        /// <summary>
        /// Advanced only by output blocks and Dante output blocks, so the two columns grow
        /// independently.
        /// </summary>
        private double rInitoStartYPosition;   //右边设备开始的Ｙ坐标位置

        /// <summary>
        /// AEC input and processing blocks built by createCardUI and waiting for the Loaded handler
        /// to pass them to MagicLinkLine. AEC output blocks are never added.
        /// </summary>
        private List<ModuleControlBase> aecModuleControls;

        /// <summary>
        /// Both cursors start at 40, the same value InitDSPUI restores after building. The Loaded
        /// handler is attached here, so AEC blocks built before the control loads are handled when
        /// it loads.
        /// </summary>
        public IninitoDrawingControl(ScrollViewer scrollViewer, ModuleControlBase refModule)
            : base(scrollViewer, refModule)
        {
            lInitoStartYPosition = 40;
            rInitoStartYPosition = 40;

            aecModuleControls = new List<ModuleControlBase>();

            this.Loaded += new RoutedEventHandler(IninitoDrawingControl_Loaded);


        }

        /// <summary>
        /// Does nothing when no AEC card was built. Clearing the list afterward keeps the same
        /// blocks from being passed again if Loaded fires a second time.
        /// </summary>
        void IninitoDrawingControl_Loaded(object sender, RoutedEventArgs e)
        {
            //加载磁吸线
            if (aecModuleControls.Count > 0)
            {
                Utilities.MagicLinkLine(aecModuleControls, this.Drawing, true);
                aecModuleControls.Clear();
            }
        }

        #region IDSP Drawing Control

        #region 加载数据
        /// <summary>
        /// Subscribes to the device's card events without building any blocks.
        /// </summary>
        public override void InitData()
        {
            if (this.RefModule != null)
            {
                IninitoDeviceModule iDevice = RefModule as IninitoDeviceModule;

                // Each handler is removed before it is added, so there is one subscription per
                // event even if this runs again or alongside InitDSPUI, which does the same.
                // Without the removal, one card event would run its handler twice and build or
                // delete blocks twice.
                iDevice.InfiniteCardRemoved -= IDevice_InfiniteCardRemoved;
                iDevice.InfiniteCardInsertted -= IDevice_InfiniteCardInsertted;

                iDevice.InfiniteCardRemoved += new EventHandler<InfiniteCardArgs>(IDevice_InfiniteCardRemoved);
                iDevice.InfiniteCardInsertted += new EventHandler<InfiniteCardArgs>(IDevice_InfiniteCardInsertted);
            }
        }


        #endregion

        #region 加载UI
        /// <summary>
        /// Builds nothing unless both ComponentMenuData and RefModule are set, but clears the
        /// action manager in every case.
        /// </summary>
        public override void InitDSPUI()
        {
            if (this.ComponentMenuData != null)
            {
                if (this.RefModule != null)
                {
                    // Right-column X, taken from the viewer's rendered width at the moment this
                    // runs. createCardUI computes the same value each time it is called.
                    double x3 = this.mCanvsScrollViewer.RenderSize.Width - 130;

                    IninitoDeviceModule iDevice = RefModule as IninitoDeviceModule;
                    // Same unsubscribe-then-subscribe pairing as InitData, so calling both methods
                    // still leaves one handler per event.
                    iDevice.InfiniteCardRemoved -= IDevice_InfiniteCardRemoved;
                    iDevice.InfiniteCardInsertted -= IDevice_InfiniteCardInsertted;

                    iDevice.InfiniteCardRemoved += new EventHandler<InfiniteCardArgs>(IDevice_InfiniteCardRemoved);
                    iDevice.InfiniteCardInsertted += new EventHandler<InfiniteCardArgs>(IDevice_InfiniteCardInsertted);

                    // Slots A to H get tag IDs 0 to 7, which the remove handler later compares
                    // with a card's Index. A card type with no case in createCardUI adds nothing
                    // and leaves the cursors where they are.
                    createCardUI(iDevice.Card_A, 0, CommonLanguageLib.GetLang(4166));
                    createCardUI(iDevice.Card_B, 1, CommonLanguageLib.GetLang(4172));
                    createCardUI(iDevice.Card_C, 2, CommonLanguageLib.GetLang(4178));
                    createCardUI(iDevice.Card_D, 3, CommonLanguageLib.GetLang(4184));
                    createCardUI(iDevice.Card_E, 4, CommonLanguageLib.GetLang(4190));
                    createCardUI(iDevice.Card_F, 5, CommonLanguageLib.GetLang(4196));
                    createCardUI(iDevice.Card_G, 6, CommonLanguageLib.GetLang(4202));
                    createCardUI(iDevice.Card_H, 7, CommonLanguageLib.GetLang(4208));

                    #region 创建Dante Input
                    if (this.ComponentMenuData.DanteInNum > 0)
                    {
                        // Only whole groups of eight get a block: DanteInNum 20 gives 2 blocks and
                        // the remaining 4 channels get none, and any value below 8 gives none.
                        int danteInputCount = ComponentMenuData.DanteInNum / 8;
                        for (int index = 0; index < danteInputCount; index++)
                        {
                            ComponentMenu component = new ComponentMenu();
                            component.Name = CommonLanguageLib.GetLang(3922);
                            component.AnalogOutNum = 8;
                            component.TParams = component.AnalogOutNum.ToString();
                            component.USType = Enum_ComponentType.DSP;
                            component.ModueType = Enum_DSPModuleType.DanteInput;
                            component.TargetSource = "quadaNix.UI.DSPModuleView.DanteInputSourceView";

                            // Dante input blocks continue the left column below the card blocks,
                            // so after two analog input cards (80 each) the cursor is 200 and the
                            // Dante blocks land at Y 200 and 320.
                            Point p = new Point(20, lInitoStartYPosition);
                            string id = Lib.NewGuid16();

                            // The loop index, not a card slot, is passed as the last argument, so
                            // the first Dante block shares index 0 with slot A.
                            this.mCurrentDragModule = createFixedTrackDSPModuleControl(component, p,
                                CommonLanguageLib.GetLang(3942), id, string.Empty, (int)this.ID, index);
                            this.mCurrentDragModule.CanRemove = false;
                            this.mCurrentDragModule.IsShowTitle = true;

                            // 8 * 10 + 40 = 120 per Dante input block.
                            lInitoStartYPosition += component.AnalogOutNum * 10 + 40;

                            // The new block is made mCurrentDragModule before finishAutoCreate
                            // runs, the same order createCardUI keeps for every block.
                            finishAutoCreate();
                        }
                    }
                    #endregion

                    #region 创建 Dante Output
                    if (ComponentMenuData.DanteOutNum > 0)
                    {
                        // Same grouping rule as the inputs, with DanteOutNum and 8 input pins per
                        // block, placed in the right column.
                        int danteOutputCount = ComponentMenuData.DanteOutNum / 8;
                        for (int index = 0; index < danteOutputCount; index++)
                        {
                            ComponentMenu component = new ComponentMenu();
                            component.Name = CommonLanguageLib.GetLang(3952);
                            component.AnalogInNum = 8;
                            component.TParams = component.AnalogInNum.ToString();
                            component.USType = Enum_ComponentType.DSP;
                            component.ModueType = Enum_DSPModuleType.DanteOutput;
                            component.TargetSource = "quadaNix.UI.DSPModuleView.DanteOutputSourceView";

                            string id = Lib.NewGuid16();
                            Point p = new Point(x3, rInitoStartYPosition);
                            this.mCurrentDragModule = createFixedTrackDSPModuleControl(component, p,
                                CommonLanguageLib.GetLang(3974), id, string.Empty, (int)this.ID, index);
                            this.mCurrentDragModule.IsShowTitle = true;
                            this.mCurrentDragModule.CanRemove = false;
                            // 8 * 10 + 40 = 120 per Dante output block on the right cursor.
                            rInitoStartYPosition += component.AnalogInNum * 10 + 40;


                            finishAutoCreate();
                        }
                    }
                    #endregion

                    // After the reset, blocks built later by the insert handler start at Y 40.
                    // They rely on that handler to move them into their slot.
                    lInitoStartYPosition = 40;
                    rInitoStartYPosition = 40;
                }
            }

            // Runs after all the automatic creation above, and also when nothing was built.
            this.Drawing.ActionManager.Clear();

        }

        /// <summary>
        /// Builds the inserted card's blocks, then moves each input or output block to its slot and
        /// pushes every later block of the same column down by that block's height.
        /// </summary>
        void IDevice_InfiniteCardInsertted(object sender, InfiniteCardArgs e)
        {
            // The sender is read as the device so its card list can give the order of cards in
            // each direction.
            IninitoDeviceModule iDevice = sender as IninitoDeviceModule;

            // createCardUI places the blocks at the current cursors. The moves below then correct
            // the input and output blocks.
            List<DSPModule> dspModules = createCardUI(e.DSPCard.CardType, e.DSPCard.Index, e.DSPCard.Description);

            foreach (DSPModule dspModule in dspModules)
            {

                // Height of this block, e.g. a 4-pin analog block gives max(0, 4) * 10 + 40 = 80
                // if the other count is 0.
                var moduleHeightOffset = Math.Max(dspModule.RxNum, dspModule.TxNum) * 10 + 40;

                IEnumerable<IFigure> currentModuleGroup = null;

                // Stays empty for AEC processing and AEC output blocks, which match neither type
                // list. Those blocks are neither moved into a slot nor followed by a shift.
                IEnumerable<DSPCard> source = new List<DSPCard>();
                //如果是输入或者低延时输入，Source必然是左绑定输入和双向绑定输入设备；如果是输出，Source必然是输出和双向设备
                if (dspModule.ModuleType == Enum_DSPModuleType.AnaInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.ARMInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.DanteInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.USBInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.AECInput)
                {
                    source = iDevice.Cards.ListCards.Where(c => c.CardDir == Enum_CardDir.IN || c.CardDir == Enum_CardDir.BOTH);
                }
                else if (dspModule.ModuleType == Enum_DSPModuleType.AnaOutput ||
                    dspModule.ModuleType == Enum_DSPModuleType.ARMOutput ||
                    dspModule.ModuleType == Enum_DSPModuleType.DanteOutput ||
                    dspModule.ModuleType == Enum_DSPModuleType.USBOutput)
                {
                    source = iDevice.Cards.ListCards.Where(c => c.CardDir == Enum_CardDir.OUT || c.CardDir == Enum_CardDir.BOTH);
                }

                // The block keeps its column's X; its Y is 40 plus the heights of the cards before
                // it in ListCards with the same direction, e.g. earlier cards with 4 and 2 pins
                // give 40 + 80 + 60 = 180. If the card is not found, the block stays where
                // createCardUI put it.
                int curPosY = 40;
                foreach (DSPCard card in source)
                {
                    if (card.Equals(e.DSPCard))
                    {
                        // Only Y changes here; X keeps the column value createCardUI gave.
                        dspModule.MoveTo(new Point(dspModule.Pt_X, curPosY));
                        break;
                    }
                    else
                    {
                        curPosY += Math.Max(card.ListLeftPins.Count, card.ListRightPins.Count) * 10 + 40;
                    }
                }

                if (dspModule.ModuleType == Enum_DSPModuleType.AnaInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.ARMInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.DanteInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.USBInput ||
                    dspModule.ModuleType == Enum_DSPModuleType.AECInput)
                {
                    // Finds every input-type block, fixed or AEC, at or below the new block's Y
                    // other than the block itself. This runs after the move above, so the
                    // comparison uses the block's new slot.
                    currentModuleGroup = this.Drawing.Figures
                        .Where(c => (c is FixedTrackDSPModule || c is AECModule) && ((c as DSPModule).Pt_Y >= dspModule.Pt_Y &&
                            !c.Equals(dspModule) && (
                            (c as DSPModule).ModuleType == Enum_DSPModuleType.AnaInput ||
                            (c as DSPModule).ModuleType == Enum_DSPModuleType.ARMInput ||
                            (c as DSPModule).ModuleType == Enum_DSPModuleType.DanteInput ||
                            (c as DSPModule).ModuleType == Enum_DSPModuleType.USBInput ||
                            (c as DSPModule).ModuleType == Enum_DSPModuleType.AECInput)));
                    // Shifted input blocks are also set to X 20, e.g. a block at Y 120 moves to
                    // (20, 200) after an 80-high block is inserted above it.
                    currentModuleGroup.ForEach(c => (c as ModuleControlBase).MoveTo(new Point(20, c.Pt_Y + moduleHeightOffset))); ;
                }
                else if (dspModule.ModuleType == Enum_DSPModuleType.AnaOutput ||
                    dspModule.ModuleType == Enum_DSPModuleType.ARMOutput ||
                    dspModule.ModuleType == Enum_DSPModuleType.DanteOutput ||
                    dspModule.ModuleType == Enum_DSPModuleType.USBOutput)
                {
                    // On the output side only FixedTrackDSPModule figures are matched, and each
                    // keeps its own X.
                    currentModuleGroup = this.Drawing.Figures.Where(c => c is FixedTrackDSPModule &&
                        (c as DSPModule).Pt_Y >= dspModule.Pt_Y &&
                        !c.Equals(dspModule) && (
                        (c as DSPModule).ModuleType == Enum_DSPModuleType.AnaOutput ||
                        (c as DSPModule).ModuleType == Enum_DSPModuleType.ARMOutput ||
                        (c as DSPModule).ModuleType == Enum_DSPModuleType.DanteOutput ||
                        (c as DSPModule).ModuleType == Enum_DSPModuleType.USBOutput));
                    currentModuleGroup.ForEach(c => (c as ModuleControlBase).MoveTo(new Point(c.Pt_X, c.Pt_Y + moduleHeightOffset)));
                }



            }
        }

        /// <summary>
        /// Finds every block tagged with the removed card's Index, except Dante blocks. It drops
        /// their link lines, pulls later blocks in the same column up by each block's height, and
        /// removes the blocks at the end.
        /// </summary>
        void IDevice_InfiniteCardRemoved(object sender, InfiniteCardArgs e)
        {
            // Where is deferred, so this query reads Drawing.Figures while the loop below runs.
            // That is why the figures themselves are removed only after the loop.
            var currentModuleGroup = this.Drawing.Figures.Where(c => (c is AECModule && (c as AECModule).TagID == e.DSPCard.Index) ||
                (c is FixedTrackDSPModule && (c as FixedTrackDSPModule).ModuleType != Enum_DSPModuleType.DanteInput &&
                (c as FixedTrackDSPModule).ModuleType != Enum_DSPModuleType.DanteOutput &&
                (c as FixedTrackDSPModule).TagID == e.DSPCard.Index));

            if (currentModuleGroup != null)
            {

                // Collects the matched blocks so that one removal can run once the query over
                // Figures has been read to the end.
                List<IFigure> currentTargets = new List<IFigure>();

                foreach (var item in currentModuleGroup)
                {
                    currentTargets.Add(item);
                    DSPModule dspModule = item as DSPModule;
                    // Lines that start or end at this block.
                    var log = (from c in this.Drawing.LinkLines
                               where ((c as LinkLine).EndModuleID == dspModule.ID || (c as LinkLine).StartModuleID == dspModule.ID)
                               select c);

                    if (log != null)
                    {
                        // ToList fixes the set of lines before LinkLines is changed by the Remove
                        // below, which the deferred query reads.
                        var last = (from c in log
                                    select c).ToList();

                        foreach (LinkLine sda in last)
                        {
                            // Both ends are marked unlinked, including the pin on the block at the
                            // other end, which stays on the canvas.
                            if (sda.StartPin != null)
                            {
                                sda.StartPin.IsLinked = false;
                            }

                            if (sda.EndPin != null)
                            {
                                sda.EndPin.IsLinked = false;
                            }
                        }


                        // Removes the whole list of this block's lines in one call.
                        this.Drawing.LinkLines.Remove(last);
                    }

                    // Same height rule as on insert, e.g. removing a 4-pin analog input raises
                    // every lower input block by 80.
                    var moduleHeightOffset = Math.Max(dspModule.RxNum, dspModule.TxNum) * 10 + 40;
                    IEnumerable<IFigure> backGroups = null;
                    if (dspModule.ModuleType == Enum_DSPModuleType.AnaInput ||
                        dspModule.ModuleType == Enum_DSPModuleType.ARMInput ||
                        dspModule.ModuleType == Enum_DSPModuleType.DanteInput ||
                        dspModule.ModuleType == Enum_DSPModuleType.USBInput ||
                        dspModule.ModuleType == Enum_DSPModuleType.AECInput)
                    {
                        // Input side matches AEC input blocks and fixed input blocks at or below
                        // the removed one. The removed block is still in Figures at this point, so
                        // it is excluded explicitly.
                        backGroups = this.Drawing.Figures.Where(c => (c is AECModule && (c as AECModule).Pt_Y >= dspModule.Pt_Y &&
                            !c.Equals(dspModule) && (c as AECModule).ModuleType == Enum_DSPModuleType.AECInput) ||
                            (c is FixedTrackDSPModule && (c as FixedTrackDSPModule).Pt_Y >= dspModule.Pt_Y &&
                            !c.Equals(dspModule) && ((c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.AnaInput ||
                            (c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.ARMInput ||
                            (c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.DanteInput ||
                            (c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.USBInput)));
                        // Lower input blocks move up by the height and are set to X 20. When an
                        // AEC card is removed, only its AEC input block causes this shift; its
                        // processing and output blocks match neither branch.
                        backGroups.ForEach(c => (c as ModuleControlBase).MoveTo(new Point(20, c.Pt_Y - moduleHeightOffset)));
                    }
                    else if (dspModule.ModuleType == Enum_DSPModuleType.AnaOutput ||
                        dspModule.ModuleType == Enum_DSPModuleType.ARMOutput ||
                        dspModule.ModuleType == Enum_DSPModuleType.DanteOutput ||
                        dspModule.ModuleType == Enum_DSPModuleType.USBOutput)
                    {
                        // Output side matches only FixedTrackDSPModule figures with an output
                        // type.
                        backGroups = this.Drawing.Figures.Where(c => c is FixedTrackDSPModule && (c as FixedTrackDSPModule).Pt_Y >= dspModule.Pt_Y &&
                            !c.Equals(dspModule) && ((c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.AnaOutput ||
                            (c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.ARMOutput ||
                            (c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.DanteOutput ||
                            (c as FixedTrackDSPModule).ModuleType == Enum_DSPModuleType.USBOutput));
                        // Shifted output blocks take the removed block's X and rise by its height,
                        // e.g. from Y 200 to 120 for a 4-pin block.
                        backGroups.ForEach(c => (c as ModuleControlBase).MoveTo(new Point((double)dspModule.Pt_X, c.Pt_Y - moduleHeightOffset)));
                    }
                }


                // Every matched block is removed in one call, after its lines and the column
                // shifts have been handled.
                this.Drawing.Figures.Remove(currentTargets);
            }
        }

        #region 创建
        /// <summary>
        /// Builds the blocks for one card type at the current column cursors, tags each with tagID
        /// and returns them in creation order. Each block is made mCurrentDragModule before
        /// finishAutoCreate runs for it.
        /// </summary>
        List<DSPModule> createCardUI(Enum_IninitoIO_Type cardType, int tagID, string description)
        {
            // Recomputed from the viewer's width on every call, so blocks built by later inserts
            // follow the current width.
            double x3 = this.mCanvsScrollViewer.RenderSize.Width - 130;
            List<DSPModule> dspModules = new List<DSPModule>();
            // Any type without a case here returns an empty list and leaves both cursors
            // unchanged.
            switch (cardType)
            {
                case Enum_IninitoIO_Type.ANALOG_IN:
                    ComponentMenu component = new ComponentMenu(); 
                    component.Name = CommonLanguageLib.GetLang(3986);
                    component.AnalogOutNum = 4;
                    component.TParams = component.AnalogOutNum.ToString();
                    component.USType = Enum_ComponentType.DSP;
                    component.TargetSource = "quadaNix.UI.DSPModuleView.InputSourceView";
                    component.ModueType = Enum_DSPModuleType.AnaInput;
                    component.BgColor = "#FFFFFF";

                    // Analog input: one 4-pin block in the left column at the left cursor.
                    Point p = new Point(20, lInitoStartYPosition);
                    string id = Lib.NewGuid16();

                    dspModules.Add(createFixedTrackDSPModuleControl(component, p,
                        CommonLanguageLib.GetLang(3942), id, description, (int)this.ID, tagID));
                    // The list holds only this block here, so index 0 is the block just created.
                    this.mCurrentDragModule = dspModules[0];
                    this.mCurrentDragModule.IsShowTitle = true;
                    this.mCurrentDragModule.CanRemove = false;
                    this.mCurrentDragModule.TagID = tagID;
                    // 4 * 10 + 40 = 80, e.g. a cursor at 40 moves to 120.
                    lInitoStartYPosition += component.AnalogOutNum * 10 + 40;

                    finishAutoCreate();
                    break;
                case Enum_IninitoIO_Type.ANALOG_OUT:
                    ComponentMenu menu = new ComponentMenu();
                    menu.Name = CommonLanguageLib.GetLang(4026);
                    menu.AnalogInNum = 4;
                    menu.TParams = menu.AnalogInNum.ToString();
                    menu.USType = Enum_ComponentType.DSP;
                    menu.ModueType = Enum_DSPModuleType.AnaOutput;
                    menu.TargetSource = "quadaNix.UI.DSPModuleView.OutputSettingView";
                    menu.BgColor = "#FFFFFF";

                    // Analog output: one 4-pin block in the right column at the right cursor.
                    Point p1 = new Point(x3, rInitoStartYPosition);
                    string id1 = Lib.NewGuid16();
                    dspModules.Add(createFixedTrackDSPModuleControl(menu, p1,
                        CommonLanguageLib.GetLang(3974), id1, description, (int)this.ID, tagID));
                    this.mCurrentDragModule = dspModules[0];
                    this.mCurrentDragModule.IsShowTitle = true;
                    this.mCurrentDragModule.CanRemove = false;
                    this.mCurrentDragModule.TagID = tagID;
                    // 4 * 10 + 40 = 80 on the right cursor.
                    rInitoStartYPosition += menu.AnalogInNum * 10 + 40;
                    finishAutoCreate();


                    break;
                // A USB card gives two blocks: a 2-pin input on the left and a 2-pin output on the
                // right. Each advances its own cursor by 2 * 10 + 40 = 60.
                case Enum_IninitoIO_Type.USB:

                    ComponentMenu usbInputComponent = new ComponentMenu();
                    usbInputComponent.Name = CommonLanguageLib.GetLang(4114);
                    usbInputComponent.AnalogOutNum = 2;
                    usbInputComponent.TParams = usbInputComponent.AnalogOutNum.ToString();
                    usbInputComponent.USType = Enum_ComponentType.DSP;
                    usbInputComponent.ModueType = Enum_DSPModuleType.USBInput;
                    usbInputComponent.TargetSource = "quadaNix.UI.DSPModuleView.USBInputSourceView";
                    usbInputComponent.BgColor = "#6495ED";

                    Point p2 = new Point(20, lInitoStartYPosition);
                    string id2 = Lib.NewGuid16();
                    dspModules.Add(createFixedTrackDSPModuleControl(usbInputComponent, p2,
                        CommonLanguageLib.GetLang(3942), id2, description, (int)this.ID, tagID));
                    this.mCurrentDragModule = dspModules[0];
                    this.mCurrentDragModule.IsShowTitle = true;
                    this.mCurrentDragModule.CanRemove = false;
                    this.mCurrentDragModule.TagID = tagID;
                    lInitoStartYPosition += usbInputComponent.AnalogOutNum * 10 + 40;
                    finishAutoCreate();

                    ComponentMenu usbOutputComponent = new ComponentMenu();
                    usbOutputComponent.Name = CommonLanguageLib.GetLang(4148);
                    usbOutputComponent.AnalogInNum = 2;
                    usbOutputComponent.TParams = usbOutputComponent.AnalogInNum.ToString();
                    usbOutputComponent.USType = Enum_ComponentType.DSP;
                    usbOutputComponent.ModueType = Enum_DSPModuleType.USBOutput;
                    usbOutputComponent.TargetSource = "quadaNix.UI.DSPModuleView.USBOutputSourceView";
                    usbOutputComponent.BgColor = "#6495ED";

                    Point p3 = new Point(x3, rInitoStartYPosition);
                    string id3 = Lib.NewGuid16();
                    dspModules.Add(createFixedTrackDSPModuleControl(usbOutputComponent, p3,
                        CommonLanguageLib.GetLang(3974), id3, description, (int)this.ID, tagID));
                    // Index 1 because the output block is the second one added for this card.
                    this.mCurrentDragModule = dspModules[1];
                    this.mCurrentDragModule.IsShowTitle = true;
                    this.mCurrentDragModule.CanRemove = false;
                    this.mCurrentDragModule.TagID = tagID;
                    rInitoStartYPosition += usbOutputComponent.AnalogInNum * 10 + 40;
                    finishAutoCreate();
                    break;
                // An AEC card gives three blocks on one row at X 20, 160 and 300, all at the left
                // cursor's Y. The left cursor moves only once, after all three.
                case Enum_IninitoIO_Type.AEC:

                    #region AEC In
                    ComponentMenu inputComponent = new ComponentMenu();
                    inputComponent.Name = CommonLanguageLib.GetLang(4050);
                    inputComponent.AnalogOutNum = 4;
                    inputComponent.USType = Enum_ComponentType.DSP;
                    inputComponent.TParams = inputComponent.AnalogOutNum.ToString();
                    inputComponent.TargetSource = "quadaNix.UI.DSPModuleView.InputSourceView";
                    inputComponent.ModueType = Enum_DSPModuleType.AECInput;
                    inputComponent.BgColor = "#008B8B";
                    Point p4 = new Point(20, lInitoStartYPosition);
                    string id4 = Lib.NewGuid16();
                    AECModule aecModuleInput = createAECModuleControl(inputComponent, p4,
                        CommonLanguageLib.GetLang(3942), id4, description, (int)this.ID, tagID);
                    dspModules.Add(aecModuleInput);
                    // The three AEC blocks are told apart by ProcessType: AECIN here, then AECPRO
                    // and AECREF below.
                    aecModuleInput.ProcessType = Enum_AECProcessType.AECIN;
                    this.mCurrentDragModule = aecModuleInput;
                    this.mCurrentDragModule.IsShowTitle = true;
                    this.mCurrentDragModule.CanRemove = false;
                    this.mCurrentDragModule.TagID = tagID;

                    // Queued for MagicLinkLine in the Loaded handler together with the processing
                    // block.
                    aecModuleControls.Add(mCurrentDragModule as ModuleControlBase);
                    finishAutoCreate();
                    #endregion

                    #region AEC Proc
                    ComponentMenu aecProComponent = new ComponentMenu();
                    aecProComponent.Name = CommonLanguageLib.GetLang(3570);
                    aecProComponent.AnalogInNum = 4;
                    aecProComponent.AnalogOutNum = 4;
                    aecProComponent.TParams = aecProComponent.AnalogOutNum.ToString();
                    aecProComponent.USType = Enum_ComponentType.DSP;
                    aecProComponent.TargetSource = "quadaNix.UI.DSPModuleView.AECView";
                    aecProComponent.ModueType = Enum_DSPModuleType.AEC;
                    aecProComponent.BgColor = "#008B8B";
                    // Same Y as the AEC input block, 140 units to its right.
                    Point p5 = new Point(160, lInitoStartYPosition);
                    string id5 = Lib.NewGuid16();
                    AECModule aecModule = createAECModuleControl(aecProComponent,
                        p5, string.Empty, id5, description, (int)(this.ID), tagID);
                    aecModule.ProcessType = Enum_AECProcessType.AECPRO;
                    dspModules.Add(aecModule);
                    this.mCurrentDragModule = aecModule;
                    this.mCurrentDragModule.IsShowTitle = true;
                    this.mCurrentDragModule.CanRemove = false;
                    this.mCurrentDragModule.TagID = tagID;

                    // The processing block is the second and last block queued for MagicLinkLine;
                    // the output block below is not queued.
                    aecModuleControls.Add(mCurrentDragModule as ModuleControlBase);
                    finishAutoCreate();
                    #endregion

                    #region AEC Out
                    ComponentMenu outputComponent = new ComponentMenu();
                    outputComponent.Name = CommonLanguageLib.GetLang(4084);
                    outputComponent.AnalogInNum = 4;
                    outputComponent.USType = Enum_ComponentType.DSP;
                    outputComponent.ModueType = Enum_DSPModuleType.AECOutput;
                    outputComponent.BgColor = "#008B8B";
                    // Third block on the row, at X 300 and the same Y.
                    Point p6 = new Point(300, lInitoStartYPosition);
                    string id6 = Lib.NewGuid16();

                    AECModule aecModuleOuptut = createAECModuleControl(outputComponent,
                        p6, CommonLanguageLib.GetLang(4102), id6, description, (int)this.ID, tagID);

                    dspModules.Add(aecModuleOuptut);
                    aecModuleOuptut.ProcessType = Enum_AECProcessType.AECREF;
                    this.mCurrentDragModule = aecModuleOuptut;
                    this.mCurrentDragModule.IsShowTitle = true;
                    this.mCurrentDragModule.CanRemove = false;
                    this.mCurrentDragModule.TagID = tagID;

                    finishAutoCreate();
                    #endregion
                    // The row height uses the processing block's 4 outputs, 4 * 10 + 40 = 80, so
                    // the next left-column block starts 80 below this row.
                    lInitoStartYPosition += aecProComponent.AnalogOutNum * 10 + 40;
                    break;
                default:
                    break;

            }

            // Holds 1 block for an analog card, 2 for USB, 3 for AEC, or none for other types. The
            // insert handler relies on this list to place and shift the new blocks.
            return dspModules;
        }
        #endregion


        #endregion
        #endregion

    }
}
