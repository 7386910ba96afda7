/*
 * Runs the main window of a WPF screen-layout editor. It keeps the open pages (layout documents
 * that each hold a DrawingHost) and exposes bindable flags and ICommand properties. Its editing,
 * alignment, z-order, grouping, template and file commands act on CommonData.MCurrentDrawingHost,
 * which is switched to whichever page becomes active. Pages enter only through
 * AddSystemDiagramDoc, which registers each one in ListDoc, DocPane and LayerPages. Saving walks
 * ListDoc in Index order into a ProjectJson, serializes it with Newtonsoft.Json and passes it
 * through ZipHelper.Compress; opening reverses this and rebuilds each control by reflection.
 * NeedSave and SavedPath carry the dirty state and file path between these steps, and DSP controls
 * share parameter objects through CommonData.DicDSPModuleParam.
 */
using quadaNix.GFigure.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using SimpleMvvmToolkit;
using quadaNix.GFigure;
using quadaNix.Theme.CDock.Layout;
using quadaNix.Theme;
using Newtonsoft.Json;
using System.Xml.Serialization;
using quadaNix.UI.Dialogs;
using System.Windows.Controls;
using System.Windows.Media;
using quadaNix.GFigure.Controls;
using System.Reflection;
using quadaNix.UI;
using Newtonsoft.Json.Linq;
using quadaNix.GFigure.Models.DSP;
using quadaNix.Config;
using quadaNix.Protocol;
using quadaNix.GFigure.Controls.User;
using quadaNix.Common;
using System.Collections.Concurrent;
using quadaNix.Main.Models;
using ConfigHelper = quadaNix.Config.ConfigHelper;

namespace UserEdit.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase<MainWindowViewModel>
    {
        #region binding 
        /// <summary>
        /// Layer-menu tree with one root entry per page. AddSystemDiagramDoc appends to it, and
        /// OpenProject clears it before rebuilding the pages.
        /// </summary>
        readonly ObservableCollection<PageLayerMenu> _LayerPages;
        public ObservableCollection<PageLayerMenu> LayerPages
        {
            get { return _LayerPages; }
        }
        readonly ObservableCollection<LayoutDocument> _layoutDocuments;
        public ObservableCollection<LayoutDocument> layoutDocuments
        {
            get { return _layoutDocuments; }
        }
        /// <summary>
        /// Every page document added through AddSystemDiagramDoc, removed again when its tab
        /// closes. The position in this list is not the page order; save order comes from each
        /// document's Index. ReplaceIp does rely on list position, because it builds its page
        /// choices from the same enumeration.
        /// </summary>
        public Collection<LayoutDocument> ListDoc;

        /// <summary>
        /// Tool panes keyed by layout type, filled by AddLayouts. CloseDocsVisibleCmd and
        /// OpenDocsVisibleCmd do nothing for a type that was never registered.
        /// </summary>
        Dictionary<Enum_LayoutType, LayoutAnchorable> dictionary;
        /// <summary>
        /// Must be set before any page is added or the ruler setting changes, because
        /// AddSystemDiagramDoc, SetRulerMode and DockingManager_ActiveContentChanged all walk or
        /// modify its children.
        /// </summary>
        public LayoutDocumentPane DocPane { get; set; }

        /// <summary>
        /// Upper bound for the free-title search in AddSystemDiagrams. It starts at 1 and is reset
        /// to ListDoc.Count after every page is added.
        /// </summary>
        private int _docIndex;

        /// <summary>
        /// Path of the file last loaded or saved. When it is null or empty, SaveFile goes through
        /// the Save As dialog instead of writing in place.
        /// </summary>
        private string _savedPath;
        public string SavedPath
        {
            get { return this._savedPath; }
            set
            {
                this._savedPath = value;
                base.NotifyPropertyChanged(v => v.SavedPath);
            }
        }

        /// <summary>
        /// Dirty flag. Edit notifications and a successful IP replacement set it; SaveToJson and
        /// LoadFile clear it; OpenProjectAsync checks it before replacing the pages.
        /// </summary>
        private bool _needSave = false;
        public bool NeedSave
        {
            get { return this._needSave; }
            set
            {
                this._needSave = value;
                base.NotifyPropertyChanged(v => v.NeedSave);
            }
        }
        /// <summary>
        /// This flag and the other enable flags below are recomputed by the Query methods each time
        /// the resize-box menu opens, so the values hold only for that menu.
        /// </summary>
        private bool _unGroupEnable = true;
        public bool UnGroupEnable
        {
            get { return this._unGroupEnable; }
            set
            {
                this._unGroupEnable = value;
                base.NotifyPropertyChanged(v => v.UnGroupEnable);
            }
        }
        private bool _groupEnable = true;
        public bool GroupEnable
        {
            get { return this._groupEnable; }
            set
            {
                this._groupEnable = value;
                base.NotifyPropertyChanged(v => v.GroupEnable);
            }
        }
        /// <summary>
        /// Recomputed by QueryRelateSkipPageEnable; RelateSkipPage depends on it, because it needs
        /// exactly one UserSkipPage in the selection.
        /// </summary>
        private bool _relateSkipPageEnable = true;
        public bool RelateSkipPageEnable
        {
            get { return this._relateSkipPageEnable; }
            set
            {
                this._relateSkipPageEnable = value;
                base.NotifyPropertyChanged(v => v.RelateSkipPageEnable);
            }
        }
        /// <summary>
        /// Meaningful only while GroupLockVisibility is Visible; otherwise QueryGroupLockEnable
        /// returns early and both lock flags keep their last values.
        /// </summary>
        private bool _unGroupLockEnable = true;
        public bool UnGroupLockEnable
        {
            get { return this._unGroupLockEnable; }
            set
            {
                this._unGroupLockEnable = value;
                base.NotifyPropertyChanged(v => v.UnGroupLockEnable);
            }
        }
        private bool _groupLockEnable = true;
        public bool GroupLockEnable
        {
            get { return this._groupLockEnable; }
            set
            {
                this._groupLockEnable = value;
                base.NotifyPropertyChanged(v => v.GroupLockEnable);
            }
        }
        /// <summary>
        /// Starts Hidden; QuerySaveStyle switches it between Visible and Collapsed.
        /// </summary>
        private Visibility _saveStyleVisibility = Visibility.Hidden;
        public Visibility SaveStyleVisibility
        {
            get { return this._saveStyleVisibility; }
            set
            {
                this._saveStyleVisibility = value;
                base.NotifyPropertyChanged(v => v.SaveStyleVisibility);
            }
        }

        #region 编辑命令
        private Visibility _editCommandVisibility = Visibility.Hidden;
        public Visibility EditCommandCmdVisibility
        {
            get { return this._editCommandVisibility; }
            set
            {
                this._editCommandVisibility = value;
                base.NotifyPropertyChanged(v => v.EditCommandCmdVisibility);
            }
        }
        #endregion
        private Visibility _groupLockVisibility = Visibility.Hidden;
        public Visibility GroupLockVisibility
        {
            get { return this._groupLockVisibility; }
            set
            {
                this._groupLockVisibility = value;
                base.NotifyPropertyChanged(v => v.GroupLockVisibility);
            }
        }
        private Visibility _gainLinkVisibility = Visibility.Hidden;
        public Visibility GainLinkVisibility
        {
            get { return this._gainLinkVisibility; }
            set
            {
                this._gainLinkVisibility = value;
                base.NotifyPropertyChanged(v => v.GainLinkVisibility);
            }
        }

        private Visibility _maskVisible = Visibility.Hidden;
        public Visibility MaskVisible
        {
            get { return this._maskVisible; }
            set
            {
                this._maskVisible = value;
                base.NotifyPropertyChanged(v => v.MaskVisible);
            }
        }

        /// <summary>
        /// The setter acts only on a real change, so SetRulerMode runs on transitions alone.
        /// Because the field starts true, the constructor's assignment of true does not touch
        /// DocPane.
        /// </summary>
        private bool _rulerVisible = true;
        public bool RulerVisible
        {
            get { return this._rulerVisible; }
            set
            {
                if (this._rulerVisible != value)
                {
                    this._rulerVisible = value;
                    base.NotifyPropertyChanged(v => v.RulerVisible);
                    SetRulerMode(value);
                }
            }
        }

        private bool _componetsDocVisible = true;
        public bool ComponetsDocVisible
        {
            get { return this._componetsDocVisible; }
            set
            {
                this._componetsDocVisible = value;
                base.NotifyPropertyChanged(v => v.ComponetsDocVisible);
            }
        }
        private bool _propertyDocVisible = true;
        public bool PropertyDocVisible
        {
            get { return this._propertyDocVisible; }
            set
            {
                this._propertyDocVisible = value;
                base.NotifyPropertyChanged(v => v.PropertyDocVisible);
            }
        }
        
        /// <summary>
        /// The incoming value is not stored. The setter toggles through ToggleDocsVisible, which
        /// writes the field and raises the notification itself. The setter runs only when the value
        /// differs from the field, so one toggle lands on the requested state; the notification is
        /// then raised a second time here.
        /// </summary>
        private bool _aerialViewVisible = true;
        public bool AerialViewVisible
        {
            get { return this._aerialViewVisible; }
            set
            {
                if (this._aerialViewVisible != value)
                {
                    ToggleDocsVisible(Enum_LayoutType.AERIALVIEW);
                    base.NotifyPropertyChanged(v => v.AerialViewVisible);
                }
            }
        }

        private bool _toolBarVisible = true;
        public bool ToolBarVisible
        {
            get { return this._toolBarVisible; }
            set
            {
                this._toolBarVisible = value;
                base.NotifyPropertyChanged(v => v.ToolBarVisible);
            }
        }

        /// <summary>
        /// Scratch size of the last page resized by RotateCanvas or SetTemplate. Each of those
        /// methods also copies it into CommonData.CanvasWidth and CommonData.CanvasHeight.
        /// </summary>
        private int _canvasWidth;
        private int _canvasHeight;

        #region CanRedo 是否有重做操作
        /// <summary>
        /// Computed from the current page's action manager and false while that page has no
        /// Drawing. It has no setter, so bindings refresh only when UpdateRedoUndo is called.
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return CommonData.MCurrentDrawingHost.DrawingControl.Drawing != null
                     && CommonData.MCurrentDrawingHost.DrawingControl.Drawing.ActionManager.CanRedo;
            }
        }
        #endregion

        #region CanUndo 是否有撤消操作
        public bool CanUndo
        {
            get
            {
                return CommonData.MCurrentDrawingHost.DrawingControl.Drawing != null
                    && CommonData.MCurrentDrawingHost.DrawingControl.Drawing.ActionManager.CanUndo;
            }
        }
        #endregion
        #region CanCopy 是否可复制
        /// <summary>
        /// True when the current drawing reports at least one selected figure that can be copied.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                return CommonData.MCurrentDrawingHost.DrawingControl.Drawing != null
                    && CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetCanCopySelectedFigures().Count() > 0;
            }
        }
        #endregion
        #region CanPaste 是否有可粘贴内容
        /// <summary>
        /// Reads the clipboard list that the shared CommonData keeps for this editor, so the result
        /// does not depend on which page is active.
        /// </summary>
        public bool CanPaste
        {
            get
            {
                return (quadaNix.GFigure.CommonData.ClipBoradUserEdit.Count > 0);
            }
        }
        #endregion
        /// <summary>
        /// The computed Can* properties raise no notifications of their own. Callers must invoke
        /// these update methods after an action; contentDocument_IsActiveChanged does so whenever
        /// the active page changes.
        /// </summary>
        public void UpdateRedoUndo()
        {
            base.NotifyPropertyChanged(v => v.CanRedo);
            base.NotifyPropertyChanged(v => v.CanUndo);
        }

        public void UpdateCanCopyState()
        {
            base.NotifyPropertyChanged(v => v.CanCopy);
        }

        public void UpdateCanPasteState()
        {
            base.NotifyPropertyChanged(v => v.CanPaste);
        }
        #endregion

        //<------------------------------------------------------------ RULER

        private void SetGridVisible(bool isVisible)
        {
            foreach (LayoutDocument doc in this.DocPane.Children)
            {
                (doc.Content as DrawingHost).DrawingControl.GridVisible = isVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }
        
        /// <summary>
        /// Rulers are Collapsed rather than Hidden, so they give up their layout space on every
        /// open page. OnCompile and OnUnrunProject reach this through RulerVisible.
        /// </summary>
        private void SetRulerMode(bool isVisible)
        {
            foreach (LayoutDocument doc in this.DocPane.Children)
            {
                (doc.Content as DrawingHost).HRuler.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                (doc.Content as DrawingHost).VRuler.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region commands 
        /// <summary>
        /// Each command getter returns a new DelegateCommand on every read. The commands hold no
        /// state, so a fresh instance behaves the same as a cached one.
        /// </summary>
        public System.Windows.Input.ICommand AddFileCmd
        {
            get
            {
                return new DelegateCommand(this.AddSystemDiagrams);
            }
        }

        public System.Windows.Input.ICommand FileSaveAsCmd
        {
            get
            {
                return new DelegateCommand(this.FileSaveAs);
            }
        }
        public System.Windows.Input.ICommand FileSaveCmd
        {
            get
            {
                return new DelegateCommand(this.DoSave);
            }
        }

        /// <summary>
        /// The generic command passes the bound CommandParameter through as the Enum_LayoutType to
        /// toggle.
        /// </summary>
        public System.Windows.Input.ICommand DocsVisibleCmd
        {
            get
            {
                return new DelegateCommand<Enum_LayoutType>(this.ToggleDocsVisible);
            }
        }

        public System.Windows.Input.ICommand FileOpenCmd
        {
            get
            {
                return new DelegateCommand(this.FileOpen);
            }
        }

        public System.Windows.Input.ICommand UndoCmd
        {
            get
            {
                return new DelegateCommand(this.Undo);
            }
        }

        public System.Windows.Input.ICommand RedoCmd
        {
            get
            {
                return new DelegateCommand(this.Redo);
            }
        }
        public System.Windows.Input.ICommand AlignLeftCmd
        {
            get
            {
                return new DelegateCommand(this.AlignToLeftCmd);
            }
        }
        public System.Windows.Input.ICommand AlignRightCmd
        {
            get
            {
                return new DelegateCommand(this.AlignToRightCmd);
            }
        }
        public System.Windows.Input.ICommand AlignTopCmd
        {
            get
            {
                return new DelegateCommand(this.AlignToTopCmd);
            }
        }
        public System.Windows.Input.ICommand AlignBottomCmd
        {
            get
            {
                return new DelegateCommand(this.AlignToBottomCmd);
            }
        }
        public System.Windows.Input.ICommand AlignVCenterCmd
        {
            get
            {
                return new DelegateCommand(this.AlignToVCenterCmd);
            }
        }
        public System.Windows.Input.ICommand AlignHCenterCmd
        {
            get
            {
                return new DelegateCommand(this.AlignToHCenterCmd);
            }
        }
        public System.Windows.Input.ICommand BringToFrontCmd
        {
            get
            {
                return new DelegateCommand(this.BringToFront);
            }
        }
        public System.Windows.Input.ICommand SendToBackCmd
        {
            get
            {
                return new DelegateCommand(this.SendToBack);
            }
        }
        public System.Windows.Input.ICommand BringForwardCmd
        {
            get
            {
                return new DelegateCommand(this.BringForward);
            }
        }
        public System.Windows.Input.ICommand SendBackwardCmd
        {
            get
            {
                return new DelegateCommand(this.SendBackward);
            }
        }
        public System.Windows.Input.ICommand GroupCmd
        {
            get
            {
                return new DelegateCommand(this.Group);
            }
        }

        public System.Windows.Input.ICommand UnGroupCmd
        {
            get
            {
                return new DelegateCommand(this.UnGroup);
            }
        }

        public System.Windows.Input.ICommand SaveStyleCmd
        {
            get
            {
                return new DelegateCommand(this.SaveStyle);
            }
        }

        public System.Windows.Input.ICommand ApplyStyleCmd
        {
            get
            {
                return new DelegateCommand(this.ApplyStyle);
            }
        }
        public System.Windows.Input.ICommand AlignEqVDistanceCmd
        {
            get
            {
                return new DelegateCommand(this.AlignEqVDistance);
            }
        }
        public System.Windows.Input.ICommand AlignEqHDistanceCmd
        {
            get
            {
                return new DelegateCommand(this.AlignEqHDistance);
            }
        }

        public System.Windows.Input.ICommand AlignNoneVDistanceCmd
        {
            get
            {
                return new DelegateCommand(this.AlignNoneVDistance);
            }
        }
        public System.Windows.Input.ICommand AlignNoneHDistanceCmd
        {
            get
            {
                return new DelegateCommand(this.AlignNoneHDistance);
            }
        }
        public System.Windows.Input.ICommand CompileCmd
        {
            get
            {
                return new DelegateCommand(this.CompileProject);
            }
        }

        public System.Windows.Input.ICommand UnrunProjectCmd
        {
            get
            {
                return new DelegateCommand(this.UnrunProject);
            }
        }

        public System.Windows.Input.ICommand PushArchiveCmd
        {
            get
            {
                return new DelegateCommand(this.PushArchive);
            }
        }

        public System.Windows.Input.ICommand AboutCmd
        {
            get
            {
                return new DelegateCommand(this.OnAbout);
            }
        }

        public System.Windows.Input.ICommand GenPageButtonCmd
        {
            get
            {
                return new DelegateCommand(this.GenPageButton);
            }
        }

        /// <summary>
        /// Writes the style set to the same file name that LoadStyleCmd reads, and the constructor
        /// runs LoadStyleCmd at startup.
        /// </summary>
        public System.Windows.Input.ICommand SaveStyleToLocalCmd
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    ControlStyleSelecteManager.Instance.SaveStyleFile(@"ControlStyleSet.json");
                });
            }
        }
        public System.Windows.Input.ICommand LoadStyleCmd
        {
            get
            {
                return new DelegateCommand(()=> {
                    ControlStyleSelecteManager.Instance.openJsonFile(@"ControlStyleSet.json");
                });
            }
        }

        public System.Windows.Input.ICommand EditCommandCmd
        {
            get
            {
                return new DelegateCommand(this.EditCommand);
            }
        }

        public System.Windows.Input.ICommand GroupLockCmd
        {
            get
            {
                return new DelegateCommand(this.GroupLock);
            }
        }
        public System.Windows.Input.ICommand UnGroupLockCmd
        {
            get
            {
                return new DelegateCommand(this.UnGroupLock);
            }
        }

        public System.Windows.Input.ICommand SetTemplateCmd
        {
            get
            {
                return new DelegateCommand(this.SetTemplate);
            }
        }

        public System.Windows.Input.ICommand SyncToMobileCmd
        {
            get
            {
                return new DelegateCommand(this.SyncToMobile);
            }
        }

        public System.Windows.Input.ICommand ReplaceIpCmd
        {
            get
            {
                return new DelegateCommand(this.ReplaceIp);
            }
        }

        public System.Windows.Input.ICommand RelateSkipPageCmd
        {
            get
            {
                return new DelegateCommand(this.RelateSkipPage);
            }
        }

        public System.Windows.Input.ICommand RotateCmd
        {
            get
            {
                return new DelegateCommand(this.RotateCanvas);
            }
        }

        #endregion
        #region Ctor 
        /// <summary>
        /// The four subscriptions made in InitEvents are undone only by Dispose through
        /// OnUnInitEvents, so the two methods must stay paired.
        /// </summary>
        public MainWindowViewModel()
        {
            ListDoc = new Collection<LayoutDocument>();
            // Starting at 1 makes the first AddSystemDiagrams call look for the title 1.
            _docIndex = 1;
            // Default page size, 1920 by 1080, kept until RotateCanvas or SetTemplate changes it.
            _canvasWidth = 1920;
            _canvasHeight = 1080;
            InitEvents();
            dictionary = new Dictionary<Enum_LayoutType, LayoutAnchorable>();
            // A no-op at this point, because the field is already true. This matters because
            // DocPane is not yet assigned here.
            RulerVisible = true;
            this._LayerPages = new ObservableCollection<PageLayerMenu>();

            //私有样式覆盖公共样式
            LoadStyleCmd.Execute(null);

            ConfigHelper.ReadPackageInfoData();
        }

        /// <summary>
        /// The property pane's visibility event only ever clears this flag. It goes through the
        /// property, so the bound menu item updates.
        /// </summary>
        private void PropertyDocs_PropertyVisibilityChanged(object sender, EventArgs e)
        {
            this.PropertyDocVisible = false;
        }
        private void InitEvents()
        {
            MsgManager.DocOpened += this.MsgManager_DocOpened;
            MsgManager.ResizeBoxMenuOpened += this.ResizeBox_MenuOpened;
            LayoutContent.PropertyVisibilityChanged += PropertyDocs_PropertyVisibilityChanged;
            PresetEditor.ValueChangedEvent += ActionManagerCollectionOnChange;
        }
        private void OnUnInitEvents()
        {
            MsgManager.DocOpened -= this.MsgManager_DocOpened;
            MsgManager.ResizeBoxMenuOpened -= this.ResizeBox_MenuOpened;
            LayoutContent.PropertyVisibilityChanged -= PropertyDocs_PropertyVisibilityChanged;
            PresetEditor.ValueChangedEvent -= ActionManagerCollectionOnChange;
        }

        /// <summary>
        /// Two overloads mark the project dirty. The parameterless one fits parameterless
        /// delegates, and the sender/args one fits EventHandler-shaped events; the compiler picks
        /// whichever matches PresetEditor.ValueChangedEvent's delegate type.
        /// </summary>
        public void ActionManagerCollectionOnChange()
        {
            this.NeedSave = true;
        }

        public void ActionManagerCollectionOnChange(object sender ,EventArgs e)
        {
            this.NeedSave = true;
        }

        /// <summary>
        /// Compiling is delegated to the view model held in quadaNix.UI.CommonData. If none is set,
        /// the editor is left untouched; otherwise it then switches to its run layout.
        /// </summary>
        private void CompileProject()
        {
            if (quadaNix.UI.CommonData.CMainWindowViewModel == null)
            {
                return;
            }

            quadaNix.UI.CommonData.CMainWindowViewModel.CompileProject();
            OnCompile();
        }

        /// <summary>
        /// Switches the editor to run mode: every control is enabled and deselected, the component
        /// and property panes are hidden, and the rulers and toolbar are turned off. The panes are
        /// hidden directly, so ComponetsDocVisible and PropertyDocVisible keep their values.
        /// </summary>
        public void OnCompile()
        {
            SetDrawObjectEnabled(true);
            CloseDocsVisibleCmd(Enum_LayoutType.COMPONETS);
            CloseDocsVisibleCmd(Enum_LayoutType.PROPERTY); 
            this.RulerVisible = false;
            this.ToolBarVisible = false;
        }
        /// <summary>
        /// Same guard as CompileProject. After the project stops running, OnUnrunProject restores
        /// the edit layout.
        /// </summary>
        private void UnrunProject()
        {
            if (quadaNix.UI.CommonData.CMainWindowViewModel == null)
            {
                return;
            }

            quadaNix.UI.CommonData.CMainWindowViewModel.UnrunProject();

            OnUnrunProject();
        }

        /// <summary>
        /// Only forwards to the UI view model; nothing in this class changes.
        /// </summary>
        private void PushArchive()
        {
            if (quadaNix.UI.CommonData.CMainWindowViewModel == null)
            {
                return;
            }
            quadaNix.UI.CommonData.CMainWindowViewModel.ConnectAndPushArchive();
        }

        /// <summary>
        /// Mirror of OnCompile: controls are disabled again and the panes, rulers and toolbar come
        /// back.
        /// </summary>
        public void OnUnrunProject()
        {
            SetDrawObjectEnabled(false);
            OpenDocsVisibleCmd(Enum_LayoutType.COMPONETS);
            OpenDocsVisibleCmd(Enum_LayoutType.PROPERTY);
            this.RulerVisible = true;
            this.ToolBarVisible = true;
        }

        /// <summary>
        /// Walks every page in ListDoc, not just the current one. Passing true enables each figure
        /// and clears its selection; passing false only disables it and leaves the selection as it
        /// is. Disabled controls match the editing state that LoadDataFromJson creates, where
        /// containers are added with IsEnabled false. A page without a Drawing is skipped.
        /// </summary>
        private void SetDrawObjectEnabled(bool value) 
        {
            foreach (LayoutDocument doc in ListDoc)
            {
                DrawingHost drawingHost = doc.Content as DrawingHost;

                quadaNix.GFigure.Drawing drawing = drawingHost.DrawingControl.Drawing;

                if (drawing != null) 
                { 
                    foreach (ControlBase module in drawing.Figures) 
                    {
                        module.IsEnabled = value;
                        if (value) 
                        {
                            module.Selected = false;
                        }
                    }                
                }
            }
        }

        private void GenPageButton()
        {
           
        }
        #endregion

        #region Alignment command
        private void OnAbout()
        {
        }

        /// <summary>
        /// Moves every selected module to the smallest X in the selection, keeping each Y. Example:
        /// modules at X 40 and X 100 get offsets of 0 and -60. It needs at least two selected
        /// modules. All moves go to Actions.MoveMany in one call, in the same order as the module
        /// list.
        /// </summary>
        private void AlignToLeftCmd()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Count > 1)
            {
                var left = modules.Min(x => x.Pt_X);
                List<Point> alignOffsets = new List<Point>();
                foreach (ControlBase module in modules)
                {
                    Point sourcePos = new Point(left, module.Pt_Y);
                    Point originPos = new Point(module.Pt_X, module.Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                // The resize box is redrawn around the moved selection only when the default
                // behaviour is the editing dragger; the alignment, redo and ordering commands
                // repeat this step.
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }

            }
        }

        private void AlignToRightCmd()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Count > 1)
            {
                // The target edge is the largest right edge. Example: A at X 0, 300 wide, and B at
                // X 100, 50 wide, give an edge of 300, so B moves to 250.
                var right = modules.Max(x => x.Pt_X + x.ActualWidth);
                List<Point> alignOffsets = new List<Point>();
                foreach (ControlBase module in modules)
                {
                    // The target X is the shared right edge minus the module's own rendered width,
                    // so each right edge lands on that line.
                    Point sourcePos = new Point(right - module.ActualWidth, module.Pt_Y);
                    Point originPos = new Point(module.Pt_X, module.Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }

        }

        private void AlignToTopCmd()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Count > 1)
            {
                // Same pattern as the left alignment, along Y: each module takes the smallest top
                // in the selection.
                var top = modules.Min(x => x.Pt_Y);
                List<Point> alignOffsets = new List<Point>();
                foreach (ControlBase module in modules)
                {
                    Point sourcePos = new Point(module.Pt_X, top);
                    Point originPos = new Point(module.Pt_X, module.Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }

        private void AlignToBottomCmd()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Count > 1)
            {
                // The bottom edge is the largest bottom edge, the same rule as the right-edge
                // case along X.
                var bottom = modules.Max(x => x.Pt_Y + x.ActualHeight);
                List<Point> alignOffsets = new List<Point>();
                foreach (ControlBase module in modules)
                {
                    // Each bottom lands on the shared line because the module's rendered height is
                    // taken off it.
                    Point sourcePos = new Point(module.Pt_X, bottom - module.ActualHeight);
                    Point originPos = new Point(module.Pt_X, module.Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }

        /// <summary>
        /// Centres on the first selected module's centre line, not on the midpoint of the whole
        /// selection, and uses MWidth rather than the rendered width. Example: the first module at
        /// X 100 with MWidth 200 gives centre 200, so a 50-wide module moves to X 175.
        /// </summary>
        private void AlignToVCenterCmd()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Count > 1)
            {
                var firstModule = modules.First();
                var firstModuleVCenter = firstModule.Pt_X + (firstModule.MWidth) / 2;
                List<Point> alignOffsets = new List<Point>();
                foreach (ControlBase module in modules)
                {

                    Point sourcePos = new Point(firstModuleVCenter - module.MWidth / 2, module.Pt_Y);
                    Point originPos = new Point(module.Pt_X, module.Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }

        /// <summary>
        /// Same as the vertical-line centring but along Y, using the first module's Pt_Y and
        /// MHeight.
        /// </summary>
        private void AlignToHCenterCmd()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Count > 1)
            {
                var firstModule = modules.First();
                var firstModuleHCenter = firstModule.Pt_Y + (firstModule.MHeight) / 2;
                List<Point> alignOffsets = new List<Point>();
                foreach (ControlBase module in modules)
                {
                    Point sourcePos = new Point(module.Pt_X, firstModuleHCenter - module.MHeight / 2);
                    Point originPos = new Point(module.Pt_X, module.Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }

        /// <summary>
        /// Spreads three or more modules evenly between the topmost top and the lowest bottom,
        /// sorted by Y; the first and last stay where they are. Gap = (span - sum of heights) /
        /// (count - 1). Example: tops 0, 30 and 100, all 20 high, give a span of 120, a sum of 60
        /// and a gap of 30, so the middle module moves to 50. If the heights exceed the span, the
        /// gap is negative and the modules overlap evenly.
        /// </summary>
        private void AlignEqVDistance()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(a => a.Pt_Y).ToList();
            if (modules.Count > 2)
            {
                var top = modules.Min(x => x.Pt_Y);
                var bottom = modules.Max(x => x.Pt_Y + x.MHeight);
                if (bottom > top)
                {
                    var sum = modules.Sum(a => a.MHeight);
                    var distance = (bottom - top - sum) / (modules.Count - 1);
                    // Running bottom edge of the previous module; each later module is placed one
                    // gap below it.
                    var currentTop = modules.First().Pt_Y + modules.First().MHeight;
                    List<Point> alignOffsets = new List<Point>();
                    for (int i = 1; i < modules.Count; i++)
                    {
                        Point sourcePos = new Point(modules[i].Pt_X, modules[i].Pt_Y);
                        // In this loop originPos is the target and sourcePos the current position,
                        // the reverse of the edge alignments, so the subtraction order is reversed
                        // as well.
                        Point originPos = new Point(modules[i].Pt_X, currentTop + distance);
                        alignOffsets.Add(originPos.Minus(sourcePos));
                        currentTop += modules[i].ActualHeight;
                        currentTop += distance;
                    }
                    // The first module never moves, so a zero offset is put at the front to keep
                    // the offsets aligned with the modules for MoveMany.
                    alignOffsets.Insert(0, new Point(0, 0));
                    Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                }

                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }

        /// <summary>
        /// Horizontal twin of AlignEqVDistance, sorted by X. Example: lefts 0, 50 and 200, all 40
        /// wide, give a span of 240, a sum of 120 and a gap of 60, so the middle module moves to X
        /// 100.
        /// </summary>
        private void AlignEqHDistance()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(a => a.Pt_X).ToList();

            if (modules.Count > 2)
            {
                var left = modules.Min(x => x.Pt_X);
                var right = modules.Max(x => x.Pt_X + x.MWidth);
                if (right > left)
                {
                    var sum = modules.Sum(a => a.MWidth);
                    var distance = (right - left - sum) / (modules.Count - 1);
                    var currentLeft = modules.First().Pt_X + modules.First().MWidth;
                    List<Point> alignOffsets = new List<Point>();
                    for (int i = 1; i < modules.Count; i++)
                    {
                        Point sourcePos = new Point(modules[i].Pt_X, modules[i].Pt_Y);
                        Point originPos = new Point(currentLeft + distance, modules[i].Pt_Y);
                        alignOffsets.Add(originPos.Minus(sourcePos));
                        currentLeft += modules[i].ActualWidth;
                        currentLeft += distance;
                    }
                    alignOffsets.Insert(0, new Point(0, 0));
                    Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                }
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }

        /// <summary>
        /// Stacks two or more modules with no gap, in Y order, starting at the topmost module's Y.
        /// Example: one module at Y 10 that is 30 high and one at Y 100 make the second move to Y
        /// 40. Every module, the first included, gets an offset; the first's is zero.
        /// </summary>
        private void AlignNoneVDistance()
        {
            //按照Y轴排序
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(a => a.Pt_Y).ToList();

            if (modules.Count > 1)
            {
                double top = modules.First().Pt_Y;
                List<Point> alignOffsets = new List<Point>();
                for (int i = 0; i < modules.Count; i++)
                {
                    Point sourcePos = new Point(modules[i].Pt_X, top);
                    Point originPos = new Point(modules[i].Pt_X, modules[i].Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                    top += modules[i].ActualHeight;
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }
        /// <summary>
        /// Horizontal stacking in X order. Each step adds the module's rendered width plus 1, so
        /// neighbours end up one unit apart. Example: X 0 with width 50 and X 200 puts the second
        /// at X 51.
        /// </summary>
        private void AlignNoneHDistance()
        {
            //按照X轴排序
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(a => a.Pt_X).ToList();

            if (modules.Count > 1)
            {
                double left = modules.First().Pt_X;
                List<Point> alignOffsets = new List<Point>();
                for (int i = 0; i < modules.Count; i++)
                {
                    Point sourcePos = new Point(left, modules[i].Pt_Y);
                    Point originPos = new Point(modules[i].Pt_X, modules[i].Pt_Y);
                    alignOffsets.Add(sourcePos.Minus(originPos));
                    left += modules[i].ActualWidth + 1;
                }
                Actions.MoveMany(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, alignOffsets);
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }
            }
        }
        #endregion

        #region Order relative complete
        /// <summary>
        /// Raises each selected module's ZIndex by one, independently of the others, and applies
        /// all the new values in one Actions.SetZIndex call. Nothing happens on an empty selection.
        /// </summary>
        private void BringForward()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Any())
            {
                List<int> zIndexList = new List<int>();
                foreach (ControlBase module in modules)
                {
                    zIndexList.Add(module.ZIndex + 1);
                }
                Actions.SetZIndex(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, zIndexList);
            }
        }

        /// <summary>
        /// Lowers each selected module's ZIndex by one; values are not bounded, so they can go
        /// below zero.
        /// </summary>
        private void SendBackward()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (modules.Any())
            {
                List<int> zIndexList = new List<int>();
                foreach (ControlBase module in modules)
                {
                    zIndexList.Add(module.ZIndex - 1);

                }
                Actions.SetZIndex(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, zIndexList);
            }
        }

        /// <summary>
        /// Gives every selected module the same ZIndex, one above the highest unselected module.
        /// Example: unselected indices 3 and 7 put all the selected ones at 8. If every module is
        /// selected, nothing changes.
        /// </summary>
        private void BringToFront()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            List<ControlBase> unSelectedModules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetUnSelectedModule();
            if (modules.Any() && unSelectedModules.Any())
            {
                var maxZIndex = unSelectedModules.Max(a => a.ZIndex);
                List<int> zIndexList = new List<int>();
                foreach (ControlBase module in modules)
                {
                    zIndexList.Add(maxZIndex + 1);

                }
                Actions.SetZIndex(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, zIndexList);
            }


        }

        /// <summary>
        /// Puts every selected module at one below the lowest unselected ZIndex. Example:
        /// unselected indices 2 and 5 give 1. As with BringToFront, at least one unselected module
        /// is required.
        /// </summary>
        private void SendToBack()
        {
            List<ControlBase> modules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            List<ControlBase> unSelectedModules = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetUnSelectedModule();
            if (modules.Any() && unSelectedModules.Any())
            {
                var minZIndex = unSelectedModules.Min(a => a.ZIndex);
                List<int> zIndexList = new List<int>();
                foreach (ControlBase module in modules)
                {
                    zIndexList.Add(minZIndex - 1);
                }
                Actions.SetZIndex(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, modules, zIndexList);
            }
        }
        #endregion

        #region CheckCanDo
        /// <summary>
        /// Refreshes all menu flags against the current selection before the menu shows.
        /// QueryGroupLockVisible must run before QueryGroupLockEnable, because the latter reads
        /// GroupLockVisibility and relies on it being Visible only when every selected item is a
        /// UserCheckButton.
        /// </summary>
        private void ResizeBox_MenuOpened(object sender, EventArgs e)
        {
            QueryGroupEnable();
            QuerySaveStyle();
            QueryCustomCmd();
            QueryGroupLockVisible();
            QueryGroupLockEnable();
            QueryRelateSkipPageEnable();
        }

        /// <summary>
        /// 检查Group选项和解除Group选项是否可用
        /// </summary>
        private void QueryGroupEnable()
        {
            if (CommonData.MCurrentDrawingHost.DrawingControl.Drawing == null)
            {
                return;
            }
            // Group stays available when the first selected module has no group ID or when any
            // module's ID differs from it. Ungroup becomes available only when all modules share
            // one non-empty ID. Example: IDs g and g give Ungroup; IDs g and h give Group.
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            string groupID = controlBases.FirstOrDefault().GroupID;
            if (string.IsNullOrEmpty(groupID))
            {
                GroupEnable = true;
                UnGroupEnable = false;
                return;
            }

            foreach (var module in controlBases)
            {
                if (!groupID.Equals(module.GroupID))
                {
                    GroupEnable = true;
                    UnGroupEnable = false;
                    return;
                }
            }
            GroupEnable = false;
            UnGroupEnable = true;
        }

        /// <summary>
        /// 检查保存样式一项是否可见
        /// </summary>
        private void QuerySaveStyle()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            // Only a single selection can have its style saved, and only when the attribute on the
            // control type's VisibleAttribute property reports Visible; in every other case the
            // item is Collapsed.
            if (controlBases.Count == 1)
            {
                if (controlBases.FirstOrDefault().GetType().GetProperty("VisibleAttribute").GetAttribute<PropertyGridVisibleAttribute>().Visible)
                {
                    SaveStyleVisibility = Visibility.Visible;
                    return;
                }
            }
            SaveStyleVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 检查是否可以相关页联动设置
        /// </summary>
        private void QueryRelateSkipPageEnable()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            var skipPageCount = 0;
            foreach (var item in controlBases)
            {
                if (item is UserSkipPage)
                {
                    skipPageCount++;
                }
            }

            // Any number of other controls may be selected, but exactly one UserSkipPage is
            // needed, because RelateSkipPage uses that single page as its source.
            if (skipPageCount == 1)
            {
                this.RelateSkipPageEnable = true;
            }
            else
            {
                this.RelateSkipPageEnable = false;
            }
        }
        /// <summary>
        /// 检查是否显示编辑命令
        /// </summary>
        private void QueryCustomCmd()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();

            // The edit item is shown for a single jump-page, check or plain button or mixer gain;
            // matching is by name substring of TypeName.
            if (controlBases.Count == 1
            && (controlBases.FirstOrDefault().TypeName.Contains(typeof(UserJumpPageButton).Name)
            || controlBases.FirstOrDefault().TypeName.Contains(typeof(UserCheckButton).Name)
            || controlBases.FirstOrDefault().TypeName.Contains(typeof(UserButton).Name)))
            {
                EditCommandCmdVisibility = Visibility.Visible;
                return;
            }
            else if (controlBases.Count == 1 && controlBases.FirstOrDefault().TypeName.Contains(typeof(UserMixerGain).Name))
            {
                // Mixer gains show the edit item as well; this branch ends the method just as the
                // return above does.
                EditCommandCmdVisibility = Visibility.Visible;
            }
            else
            {
                EditCommandCmdVisibility = Visibility.Collapsed;
            }

        }
        /// <summary>
        /// 检查分组锁定选项是否可见
        /// </summary>
        private void QueryGroupLockVisible()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();

            // The lock item appears only for two or more selected controls that are all
            // UserCheckButton instances and none of them a UserMixerButton.
            if (controlBases.Count > 1)
            {
                foreach (var module in controlBases)
                {
                    if (!(module is UserCheckButton) || module is UserMixerButton)
                    {
                        GroupLockVisibility = Visibility.Collapsed;
                        return;
                    }
                }
                GroupLockVisibility = Visibility.Visible;
            }
            else
            {
                GroupLockVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 检查分组锁定选项是否可用
        /// </summary>
        private void QueryGroupLockEnable()
        {
            if (CommonData.MCurrentDrawingHost.DrawingControl.Drawing == null)
            {
                return;
            }
            if (this.GroupLockVisibility == Visibility.Collapsed)
            {
                return;
            }

            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            // Every selected item is a UserCheckButton here, because QueryGroupLockVisible leaves
            // the item visible only in that case. Lock is offered unless all items already share
            // one non-empty GroupName.
            string groupName = ((controlBases.FirstOrDefault() as UserCheckButton)).GroupName;
            if (string.IsNullOrEmpty(groupName))
            {
                GroupLockEnable = true;
                UnGroupLockEnable = false;
                return;
            }

            foreach (var module in controlBases)
            {
                if (!groupName.Equals((module as UserCheckButton).GroupName))
                {
                    GroupLockEnable = true;
                    UnGroupLockEnable = false;
                    return;
                }
            }
            GroupLockEnable = false;
            UnGroupLockEnable = true;
        }
        #endregion

        #region 自定义编辑命令
        private void EditCommand()
        {
            // Only the first selected module is edited. The dialog is chosen by its ControlType
            // value, and any other type does nothing. All dialogs are modal and centred on the
            // main window.
            ControlBase selectedModule = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().FirstOrDefault();

            if (selectedModule == null)
            {
                return;
            }
            switch (selectedModule.ControlType)
            {
                case ControlType.UserJumpPageButton:
                    {
                        wnd_editCommand wnd = new wnd_editCommand();
                        wnd.Owner = Application.Current.MainWindow;
                        wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        wnd.DataContext = (selectedModule as UserJumpPageButton).ListCmd;
                        wnd.ShowDialog();
                        break;
                    }
                case ControlType.UserButton:
                    {
                        wnd_editCommand wnd = new wnd_editCommand();
                        wnd.Owner = Application.Current.MainWindow;
                        wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        wnd.DataContext = (selectedModule as UserButton).ListCmd;
                        wnd.ShowDialog();
                        break;
                    }
                // The check-button dialog binds the whole control as its context, with the system
                // command panel and the command grid bound to separate members.
                case ControlType.UserCheckButton:
                    {
                        wnd_editCheckBtnCommand wnd = new wnd_editCheckBtnCommand();
                        wnd.Owner = Application.Current.MainWindow;
                        wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        wnd.DataContext = selectedModule;
                        wnd.pannel_systemcmd.DataContext = (selectedModule as UserCheckButton).SystemCmd;
                        wnd.dg.DataContext = (selectedModule as UserCheckButton).ListCmd;
                        wnd.ShowDialog();
                        break;
                    }
                case ControlType.UserMixerGain:
                    {
                        // The mixer-gain dialog is opened for the MATRIX command type. Its
                        // SystemCmd is cloned before the dialog opens; a non-true result puts the
                        // clone back, while OK copies the chosen input and output channel indexes
                        // into InIndex and OutIndex.
                        wnd_editUserGainCommand wnd = new wnd_editUserGainCommand(EnumSystemCmdype.MATRIX);
                        wnd.Owner = Application.Current.MainWindow;
                        wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        wnd.DataContext = selectedModule;
                        wnd.pannel_systemcmd.DataContext = (selectedModule as UserMixerGain).SystemCmd;
                        var savedSystemCmd = (selectedModule as UserMixerGain).SystemCmd.Clone();
                        wnd.ShowDialog();
                        if (!wnd.DialogResult.Value)
                        {
                            (selectedModule as UserMixerGain).SystemCmd = savedSystemCmd;
                        }
                        else
                        {
                            (selectedModule as UserMixerGain).InIndex = (selectedModule as UserMixerGain).SystemCmd.ChanIndex_In;
                            (selectedModule as UserMixerGain).OutIndex = (selectedModule as UserMixerGain).SystemCmd.ChanIndex_Out;
                        }
                        break;
                    }
            }
        }
        #endregion

        #region 分组锁定

        /// <summary>
        /// Gives every selected UserCheckButton the same new GUID as its GroupName; other selected
        /// types are left alone. Afterwards QueryGroupLockEnable finds one shared name and offers
        /// the unlock item instead.
        /// </summary>
        private void GroupLock()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            var guid = Guid.NewGuid().ToString();
            foreach (ControlBase module in controlBases)
            {
                if (module is UserCheckButton)
                {
                    ((module as UserCheckButton)).GroupName = guid;
                }
            }

        }

        /// <summary>
        /// An empty GroupName is what QueryGroupLockEnable treats as unlocked.
        /// </summary>
        private void UnGroupLock()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            foreach (ControlBase module in controlBases)
            {
                if (module is UserCheckButton)
                {
                    ((module as UserCheckButton)).GroupName = "";
                }
            }
        }

        /// <summary>
        /// A fresh GUID per call keeps each new group separate from any earlier one;
        /// QueryGroupEnable then sees one shared ID.
        /// </summary>
        private void Group()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            var guid = Guid.NewGuid().ToString();
            Actions.Group(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, controlBases, guid);
        }

        /// <summary>
        /// Ungrouping goes through the same Actions.Group call with an empty ID. The Any check is
        /// met by the first module itself, so any selection whose first module has an ID is cleared
        /// as a whole.
        /// </summary>
        private void UnGroup()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            var groupID = controlBases.FirstOrDefault()?.GroupID;
            if (string.IsNullOrEmpty(groupID))
            {
                return;
            }

            if (controlBases.Any(a => !string.IsNullOrEmpty(a.GroupID) && a.GroupID.Equals(groupID)))
            {
                Actions.Group(CommonData.MCurrentDrawingHost.DrawingControl.Drawing, controlBases, "");
            }

        }
        #endregion

        #region 样式编辑
        /// <summary>
        /// Asks for a style name and, on OK with a non-empty name, saves each selected item's style
        /// under it. An item that already has a style with that name saves under the name plus its
        /// style count plus one instead. Example: Blue on an item with three styles, one of them
        /// Blue, becomes Blue4. Items can therefore end up with different names.
        /// </summary>
        private void SaveStyle()
        {
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            wnd_styleName wnd = new wnd_styleName();
            wnd.Owner = Application.Current.MainWindow;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (wnd.ShowDialog().Value)
            {
                if (!string.IsNullOrEmpty(wnd.tb_styleName.Text))
                {
                    controlBases.ForEach((Action<ControlBase>)delegate (ControlBase item)
                    {
                        var existingStyle = item.StyleList.FirstOrDefault(c => c.StyleName == wnd.tb_styleName.Text);
                        if (existingStyle != null)
                        {
                            item.SaveStyle(wnd.tb_styleName.Text + (item.StyleList.Count + 1).ToString());
                        }
                        else
                        {
                            item.SaveStyle(wnd.tb_styleName.Text);
                        }
                    });
                }
            }
        }
        private void ApplyStyle()
        {

        }
        #endregion
        #region 相关页联动
        /// <summary>
        /// 相关页联动
        /// </summary>
        private void RelateSkipPage()
        {
            // The first UserSkipPage in the selection is the source. It is taken out of the
            // working list so it is not compared with itself. Every other control whose Rect lies
            // fully inside the source's Rect takes the source's SkipPageID, and every
            // UserSkipButton takes it wherever it sits.
            List<ControlBase> controlBases = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();

            var source = controlBases.FirstOrDefault(a => a is UserSkipPage) as UserSkipPage;
            controlBases.Remove(source);

            foreach (var item in controlBases)
            {
                if (source.Rect.Contains(item.Rect))
                {
                    item.SkipPageID = source.SkipPageID;
                }
                if (item is UserSkipButton)
                {
                    item.SkipPageID = source.SkipPageID;
                }
            }
        }
        #endregion 

        #region 旋转画布
        /// <summary>
        /// 旋转画布
        /// </summary>
        private void RotateCanvas()
        {
            // Swaps the current page's width and height; other pages are unchanged. The rulers'
            // Width values are multiplied by the zoom Scale, while InitWidth and InitHeight stay
            // unscaled. Example: 1920 by 1080 at scale 0.5 becomes 1080 wide and 1920 high, with
            // ruler widths of 540 and 960. The vertical ruler's Width holds the page height, the
            // same pairing SetTemplate and OpenProject use.
            this._canvasHeight = (int)CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageWidth;
            this._canvasWidth = (int)CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageHeight;

            CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageHeight = _canvasHeight;
            CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageWidth = this._canvasWidth;

            CommonData.MCurrentDrawingHost.HRuler.Width = _canvasWidth * CommonData.MCurrentDrawingHost.DrawingControl.Scale;
            CommonData.MCurrentDrawingHost.VRuler.Width = _canvasHeight * CommonData.MCurrentDrawingHost.DrawingControl.Scale;

            CommonData.MCurrentDrawingHost.HRuler.InitWidth = this._canvasWidth;
            CommonData.MCurrentDrawingHost.VRuler.InitHeight = _canvasHeight;

            CommonData.CanvasHeight = _canvasHeight;
            CommonData.CanvasWidth = this._canvasWidth;
        }
        #endregion

        #region 组件显示隐藏

        /// <summary>
        /// 组件栏显隐
        /// </summary>
        /// <param name="type"></param>
        private void ToggleDocsVisible(Enum_LayoutType type)
        {
            // Types other than the three tool panes are ignored. Each case writes the backing
            // field directly and then notifies, so the AerialViewVisible setter, which itself
            // calls this method, is not entered again.
            if (type != Enum_LayoutType.AERIALVIEW && type != Enum_LayoutType.COMPONETS && type != Enum_LayoutType.PROPERTY)
            {
                return;
            }
            switch (type)
            {
                case Enum_LayoutType.COMPONETS:
                    {
                        if (ComponetsDocVisible)
                        {
                            this._componetsDocVisible = false;
                            CloseDocsVisibleCmd(type);
                        }
                        else
                        {
                            this._componetsDocVisible = true;
                            OpenDocsVisibleCmd(type);
                        }
                        base.NotifyPropertyChanged(v => v.ComponetsDocVisible);
                        break;
                    }
                case Enum_LayoutType.PROPERTY:
                    {
                        if (PropertyDocVisible)
                        {
                            this._propertyDocVisible = false;
                            CloseDocsVisibleCmd(type);
                        }
                        else
                        {
                            this._propertyDocVisible = true;
                            OpenDocsVisibleCmd(type);
                        }
                        base.NotifyPropertyChanged(v => v.PropertyDocVisible);
                        break;

                    }
                case Enum_LayoutType.AERIALVIEW:
                    {
                        if (AerialViewVisible)
                        {
                            this._aerialViewVisible = false;
                            CloseDocsVisibleCmd(type);
                        }
                        else
                        {
                            this._aerialViewVisible = true;
                            OpenDocsVisibleCmd(type);
                        }
                        base.NotifyPropertyChanged(v => v.AerialViewVisible);
                        break;

                    }
            }
        }


        /// <summary>
        /// Both helpers only act on panes registered through AddLayouts.
        /// </summary>
        private void CloseDocsVisibleCmd(Enum_LayoutType type)
        {
            if (dictionary.ContainsKey(type))
            {
                dictionary[type].Hide(true);
            }
        }

        private void OpenDocsVisibleCmd(Enum_LayoutType type)
        {
            if (dictionary.ContainsKey(type))
            {
                dictionary[type].Show();
            }
        }
        #endregion

        #region UndoCmd
        /// <summary>
        /// Undo is blocked while the project runs and applies only when the current drawing is in
        /// edit-dragger mode. Afterwards the selection-changed event is raised again with the
        /// current selection, so listeners see the restored state.
        /// </summary>
        public void Undo()
        {
            if (CommonData.IsProjectRunning)
                return;
            if (CommonData.MCurrentDrawingHost.CurrentDrawing.Behavior is UserEditDragger)
            {
                CommonData.MCurrentDrawingHost.DrawingControl.Undo();
                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.RaiseSelectionChanged((Behavior.Default as UserEditDragger).Drawing.GetSelectedModule());
                }
            }
        }
        #endregion

        #region RedoCmd
        /// <summary>
        /// Same guards as Undo; after a redo only the resize box is redrawn.
        /// </summary>
        public void Redo()
        {
            if (CommonData.IsProjectRunning)
                return;
            if (CommonData.MCurrentDrawingHost.CurrentDrawing.Behavior is UserEditDragger)
            {
                CommonData.MCurrentDrawingHost.DrawingControl.Redo();

                if (Behavior.Default is UserEditDragger)
                {
                    (Behavior.Default as UserEditDragger).Drawing.UpdateResizeBox();
                }

            }
        }

        #endregion

        #region Set Template 屏幕模板设置
        /// <summary>
        /// Applies a screen template chosen in a modal dialog. The page size is the template size
        /// divided by its density; for example 1080 by 1920 at density 3 gives 360 by 640. Here the
        /// rulers take the unscaled size. A non-PC device shows the mobile icon on the page and PC
        /// hides it.
        /// </summary>
        public void SetTemplate()
        {
            wnd_resTemplate wnd = new wnd_resTemplate();
            wnd.Owner = Application.Current.MainWindow;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (wnd.ShowDialog().Value)
            {
                if (wnd.ApplyMode == Enum_TemplateApplyMode.ApplyCurrentPage)
                {
                    this._canvasWidth = (int)(wnd.SelectedTemplate.MWidth/wnd.SelectedTemplate.Density);
                    this._canvasHeight = (int)( wnd.SelectedTemplate.MHeight / wnd.SelectedTemplate.Density);

                    CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageHeight = this._canvasHeight;
                    CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageWidth = this._canvasWidth;
                    CommonData.MCurrentDrawingHost.HRuler.Width = _canvasWidth ;
                    CommonData.MCurrentDrawingHost.VRuler.Width = _canvasHeight;
                    CommonData.MCurrentDrawingHost.HRuler.InitWidth = this._canvasWidth;
                    CommonData.MCurrentDrawingHost.VRuler.InitHeight = _canvasHeight;
                    CommonData.CanvasHeight = _canvasHeight;
                    CommonData.CanvasWidth = this._canvasWidth;

                    CommonData.DeviceIdom = wnd.SelectedTemplate.DeviceIdom;

                    CommonData.MCurrentDrawingHost.DrawingControl.DeviceIdom = wnd.SelectedTemplate.DeviceIdom;

                    // Raises selection-changed again with the figures already selected, after the
                    // page size and device have changed.
                    CommonData.MCurrentDrawingHost.CurrentDrawing.RaiseSelectionChanged(CommonData.MCurrentDrawingHost.CurrentDrawing.GetSelectedFigures());
                    if (wnd.SelectedTemplate.DeviceIdom != Enum_DeviceIdom.PC)
                    {
                        CommonData.MCurrentDrawingHost.ShowMobileIcon();
                    }
                    else
                    {
                        CommonData.MCurrentDrawingHost.HideMobileIcon();
                    }
                }
                else if (wnd.ApplyMode == Enum_TemplateApplyMode.ApplyAllPage)
                {
                    // In all-pages mode, each page whose content is a DrawingHost gets the same
                    // size and device. The CommonData canvas values are rewritten with identical
                    // numbers on every pass, and only the current page has its selection event
                    // raised again.
                    foreach (LayoutDocument item in ListDoc)
                    {
                        DrawingHost drawingHost = item.Content as DrawingHost;

                        if (drawingHost != null)
                        {
                            this._canvasWidth = (int)(wnd.SelectedTemplate.MWidth / wnd.SelectedTemplate.Density);
                            this._canvasHeight = (int)(wnd.SelectedTemplate.MHeight / wnd.SelectedTemplate.Density);
                            drawingHost.DrawingControl.DisplayPageHeight = _canvasHeight;
                            drawingHost.DrawingControl.DisplayPageWidth = this._canvasWidth;
                            drawingHost.HRuler.Width = _canvasWidth;
                            drawingHost.VRuler.Width = _canvasHeight;
                            drawingHost.HRuler.InitWidth = this._canvasWidth;
                            drawingHost.VRuler.InitHeight = _canvasHeight;
                            CommonData.CanvasHeight = _canvasHeight;
                            CommonData.CanvasWidth = this._canvasWidth;
                            CommonData.DeviceIdom = wnd.SelectedTemplate.DeviceIdom;
                            drawingHost.DrawingControl.DeviceIdom = wnd.SelectedTemplate.DeviceIdom;

                            if (drawingHost == CommonData.MCurrentDrawingHost)
                            {
                                CommonData.MCurrentDrawingHost.CurrentDrawing.RaiseSelectionChanged(CommonData.MCurrentDrawingHost.CurrentDrawing.GetSelectedFigures());
                            }

                            if (wnd.SelectedTemplate.DeviceIdom != Enum_DeviceIdom.PC)
                            {
                                drawingHost.ShowMobileIcon();
                            }
                            else
                            {
                                drawingHost.HideMobileIcon();
                            }
                        }


                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 同步到手机
        /// </summary>
        public void SyncToMobile()
        {
            // CreateProjectData runs first, so CommonData.UpgradeData holds the current project
            // bytes before the send dialog opens.
            CreateProjectData();
            wnd_sendToMobile wnd = new wnd_sendToMobile();
            wnd.Owner = Application.Current.MainWindow;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wnd.ShowDialog();
        }

        /// <summary>
        /// 替换IP
        /// </summary>
        public void ReplaceIp()
        {
            bool isReplace = false;
            // Maps each page's position in ListDoc to its title, hidden pages included, so an
            // index chosen in the dialog addresses ListDoc directly.
            Dictionary<int, string> keyValuePairs = new Dictionary<int, string>();
            int count = 0;

            foreach (var item in ListDoc)
            {
                keyValuePairs.Add(count, item.Title);
                count++;
            }
            wnd_replaceIp wnd = new wnd_replaceIp(keyValuePairs);
            wnd.Owner = Application.Current.MainWindow;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;


            if (wnd.ShowDialog().Value)
            {
                var replaceCount = 0;
                // The dialog adds its all-pages entry to keyValuePairs after the pages, so Count - 1
                // is that entry and replaces on every visible page. A page's index replaces on that
                // single page, even if it is hidden.
                if (wnd.ReplacePageIndex >= keyValuePairs.Count - 1)
                {
                    foreach (var item in ListDoc)
                    {
                        if (!item.IsVisible)
                        {
                            continue;
                        }
                        isReplace = ReplaceWork(item, wnd);
                        if (isReplace)
                        {
                            replaceCount++;

                        }
                    }
                }
                else
                {
                    isReplace = ReplaceWork(ListDoc[wnd.ReplacePageIndex], wnd);
                    if (isReplace)
                    {
                        replaceCount++;

                    }
                }

                PopupWindow popupWindow = new PopupWindow();
                popupWindow.Owner = Application.Current.MainWindow;
                // NeedSave is set only when at least one page changed. The result message comes
                // from the ReplacePageMsg or NotReplacePageMsg application resources.
                if (replaceCount > 0)
                {
                    NeedSave = true;
                    popupWindow.ShowMessage(Application.Current.TryFindResource("ReplacePageMsg").ToString(), EnumButtonStyle.OK, EnumWndMessageType.OK);
                }
                else
                {
                    popupWindow.ShowMessage(Application.Current.TryFindResource("NotReplacePageMsg").ToString(), EnumButtonStyle.OK, EnumWndMessageType.WARNING);
                }
            }
        }

        /// <summary>
        /// Replaces one page's addresses and returns true if anything changed. Matching is an exact
        /// string comparison against the dialog's search address. The code covers a DSP control's
        /// own IPAddr, the command lists of plain, jump-page and check buttons, and a check
        /// button's SystemCmd.
        /// </summary>
        private static bool ReplaceWork(LayoutDocument item, wnd_replaceIp wnd)
        {
            bool isReplace = false;
            DrawingHost drawingHost = item.Content as DrawingHost;
            foreach (UIElement child in drawingHost.DrawingControl.Children)
            {
                // A container's content (LED, mixer or matrix button) holds the address.
                UIElement uiElement = child is UsCtrlContainer ? (child as UsCtrlContainer).Content as UIElement : child;
                if (uiElement is IDSPUserBase)
                {
                    IDSPUserBase dspUserBase = uiElement as IDSPUserBase;
                    if (dspUserBase.IPAddr != null && dspUserBase.IPAddr.Equals(wnd.SearchIP.ToString()))
                    {
                        dspUserBase.IPAddr = wnd.ReplaceIP.ToString();
                        isReplace = true;
                    }
                }

                // Button types are checked in addition to the DSP check above, so a control that
                // matches both has both of its addresses replaced.
                if (uiElement is UserButton)
                {
                    UserButton btn = uiElement as UserButton;
                    // ToList takes the matches before any are rewritten; each rewritten command
                    // counts as a change.
                    var replaceCmd = btn.ListCmd.Where(c => c.IPAddr == wnd.SearchIP.ToString()).ToList();
                    foreach (var cmd in replaceCmd)
                    {
                        cmd.IPAddr = wnd.ReplaceIP.ToString();
                        isReplace = true;
                    }

                }
                else if (uiElement is UserJumpPageButton)
                {
                    UserJumpPageButton btn = uiElement as UserJumpPageButton;
                    var replaceCmd = btn.ListCmd.Where(c => c.IPAddr == wnd.SearchIP.ToString()).ToList();
                    foreach (var cmd in replaceCmd)
                    {
                        cmd.IPAddr = wnd.ReplaceIP.ToString();
                        isReplace = true;
                    }
                }
                else if (uiElement is UserCheckButton)
                {
                    UserCheckButton btn = uiElement as UserCheckButton;
                    var replaceCmd = btn.ListCmd.Where(c => c.IPAddr == wnd.SearchIP.ToString()).ToList();
                    foreach (var cmd in replaceCmd)
                    {
                        cmd.IPAddr = wnd.ReplaceIP.ToString();
                        isReplace = true;
                    }

                    if (btn.SystemCmd.IPAddr == wnd.SearchIP.ToString())
                    {
                        btn.SystemCmd.IPAddr = wnd.ReplaceIP.ToString();
                        isReplace = true;
                    }

                }
            }
            return isReplace;
        }

        /// <summary>
        /// Builds the same JSON that saving produces, but compresses it with CompressUtf8 and
        /// stores the UTF-8 bytes in CommonData.UpgradeData rather than writing a file.
        /// </summary>
        private void CreateProjectData()
        {
            ProjectJson projectJson = new ProjectJson();

            string jsonData = ZipHelper.CompressUtf8(SaveDataToJson(ref projectJson));
            CommonData.UpgradeData = System.Text.Encoding.UTF8.GetBytes(jsonData);
        }

        #region ScreenDesign

        #region Enabled

        /// <summary>
        /// The first pane registered for a layout type wins; later registrations for the same type
        /// are ignored.
        /// </summary>
        public void AddLayouts(Enum_LayoutType layoutType, LayoutAnchorable layout)
        {
            if (!dictionary.ContainsKey(layoutType))
            {
                this.dictionary.Add(layoutType, layout);
            }
        }
        #endregion

        #region 添加画布
        /// <summary>
        /// Names a new page with the smallest number from 1 to _docIndex that no existing page
        /// uses, or _docIndex + 1 when all are taken. Example: pages 1 and 3 with _docIndex 2 give
        /// 2; pages 1 and 2 give 3.
        /// </summary>
        private void AddSystemDiagrams()
        {
            bool isMatch = false;
            string defaultTitle = "";
            for (int i = 1; i <= _docIndex; i++)
            {
                isMatch = false;
                defaultTitle = "" + i.ToString();
                for (int j = 0; j < ListDoc.Count; j++)
                {
                    if (ListDoc[j].Title == defaultTitle)
                    {
                        isMatch = true;
                        break;
                    }
                }
                if (!isMatch)
                {
                    AddSystemDiagramDoc(defaultTitle);
                    return;
                }
            }

            _docIndex++;
            defaultTitle = "" + _docIndex.ToString();

            AddSystemDiagramDoc(defaultTitle);

        }
        /// <summary>
        /// Creates the page with a new DEVICE DrawingHost and a new id from Lib.NewGuid16. Its
        /// Index is the count before adding, so a new page is last in save order. Its events are
        /// wired before it joins the pane. It also adds a layer entry: one root, one child, and one
        /// child under that. The document is returned so OpenProject can fill in size and controls.
        /// </summary>
        public LayoutDocument AddSystemDiagramDoc(string title)
        {
            LayoutDocument layoutDoc = new LayoutDocument();
            layoutDoc.Title = title;
            layoutDoc.CanClose = true;
            DrawingHost drawingHost = new DrawingHost(Enum_ComponentType.DEVICE, Lib.NewGuid16());
            layoutDoc.Content = drawingHost;
            layoutDoc.Index = ListDoc.Count;
            SetContentEvents(layoutDoc);
            ListDoc.Add(layoutDoc);
            drawingHost.Title = title;
            DocPane.Children.Add(layoutDoc);

            PageLayerMenu pageLayerMenu = new PageLayerMenu();
            pageLayerMenu.Name = title;
            PageLayerMenu groupMenu = new PageLayerMenu();
            groupMenu.Name = "分组";
            pageLayerMenu.Menus.Add(groupMenu);
            PageLayerMenu controlMenu = new PageLayerMenu();
            controlMenu.Name = "控件";
            groupMenu.Menus.Add(controlMenu);
            this._LayerPages.Add(pageLayerMenu);
            // Keeps the title search bound equal to the page count after every add.
            _docIndex = ListDoc.Count;

            return layoutDoc;
        }


        /// <summary>
        /// Marks the document as a SYSTEM layout, requires confirmation before closing, and hooks
        /// activation, close and float events.
        /// </summary>
        private void SetContentEvents(LayoutDocument layoutDoc)
        {
            layoutDoc.LayoutType = Enum_LayoutType.SYSTEM;
            layoutDoc.IsActiveChanged += new EventHandler(contentDocument_IsActiveChanged);
            layoutDoc.IsCloseConfirm = true;
            layoutDoc.Closed += LayoutDoc_Closed;
            layoutDoc.Floated += LayoutDoc_Floated;
        }

        /// <summary>
        /// A floated page is given the last index. Docked pages are renumbered in pane order by
        /// DockingManager_ActiveContentChanged.
        /// </summary>
        private void LayoutDoc_Floated(object sender, EventArgs e)
        {
            var docs = sender as LayoutDocument;
            if (docs != null)
            {
                docs.Index = ListDoc.Count - 1;
            }
        }

        /// <summary>
        /// The page's DrawingHost is disposed before the document leaves ListDoc, so a closed page
        /// is neither saved nor walked again.
        /// </summary>
        private void LayoutDoc_Closed(object sender, EventArgs e)
        {
            LayoutDocument layoutDoc = sender as LayoutDocument;
            //关闭文档前释放资源
            if (layoutDoc != null)
            {
                (layoutDoc.Content as DrawingHost).Dispose();
            }

            ListDoc.Remove(layoutDoc);
        }

        /// <summary>
        /// Runs only when a page becomes active, and returns early when that page's host is already
        /// current. SetCurrentDrawingHost redirects every command in this class to the new page.
        /// Its drawing properties are then shown and the undo/redo state is refreshed.
        /// </summary>
        private void contentDocument_IsActiveChanged(object sender, EventArgs e)
        {
            LayoutDocument layoutDoc = sender as LayoutDocument;
            if (layoutDoc != null)
            {
                DrawingHost drawingHost = layoutDoc.Content as DrawingHost;
                if (layoutDoc.IsActive)
                {
        
                    if (CommonData.MCurrentDrawingHost != null && CommonData.MCurrentDrawingHost.ID == drawingHost.ID )
                    {
                        return;
                    }
                    CommonData.SetCurrentDrawingHost(drawingHost);
                    if (drawingHost.DrawingControl.Drawing != null)
                    {
                        drawingHost.DrawingControl.Drawing.RaiseShowDrawingProperty();
                    }
                    UpdateRedoUndo();
                }
            }
        }
        #endregion

        #endregion

        #region File Command

        /// <summary>
        /// The event's sender is treated as the project data and parsed from its ToString. Unlike
        /// LoadFile, this path leaves SavedPath as it was on success.
        /// </summary>
        private async void MsgManager_DocOpened(object sender, EventArgs e)
        {
            await OpenProjectAsync(sender);
        }

        private void FileOpen()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            // The filter is built from the UserFile resource and ConfigHelper.UserFileExt. The
            // later extension check is an exact, case-sensitive string comparison.
            openFileDialog.Filter = Application.Current.TryFindResource("UserFile").ToString() + ConfigHelper.UserFileExt + "|" + "*." + ConfigHelper.UserFileExt;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var fileExtension = System.IO.Path.GetExtension(openFileDialog.FileName);
                if (fileExtension != "." + ConfigHelper.UserFileExt)
                {
                    System.Windows.MessageBox.Show(Application.Current.TryFindResource("FileNameType").ToString());
                }
                else
                {
                    LoadFile(openFileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// A missing file returns silently. Text recognised as Base64 by Lib.IsBase64 is
        /// decompressed first, so both compressed and plain JSON files load. SavedPath and NeedSave
        /// change only after the open succeeds.
        /// </summary>
        private async void LoadFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }
            string jsonData = File.ReadAllText(fileName);
            if (Lib.IsBase64(jsonData))
            {
                try
                {
                    jsonData = ZipHelper.Decompress(jsonData);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    return;
                }
            }
            bool isOpened = await OpenProjectAsync(jsonData);
            if (isOpened)
            {
                SavedPath = fileName;
                NeedSave = false;
            }
        }

        #region 保存 FileSave
        /// <summary>
        /// Opens the project only after any pending changes are resolved. YES saves through the
        /// Save As dialog and NO discards. CANCEL or a YES whose save does not go through returns
        /// false and leaves SavedPath as it was; a project that fails to load returns false and
        /// clears it.
        /// </summary>
        private async Task<bool> OpenProjectAsync(object sender)
        {
            bool canOpen = true;
            // The prompt and rebuild run on the dispatcher at Render priority. The awaited
            // operation completes only after the delegate has finished, so canOpen holds its final
            // value when it is returned.
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (NeedSave)
                {
                    PopupWindow popWnd = new PopupWindow();
                    string message = System.Windows.Application.Current.TryFindResource("ToSave").ToString();
                    EnumDialogResult result = popWnd.ShowMessage(message, EnumButtonStyle.YESORNO, EnumWndMessageType.QUESTION);
                    switch (result)
                    {
                        case (EnumDialogResult.YES):
                            {
                                // The open goes on only if the save went through, so a
                                // cancelled dialog keeps the current project.
                                canOpen = ExportProject();
                                break;
                            }
                        case (EnumDialogResult.NO):
                            {
                                break;
                            }
                        case (EnumDialogResult.CANCEL):
                            {
                                canOpen = false;
                                break;
                            }
                    }
                }
                if (canOpen)
                {
                    try
                    {
                        OpenProject(sender);
                    }
                    catch (Exception e)
                    {
                        System.Windows.MessageBox.Show(e.Message);
                        canOpen = false;
                        // The pages may be partly replaced, so a later save asks for a path
                        // rather than writing over the file last opened or saved.
                        SavedPath = null;
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Render);
            return canOpen;
        }

        /// <summary>
        /// The command form discards the result; FileSave returns it so callers can tell whether
        /// the save went through.
        /// </summary>
        private void DoSave()
        {
            SaveFile();
        }

        private void FileSaveAs()
        {
            ExportProject();
        }

        public bool FileSave()
        {
            return SaveFile();
        }

        /// <summary>
        /// Without a known path this becomes Save As; with one, it overwrites that file.
        /// </summary>
        private bool SaveFile()
        {
            if (string.IsNullOrEmpty(SavedPath))
            {
                return (ExportProject());
            }
            else
            {
                return SaveToJson(SavedPath);
            }
        }
        /// <summary>
        /// Returns false when the dialog is cancelled, when the extension differs (after showing a
        /// message), or when writing fails. A successful write also sets SavedPath through
        /// SaveToJson.
        /// </summary>
        private bool ExportProject()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = Application.Current.TryFindResource("UserFile").ToString() + ConfigHelper.UserFileExt + "|" + "*." + ConfigHelper.UserFileExt;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var fileExtension = System.IO.Path.GetExtension(saveFileDialog.FileName);
                if (fileExtension != "." + ConfigHelper.UserFileExt)
                {
                    System.Windows.MessageBox.Show(Application.Current.TryFindResource("FileNameType").ToString());
                    return false;
                }

                return SaveToJson(saveFileDialog.FileName);
            }
            return false;
        }

        /// <summary>
        /// The whole project is serialized, compressed and written with File.WriteAllText, which
        /// overwrites any existing file. SavedPath and NeedSave change only after the write
        /// succeeds; any exception is shown and reported as false.
        /// </summary>
        private bool SaveToJson(string jsonPath)
        {
            try
            {
                ProjectJson projectJson = new ProjectJson();
                string base64 = ZipHelper.Compress(SaveDataToJson(ref projectJson));
                File.WriteAllText(jsonPath, base64);

                SavedPath = jsonPath;
                NeedSave = false;
                return true;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                return false;
            }

        }

        /// <summary>
        /// Replaces the caller's ProjectJson through the ref parameter and also returns its JSON.
        /// Pages are written in Index order and hidden documents are skipped. Null values are left
        /// out of the output.
        /// </summary>
        private string SaveDataToJson(ref ProjectJson projectJson)
        {
            string jsonData = string.Empty;
            projectJson = new ProjectJson();
            List<LayoutDocument> collection = ListDoc.OrderBy(c => c.Index).ToList();
            foreach (var item in collection)
            {
                if (!item.IsVisible)
                    continue;
                //content data
                DrawingControlsData drawingControls = new DrawingControlsData();
                drawingControls.PageTitle = item.Title;
                drawingControls.DocIndex = item.Index;
                DrawingHost drawingHost = item.Content as DrawingHost;
                // The background brush is stored as serialized, and OpenProject turns its string
                // form back into a Brush with BrushConverter.
                drawingControls.Background = drawingHost.DrawingControl.Bkground;
                projectJson.ListDocs.Add(drawingControls);

                //documnet data
                drawingControls.Width = drawingHost.DrawingControl.DisplayPageWidth;
                drawingControls.Height = drawingHost.DrawingControl.DisplayPageHeight;
                drawingControls.ScreenScale = drawingHost.DrawingControl.ScreenScale;
                drawingControls.DeviceIdom = (int)drawingHost.DrawingControl.DeviceIdom;
                drawingControls.DocIndex = item.Index;
                // Only Control children are kept. For a container, the inner control is saved, so
                // the container's ZIndex is first copied onto it; LoadDataFromJson reads it back
                // to restore the stacking order.
                foreach (UIElement controls in drawingHost.DrawingControl.Children)
                {
                    if (controls is UsCtrlContainer)
                    {
                        UsCtrlContainer usCtrlContainer = controls as UsCtrlContainer;
                        if (usCtrlContainer != null)
                        {
                            var ctrl = usCtrlContainer.Content;
                            if (ctrl is IUserBase)
                            {
                                (ctrl as IUserBase).ZIndex = usCtrlContainer.ZIndex;
                            }
                            drawingControls.ListControls.Add(ctrl as System.Windows.Controls.Control);
                        }
                    }
                    else if (controls is System.Windows.Controls.Control)
                    {
                        drawingControls.ListControls.Add(controls as System.Windows.Controls.Control);
                    }
                }
            }
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;

            jsonData = JsonConvert.SerializeObject(projectJson, settings);
            return jsonData;
        }
        #endregion

        #region 加载 LoadFile

        /// <summary>
        /// Rebuilds the pages from project JSON: the pane, ListDoc, layer menus and the shared DSP
        /// parameter map are all cleared first. Each ListDocs entry then becomes a page through
        /// AddSystemDiagramDoc, so pages get events and Indexes in file order. JObject.Parse throws
        /// on malformed text, which OpenProjectAsync catches.
        /// </summary>
        private void OpenProject(object jsonData)
        {
            if (jsonData == null)
            {
                return;
            }
            JObject jObject = JObject.Parse(jsonData.ToString());
            if (jObject == null)
            {
                return;
            }
            DocPane.Children.Clear();
            ListDoc.Clear();
            this._LayerPages.Clear();
            // Cleared so CreateDspGlobalParam builds fresh shared parameters for the loaded
            // controls.
            CommonData.DicDSPModuleParam.Clear();
            var docs = jObject["ListDocs"].Select(p => p);
            foreach (var doc in docs)
            {
                // A missing page title becomes an empty string.
                var document = AddSystemDiagramDoc(doc["PageTitle"] == null ? "" : doc["PageTitle"].ToString());
                var ctrls = doc["ListControls"].Select(c => c);
                DrawingHost drawingHost = document.Content as DrawingHost;
                // A missing Width or Height keeps the host's default size. The rulers take the
                // unscaled page size, as in SetTemplate.
                if (doc["Width"] != null)
                {
                    drawingHost.DrawingControl.DisplayPageWidth = double.Parse(doc["Width"].ToString());
                    drawingHost.HRuler.Width = drawingHost.DrawingControl.DisplayPageWidth;
                }
                if (doc["Height"] != null)
                {
                    drawingHost.DrawingControl.DisplayPageHeight = double.Parse(doc["Height"].ToString());
                    drawingHost.VRuler.Width = drawingHost.DrawingControl.DisplayPageHeight;
                }
                if (doc["DeviceIdom"] != null)
                {
                    drawingHost.DrawingControl.DeviceIdom = (Enum_DeviceIdom)(int.Parse(doc["DeviceIdom"].ToString()));
                    if (drawingHost.DrawingControl.DeviceIdom != Enum_DeviceIdom.PC)
                    {
                        drawingHost.ShowMobileIcon();
                    }
                    else
                    {
                        drawingHost.HideMobileIcon();
                    }
                }

                // A page without a stored scale falls back to Enum_ScreenScale.ONE.
                if (doc["ScreenScale"] != null)
                {
                    drawingHost.DrawingControl.ScreenScale = (Enum_ScreenScale)(int.Parse(doc["ScreenScale"].ToString()));
                }
                else 
                {
                    drawingHost.DrawingControl.ScreenScale = Enum_ScreenScale.ONE;
                }
                if (doc["Background"] != null && !string.IsNullOrEmpty(doc["Background"].ToString()))
                {
                    BrushConverter brushConverter = new BrushConverter();
                    drawingHost.DrawingControl.Bkground = (Brush)brushConverter.ConvertFromString(doc["Background"].ToString());
                }
                LoadDataFromJson(ctrls, drawingHost, docs);
            }
        }


        #region sync task
        /// <summary>
        /// Recreates each saved control on a page. The type is looked up by name in the first
        /// loaded assembly whose name contains UserEdit.Controls. Controls go either through the
        /// module path or into a UsCtrlContainer, and the page's undo history is cleared at the
        /// end.
        /// </summary>
        private void LoadDataFromJson(IEnumerable<JToken> ctrls, DrawingHost drawingHost, IEnumerable<JToken> docs)
        {
            if (ctrls == null) return;
            foreach (var jToken in ctrls)
            {
                string type = jToken["TypeName"].ToString();
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name.Contains("UserEdit.Controls"));
                Type controlType = assembly.GetType(type);

                if (controlType == null)
                {
                    // A control of an unknown type is skipped; the rest of the page still loads.
                    continue;
                }

                bool isSetBgImg = false;
                bool isSetCheckedBgImg = false;
                bool isSetThumbBgImg = false;
                // A brush value whose JSON mentions Image is blanked so the deserializer sees an
                // empty value there. A flag records that the brush must be set afterwards from the
                // control's own image property.
                if (jToken["BgColor"] != null)
                {
                    if (jToken["BgColor"].ToString().Contains("Image"))
                    {
                        jToken["BgColor"] = "";
                        isSetBgImg = true;
                    }
                }
                if (jToken["Resize"] != null && jToken["Resize"]["Color"] != null)
                {
                    if (jToken["Resize"]["Color"].ToString().Contains("Image"))
                    {
                        jToken["Resize"]["Color"] = "";
                        isSetBgImg = true;
                    }
                }
                // ToString of an object token is its whole JSON text, so this matches when Image
                // appears anywhere inside it and then replaces the whole value with an empty
                // string.
                if (jToken["CheckedBackground"] != null)
                {
                    if (jToken["CheckedBackground"].ToString().Contains("Image"))
                    {
                        jToken["CheckedBackground"] = "";
                        isSetCheckedBgImg = true;
                    }
                }
                if (jToken["CheckedBackground"] is JObject && jToken["CheckedBackground"]["Color"] != null)
                {
                    if (jToken["CheckedBackground"]["Color"].ToString().Contains("Image"))
                    {
                        jToken["CheckedBackground"]["Color"] = "";
                        isSetCheckedBgImg = true;
                    }
                }
                if (jToken["ThumbBackGroud"] != null && jToken["ThumbBackGroud"]["Color"] != null)
                {
                    if (jToken["ThumbBackGroud"]["Color"].ToString().Contains("Image"))
                    {
                        jToken["ThumbBackGroud"]["Color"] = "";
                        isSetThumbBgImg = true;
                    }
                }

                // Deserialized with the runtime type found above, so every property in the token
                // is applied to that class.
                object ctrl = JsonConvert.DeserializeObject(jToken.ToString(), controlType);
                if (ctrl == null)
                {
                    // A null result is skipped too.
                    continue;
                }

                // Restores the blanked brushes from the images the controls now hold, each only
                // for the control kinds that have that property.
                if (ctrl is ControlBase && isSetBgImg)
                {
                    (ctrl as ControlBase).BgColor = (ctrl as ControlBase).BgImage.BushImage;
                }
                if (isSetCheckedBgImg)
                {
                    UserCheckButton checkButton = ctrl as UserCheckButton;
                    if (checkButton != null)
                    {
                        checkButton.CheckedBackground = checkButton.CheckedBackground;
                        checkButton.CheckedBackground = checkButton.CheckedBgImage.BushImage;
                    }
                }
                if (isSetThumbBgImg && ctrl is UserChan)
                {
                    (ctrl as UserChan).ThumbBackGroud = (ctrl as UserChan).ThumbBackGroudImage.BushImage;
                }
                if (isSetThumbBgImg && ctrl is UserMixerGain)
                {
                    (ctrl as UserMixerGain).ThumbBackGroud = (ctrl as UserMixerGain).ThumbBackGroudImage.BushImage;
                }

                // Called for each control before Drawing is used below. A page with no controls
                // never reaches it, and the clear at the end checks Drawing for null.
                drawingHost.DrawingControl.InitDrawing(true);
                // Module controls initialise against the drawing and are placed through
                // AutoCreateModuleControl, with a menu whose Source is the type name.
                if (ctrl is ModuleControlBase)
                {
                    ModuleControlBase moduleControlBase = ctrl as ModuleControlBase;
                    moduleControlBase.InitData(drawingHost.DrawingControl.Drawing);
                    ComponentMenu controlMenu = new ComponentMenu();
                    controlMenu.Source = type;
                    controlMenu.USType = Enum_ComponentType.DEVICE;

                    drawingHost.DrawingControl.AutoCreateModuleControl(moduleControlBase, controlMenu, string.Empty);
                }
                else if (ctrl is IUserBase)
                {
                    IUserBase userBase = ctrl as IUserBase;

                    // Other user controls are wrapped in a container 2 units larger in each
                    // direction. The container starts disabled to match edit mode and takes the
                    // ZIndex stored on the inner control.
                    UsCtrlContainer container = new UsCtrlContainer();
                    container.Content = ctrl;

                    container.Pt_X = userBase.Pt_X;
                    container.Pt_Y = userBase.Pt_Y;
                    container.MWidth = userBase.MWidth + 2;
                    container.MHeight = userBase.MHeight + 2;
                    container.IsEnabled = false;
                    container.ZIndex = userBase.ZIndex;

                    if (ctrl is IDSPUserBase)
                    {
                        IDSPUserBase dspUserBase = (IDSPUserBase)ctrl;
                        container.ModuleID = dspUserBase.ModuelID;
                        container.IPAddr = dspUserBase.IPAddr;
                        container.DSPModuleType = dspUserBase.DSPModuleType;

                        // Corner toggles on a Mixer become MixerButton when both indexes are above
                        // zero, otherwise MixerMuteButton. Example: InIndex 2 with OutIndex 0
                        // gives a mute button. Other DSP types get ToggleButton.
                        if (ctrl is CornerToogleButton || ctrl is EditCornerToggleButton)
                        {
                            switch (dspUserBase.DSPModuleType)
                            {
                                case Enum_DSPModuleType.Mixer:
                                    {
                                        if (dspUserBase.InIndex > 0 && dspUserBase.OutIndex > 0)
                                        {
                                            container.UsType = Enum_UsType.MixerButton;
                                        }
                                        else
                                        {
                                            container.UsType = Enum_UsType.MixerMuteButton;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        container.UsType = Enum_UsType.ToggleButton;
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // Container kinds for the other DSP controls follow the class; one
                            // that matches none keeps the container's default UsType.
                            if (ctrl is SliderExt)
                            {
                                container.UsType = Enum_UsType.Slider;
                            }
                            else if (ctrl is TextBoxExt)
                            {
                                container.UsType = Enum_UsType.TextBox;
                            }
                            else if (ctrl is Meter)
                            {
                                container.UsType = Enum_UsType.Meter;
                            }
                            else if (ctrl is ValueLED)
                            {
                                container.UsType = Enum_UsType.LED;
                            }
                            else if (ctrl is StepButton)
                            {
                                container.UsType = Enum_UsType.StepButton;
                            }
                        }
                        // Binds the control to the parameter set shared by every control with the
                        // same module ID.
                        CreateDspGlobalParam(dspUserBase);
                    }
                    else
                    {
                        // Non-DSP controls get a kind only if they are labels or preset buttons.
                        if (ctrl is LabelExt)
                        {
                            container.UsType = Enum_UsType.Label;
                        }
                        else if (ctrl is PresetButton)
                        {
                            container.UsType = Enum_UsType.PresetButton;
                        }
                    }
                    Actions.Add(drawingHost.DrawingControl.Drawing, container);
                }
            }
            if (drawingHost.DrawingControl.Drawing != null)
            {
                // Clearing the history means undo cannot step back through the load itself.
                drawingHost.DrawingControl.Drawing.ActionManager.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Controls with an empty module ID are skipped. The first control with a given ID creates
        /// its DSPModuleParam and binds to the result of InitParam; later controls with that ID
        /// bind to the entry stored under the same ID. Mixer and Router pass a different last
        /// argument to InitParam from all other types. A null result stores nothing, so the next
        /// control with that ID tries again.
        /// </summary>
        private void CreateDspGlobalParam(IDSPUserBase dspUserBase)
        {
            if (!string.IsNullOrEmpty(dspUserBase.ModuelID))
            {
                if (!CommonData.DicDSPModuleParam.ContainsKey(dspUserBase.ModuelID))
                {
                    //新建InitPage对应的数据模型
                    DSPModuleParam dspParam = new DSPModuleParam();
                    // A null or malformed address leaves DevIP null.
                    System.Net.IPAddress devIP;
                    System.Net.IPAddress.TryParse(dspUserBase.IPAddr, out devIP);
                    dspParam.DevIP = devIP;
                    BaseParam bp;
                    switch (dspUserBase.DSPModuleType)
                    {
                        case Enum_DSPModuleType.Mixer:
                        case Enum_DSPModuleType.Router:
                            bp = dspParam.InitParam(dspUserBase.DSPModuleType, dspUserBase.ModuelID, 0, "0");
                            break;
                        default:
                            bp = dspParam.InitParam(dspUserBase.DSPModuleType, dspUserBase.ModuelID, 0, "1");
                            break;
                    }
                    if (bp != null)
                    {
                        dspParam.InitNotifyValue();
                        dspUserBase.BindData(bp);
                        CommonData.DicDSPModuleParam.Add(dspUserBase.ModuelID, dspParam);
                    }
                }
                else
                {
                    dspUserBase.BindData(CommonData.DicDSPModuleParam[dspUserBase.ModuelID].DicDSPParams[dspUserBase.ModuelID]);
                }
            }
        }

        #endregion

        #endregion

        #region Close

        /// <summary>
        /// Removes the four subscriptions made in InitEvents.
        /// </summary>
        public void Dispose()
        {
            OnUnInitEvents();
        }
        #endregion

        #region Layout event

        /// <summary>
        /// Call after DocPane is assigned, so page order changes renumber the documents.
        /// </summary>
        internal void SubscribeLayoutChanged() 
        {
            DocPane.ChildrenTreeChanged += DockingManager_ActiveContentChanged;
        }
        /// <summary>
        /// Numbers docked LayoutDocuments 0, 1, 2 and so on in pane order; other contents are
        /// skipped without using a number. Example: pane order B then A gives B 0 and A 1, so
        /// dragging tabs changes the save order.
        /// </summary>
        private void DockingManager_ActiveContentChanged(object sender, ChildrenTreeChangedEventArgs e)
        {
            int i = 0;
            foreach (LayoutContent item in DocPane.Children)
            {
                var doc = item as LayoutDocument;
                if (doc != null)
                {
                    doc.Index = i;
                    i++;
                }
            }
        }

        #endregion
    }
}
