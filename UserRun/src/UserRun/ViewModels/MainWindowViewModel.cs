namespace UserRun.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using quadaNix.Common;
    using quadaNix.Config;
    using quadaNix.GFigure;
    using quadaNix.GFigure.Controls;
    using quadaNix.GFigure.Models;
    using quadaNix.GFigure.Models.DSP;
    using quadaNix.Protocol;
    using quadaNix.Protocol.DataStructs;
    using quadaNix.Theme.CDock.Layout;
    using quadaNix.Theme.Converters;
    using global::UserRun.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SimpleMvvmToolkit;

    /// <summary>
    /// The main window view model.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase<MainWindowViewModel>
    {
        /// <summary>
        /// The main view info.
        /// </summary>
        private Dictionary<Enum_LayoutType, LayoutAnchorable> layouts;

        /// <summary>
        /// The list document.
        /// </summary>
        public List<LayoutDocument> ListDoc;

        /// <summary>
        /// The document pane.
        /// </summary>
        public LayoutDocumentPane DocPane;

        /// <summary>
        /// The gain context menu.
        /// </summary>
        private ContextMenu menuGains = new ContextMenu();

        /// <summary>
        /// The current gain context view.
        /// </summary>
        private EditCornerToggleButton currentGainContextView;

        /// <summary>
        /// 暂存values
        /// </summary>
        private object backUpValue = null;

        /// <summary>
        /// 粘贴菜单
        /// </summary>
        private MenuItem PasteMenu = new MenuItem();

        /// <summary>
        /// The mask is indeterminate.
        /// </summary>
        private bool maskIsIndeterminate = true;

        /// <summary>
        /// The mask visibility.
        /// </summary>
        private System.Windows.Visibility maskVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// The device list.
        /// </summary>
        private ObservableCollection<Device> deviceList = new ObservableCollection<Device>();

        /// <summary>
        /// 逻辑设备列表
        /// </summary>
        private Dictionary<IPAddress, bool> iPAddrs = new Dictionary<IPAddress, bool>();

        /// <summary>
        /// 场景列表
        /// </summary>
        private Dictionary<IPAddress, int> iPSence = new Dictionary<IPAddress, int>();

        /// <summary>
        /// 设备列表
        /// </summary>
        private List<IPAddress> deviceListTemp = new List<IPAddress>();

        /// <summary>
        /// The meter dispathch.
        /// </summary>
        private Dictionary<string, quadaNix.GFigure.Models.IMeterReciver> dicMeterDispathch = new Dictionary<string, quadaNix.GFigure.Models.IMeterReciver>();

        /// <summary>
        /// The timer.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// The preset combbox info.
        /// </summary>
        private List<UserComboBox> comboBoxList = new List<UserComboBox>();

        /// <summary>
        /// The microphone list.
        /// </summary>
        private List<UserMicrophone> micList = new List<UserMicrophone>();

        /// <summary>
        /// The device info.
        /// </summary>
        private List<UserDeviceStatus> deviceInfo = new List<UserDeviceStatus>();

        /// <summary>
        /// The mix button current.
        /// </summary>
        private UserMixerButton mixButtonCurrent = null;

        /// <summary>
        /// The mix btns.
        /// </summary>
        private List<UserMixerButton> mixBtns = new List<UserMixerButton>();

        /// <summary>
        /// The input source info.
        /// </summary>
        private List<ChanInput> inputChans = new List<ChanInput>();

        /// <summary>
        /// The output source.
        /// </summary>
        private List<ChanOutput> outputChans = new List<ChanOutput>();

        /// <summary>
        /// 所有CHANBASE   用于MAIN---》group的交互
        /// </summary>
        private List<UserChan> chanlist = new List<UserChan>();

        /// <summary>
        /// The drawing control lock.
        /// </summary>
        private object lockDrawingControl = new object();

        /// <summary>
        /// Gets or sets MaskIsIndeterminate.
        /// </summary>
        public bool MaskIsIndeterminate
        {
            get
            {
                return this.maskIsIndeterminate;
            }

            set
            {
                this.maskIsIndeterminate = value;
                // Passing a lambda lets the toolkit take the property name from the expression, so
                // bindings and the name stay in step when the property is renamed.
                this.NotifyPropertyChanged(m => m.MaskIsIndeterminate);
            }
        }

        /// <summary>
        /// Gets or sets MaskVisibility.
        /// </summary>
        public System.Windows.Visibility MaskVisibility
        {
            get
            {
                return this.maskVisibility;
            }

            set
            {
                this.maskVisibility = value;
                // The busy indicator runs only while the mask is shown: Visible sets
                // MaskIsIndeterminate to true, and Collapsed or Hidden set it to false. That
                // property raises its own change notice before MaskVisibility raises its notice.
                if (value == System.Windows.Visibility.Visible)
                {
                    this.MaskIsIndeterminate = true;
                }
                else
                {
                    this.MaskIsIndeterminate = false;
                }

                this.NotifyPropertyChanged(m => m.MaskVisibility);
            }
        }

        /// <summary>
        /// Gets or sets the device info.
        /// </summary>
        public ObservableCollection<Device> DeviceList
        {
            get
            {
                return this.deviceList;
            }

            set
            {
                this.deviceList = value;
                // The rest of this class adds to and clears the collection through this property,
                // so after a replacement those calls act on the new collection that bindings now
                // show.
                this.NotifyPropertyChanged(m => m.DeviceList);
            }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCmd
        {
            get
            {
                // A new DelegateCommand is built on every read. It only forwards to OnRefreshCmd
                // and holds no state, so it does not matter which instance a binding keeps.
                return new DelegateCommand(this.OnRefreshCmd);
            }
        }

        /// <summary>
        /// 全屏显示命令
        /// </summary>
        public ICommand FullScreenCmd
        {
            get
            {
                // Like RefreshCmd, this builds a stateless command on each read and forwards to
                // FullScreen.
                return new DelegateCommand(this.FullScreen);
            }
        }

        /// <summary>
        /// 取消全屏显示命令
        /// </summary>
        public ICommand EndFullScreenCmd
        {
            get
            {
                // Forwards to EndFullScreen, which undoes the borderless, maximized state set by
                // FullScreen.
                return new DelegateCommand(this.EndFullScreen);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
        /// </summary>
        public MainWindowViewModel()
        {
            // ListDoc has to exist before any page is added. DocPane is not set here, so the owner
            // must assign it before AddSystemDiagramDoc or JsonAnalysisAsync runs.
            this.ListDoc = new List<LayoutDocument>();
            // AttachEvents reads Application.Current.MainWindow as MainWindow and touches its
            // menu_gainpanel, so this view model can only be built once the main window is in
            // place.
            this.AttachEvents();
            // Every resource key used in the menu builder has to exist, because each
            // TryFindResource result is converted with ToString.
            this.InitMenuMixerGainContext();
            this.layouts = new Dictionary<Enum_LayoutType, LayoutAnchorable>();

            // The interval is 3000 ms. RefreshDevices starts the timer and OnTimerTickEvent stops
            // it on its first tick, so it acts as a one-shot wait that gives search replies time
            // to arrive before controls are bound.
            this.timer.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            // The tick handler runs on the UI thread because this is a DispatcherTimer, so it can
            // touch controls directly.
            this.timer.Tick += this.OnTimerTickEvent;
        }

        /// <summary>
        /// The init menu mixer gain context.
        /// </summary>
        private void InitMenuMixerGainContext()
        {
            // Items are added in display order: gain panel, copy, paste, row link, row unlink,
            // column link, column unlink, unlink all, reset matrix. Every handler works on
            // currentGainContextView.
            MenuItem itemGain = new MenuItem();
            itemGain.Header = Application.Current.TryFindResource("gain").ToString();
            this.menuGains.Items.Add(itemGain);
            itemGain.Click += this.MenuItemGain_Click;

            MenuItem itemCopy = new MenuItem();
            itemCopy.Header = Application.Current.TryFindResource("MENU_COPY").ToString();
            this.menuGains.Items.Add(itemCopy);
            itemCopy.Click += this.MenuItemCopy_Click;

            // Paste starts disabled. MenuMixerGainContext_Opened enables it once backUpValue holds
            // a copied value, and nothing disables it again afterwards.
            this.PasteMenu.Header = Application.Current.TryFindResource("MENU_PASTE_LINKAGE").ToString();
            this.menuGains.Items.Add(this.PasteMenu);
            this.PasteMenu.IsEnabled = false;
            this.PasteMenu.Click += this.PasteLinkage_Click;

            // Row items pass the cell's OutIndex to ToggleRow. Column items further down pass its
            // InIndex to ToggleColumn.
            MenuItem ItemUp = new MenuItem();
            ItemUp.Header = Application.Current.TryFindResource("MENU_MIX_ROW_LINK").ToString();
            this.menuGains.Items.Add(ItemUp);
            ItemUp.Click += this.MenuMixerGainContext_AddMatrixRowLock;

            MenuItem ItemDown = new MenuItem();
            ItemDown.Header = Application.Current.TryFindResource("MENU_MIX_ROW_ULINK").ToString();
            this.menuGains.Items.Add(ItemDown);
            ItemDown.Click += this.MenuMixerGainContext_UbMatrixRowLock;

            MenuItem ItemMatrixCol = new MenuItem();
            ItemMatrixCol.Header = Application.Current.TryFindResource("MENU_MIX_COL_LINK").ToString();
            this.menuGains.Items.Add(ItemMatrixCol);
            ItemMatrixCol.Click += this.MenuMixerGainContext_AddMatrixColLock;

            MenuItem ItemMatrixUnCol = new MenuItem();
            ItemMatrixUnCol.Header = Application.Current.TryFindResource("MENU_MIX_COL_ULINK").ToString();
            this.menuGains.Items.Add(ItemMatrixUnCol);
            ItemMatrixUnCol.Click += this.MenuMixerGainContext_UbMatrixColLock;

            MenuItem itemUNlockAll = new MenuItem();
            itemUNlockAll.Header = Application.Current.TryFindResource("MENU_MIX_UNLINK_ALL").ToString();
            this.menuGains.Items.Add(itemUNlockAll);
            itemUNlockAll.Click += this.MenuMixerGainContext_ClearAllLock;

            MenuItem itemRestGain = new MenuItem();
            itemRestGain.Header = Application.Current.TryFindResource("MENU_MIX_RESET_MATRIX").ToString();
            this.menuGains.Items.Add(itemRestGain);
            itemRestGain.Click += this.MenuMixerGainContext_ResetValue;
        }

        /// <summary>
        /// All matrix menu handlers share one pattern. They return when no cell was targeted, look
        /// up the DSP module by the cell's ModuelID, look the same ID up again inside that module's
        /// DicDSPParams, and use the found entry as a MainMixer. This handler resets every gain of
        /// that mixer.
        /// </summary>
        private void MenuMixerGainContext_ResetValue(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            // Both lookups use the same ModuelID key, so the module's parameter table needs an
            // entry under its own ID. When either key is missing the click does nothing.
            if (CommonData.DicDSPModuleParam.ContainsKey(this.currentGainContextView.ModuelID))
            {
                DSPModuleParam dspMoudleParam = CommonData.DicDSPModuleParam[this.currentGainContextView.ModuelID];
                if (dspMoudleParam.DicDSPParams.ContainsKey(this.currentGainContextView.ModuelID))
                {
                    quadaNix.GFigure.Models.DSP.MainMixer mainMixer = dspMoudleParam.DicDSPParams[this.currentGainContextView.ModuelID] as quadaNix.GFigure.Models.DSP.MainMixer;
                    // resetAllGainsValue acts on the whole mixer, not only the cell the menu was
                    // opened on.
                    mainMixer.resetAllGainsValue();
                }
            }
        }

        /// <summary>
        /// The MenuMixerGainContext_ClearAllLock.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuMixerGainContext_ClearAllLock(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            if (CommonData.DicDSPModuleParam.ContainsKey(this.currentGainContextView.ModuelID))
            {
                DSPModuleParam dspMoudleParam = CommonData.DicDSPModuleParam[this.currentGainContextView.ModuelID];
                if (dspMoudleParam.DicDSPParams.ContainsKey(this.currentGainContextView.ModuelID))
                {
                    quadaNix.GFigure.Models.DSP.MainMixer mainMixer = dspMoudleParam.DicDSPParams[this.currentGainContextView.ModuelID] as quadaNix.GFigure.Models.DSP.MainMixer;
                    // ToggleAll(false) clears every row and column link of the mixer in one call,
                    // whichever cell was clicked.
                    mainMixer.ToggleAll(false);
                }
            }
        }

        /// <summary>
        /// The MenuMixerGainContext_UbMatrixColLock.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuMixerGainContext_UbMatrixColLock(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            if (CommonData.DicDSPModuleParam.ContainsKey(this.currentGainContextView.ModuelID))
            {
                DSPModuleParam dspMoudleParam = CommonData.DicDSPModuleParam[this.currentGainContextView.ModuelID];
                if (dspMoudleParam.DicDSPParams.ContainsKey(this.currentGainContextView.ModuelID))
                {
                    quadaNix.GFigure.Models.DSP.MainMixer mainMixer = dspMoudleParam.DicDSPParams[this.currentGainContextView.ModuelID] as quadaNix.GFigure.Models.DSP.MainMixer;
                    // Removes the column link for the input column (InIndex) of the clicked cell.
                    mainMixer.ToggleColumn(this.currentGainContextView.InIndex, false);
                }
            }
        }

        /// <summary>
        /// The MenuMixerGainContext_AddMatrixColLock.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuMixerGainContext_AddMatrixColLock(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            if (CommonData.DicDSPModuleParam.ContainsKey(this.currentGainContextView.ModuelID))
            {
                DSPModuleParam dspMoudleParam = CommonData.DicDSPModuleParam[this.currentGainContextView.ModuelID];
                if (dspMoudleParam.DicDSPParams.ContainsKey(this.currentGainContextView.ModuelID))
                {
                    quadaNix.GFigure.Models.DSP.MainMixer mainMixer = dspMoudleParam.DicDSPParams[this.currentGainContextView.ModuelID] as quadaNix.GFigure.Models.DSP.MainMixer;
                    // Adds a column link for the clicked cell's input column. Unlinking runs
                    // through the same ToggleColumn call with false.
                    mainMixer.ToggleColumn(this.currentGainContextView.InIndex, true);
                }
            }
        }

        /// <summary>
        /// The MenuMixerGainContext_UbMatrixRowLock.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuMixerGainContext_UbMatrixRowLock(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            if (CommonData.DicDSPModuleParam.ContainsKey(this.currentGainContextView.ModuelID))
            {
                DSPModuleParam dspMoudleParam = CommonData.DicDSPModuleParam[this.currentGainContextView.ModuelID];
                if (dspMoudleParam.DicDSPParams.ContainsKey(this.currentGainContextView.ModuelID))
                {
                    quadaNix.GFigure.Models.DSP.MainMixer mainMixer = dspMoudleParam.DicDSPParams[this.currentGainContextView.ModuelID] as quadaNix.GFigure.Models.DSP.MainMixer;
                    // Removes the row link for the clicked cell's output row (OutIndex).
                    mainMixer.ToggleRow(this.currentGainContextView.OutIndex, false);
                }
            }
        }

        /// <summary>
        /// The MenuMixerGainContext_AddMatrixRowLock.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuMixerGainContext_AddMatrixRowLock(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            if (CommonData.DicDSPModuleParam.ContainsKey(this.currentGainContextView.ModuelID))
            {
                DSPModuleParam dspMoudleParam = CommonData.DicDSPModuleParam[this.currentGainContextView.ModuelID];
                if (dspMoudleParam.DicDSPParams.ContainsKey(this.currentGainContextView.ModuelID))
                {
                    quadaNix.GFigure.Models.DSP.MainMixer mainMixer = dspMoudleParam.DicDSPParams[this.currentGainContextView.ModuelID] as quadaNix.GFigure.Models.DSP.MainMixer;
                    // Adds a row link for the clicked cell's output row.
                    mainMixer.ToggleRow(this.currentGainContextView.OutIndex, true);
                }
            }
        }

        /// <summary>
        /// The paste linkage_ click.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void PasteLinkage_Click(object sender, RoutedEventArgs e)
        {
            // Writes the copied value back into the targeted cell's NotifyValue<float>.
            // backUpValue is only ever set by MenuItemCopy_Click, so when it is set the unboxing
            // cast to float matches.
            if (this.currentGainContextView == null)
            {
                  return;
            }

            (this.currentGainContextView.DataContext as quadaNix.GFigure.Models.NotifyValue<float>).Value = (float)this.backUpValue;
        }

        /// <summary>
        /// Handles the itemCopy click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            // The float is boxed by value, so later changes to the source cell do not change what
            // a paste writes. The cell's DataContext has to be a NotifyValue<float> for this to
            // read a value.
            this.backUpValue = (this.currentGainContextView.DataContext as quadaNix.GFigure.Models.NotifyValue<float>).Value;
        }

        /// <summary>
        /// The itemGain_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuItemGain_Click(object sender, RoutedEventArgs e)
        {
            if (this.currentGainContextView == null)
            {
                return;
            }

            // The right-click menu gives up its target first. The shared gain panel then takes the
            // cell's value object as DataContext and opens below that cell.
            this.menuGains.PlacementTarget = null;
            MainWindow mainwindow = Application.Current.MainWindow as MainWindow;
            // The panel edits whatever the cell is bound to, so a change in the panel reaches the
            // cell through that shared object.
            mainwindow.menu_gainpanel.DataContext = this.currentGainContextView.DataContext;
            mainwindow.menu_gainpanel.PlacementTarget = this.currentGainContextView;
            mainwindow.menu_gainpanel.Placement = PlacementMode.Bottom;
            mainwindow.menu_gainpanel.IsOpen = true;
        }

        /// <summary>
        /// The attach events.
        /// </summary>
        private void AttachEvents()
        {
            // Each instance adds handlers to these static events and never removes them, so they
            // stay for the life of the program.
            quadaNix.Protocol.MsgManager.DocOpened += new EventHandler<EventArgs>(this.MsgManager_DocOpened);
            MainWindow mainwindow = Application.Current.MainWindow as MainWindow;
            // The gain panel's Opened and Closed switch the clicked cell's IsActive highlight on
            // and off. Its visibility change clears PlacementTarget.
            mainwindow.menu_gainpanel.Opened += this.MenuMixerGain_Opened;
            mainwindow.menu_gainpanel.Closed += this.MenuMixerGain_Closed;
            mainwindow.menu_gainpanel.IsVisibleChanged += this.Menu_gainpanel_IsVisibleChanged;

            // The right-click menu's Opened enables paste. Its Closed drops the highlight unless
            // the gain panel took over.
            this.menuGains.Opened += this.MenuMixerGainContext_Opened;
            this.menuGains.Closed += this.MenuMixerGainContext_Closed;
            // Search replies from any transport arrive here and are merged into
            // DevManager.SearchedDevices and DeviceList.
            CommonMsgManager.DevicesGetted += new EventHandler<NetEventArgs>(this.EventHelper_DevicesGetted);
            CommonMsgManager.BtnSavePresetClicked += this.CommonMsgManager_BtnSavePresetClicked;
            // Offline notices only change the status indicators collected in deviceInfo.
            UserRun.Models.DevManager.CurrentDeviceOfflined += new EventHandler<NetEventArgs>(this.DevManager_CurrentDeviceOfflined);
            // Parameter pushes are handed to the device's ParamManager when they carry a
            // tag_setup.
            MsgManager.ProcParamGetted += new EventHandler<NetEventArgs>(this.MsgManager_ProcParamGetted);
            // Replies to the group gain requests sent by GetMatrixTotalInfo are written into the
            // mixer's InputGain table.
            MsgManager.GetMixGain += new EventHandler<NetEventArgs>(this.MsgManager_GetMixGain);
        }

        /// <summary>
        /// The MsgManager_GetMixGain.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MsgManager_GetMixGain(object sender, NetEventArgs e)
        {
            // Only devices that already have a ParamManager are handled, so replies from other
            // addresses are dropped.
            if (ParamManagerCollection.DicParamManager.ContainsKey(e.IP))
            {
                // A null mixer model for the address means the reply is ignored.
                UserRun.Models.MainMixer mainMixer = MainMixerViewModel.MixerModel(e.IP);
                if (mainMixer != null)
                {
                    // After "group-" is removed the reply reads "start-end#first#g0#g1…". Example:
                    // "group-2-4#1#-3.5#0#6" gives start 2, end 4, first index 1, and gains -3.5,
                    // 0 and 6 for columns 2, 3 and 4.
                    string value = e.obj.ToString().Replace("group-", "");
                    string[] datas = value.Split('#');
                    // At least the range, the first index and one further field are needed.
                    // Anything shorter is ignored.
                    if (datas.Length < 3)
                    {
                        return;
                    }

                    string index = datas[0];
                    int inchannel;
                    if (!int.TryParse(datas[1], out inchannel))
                    {
                        return;
                    }

                    // The range field has to split on '-' into two integers. "2-4" works, while a
                    // single number or a negative start such as "-1-3" fails the parse and ends
                    // processing.
                    string[] channesIndex = datas[0].Split('-');
                    if (channesIndex.Length < 2)
                    {
                        return;
                    }

                    int start;
                    int end;
                    if (!int.TryParse(channesIndex[0], out start) || !int.TryParse(channesIndex[1], out end))
                    {
                        return;
                    }

                    // Every bound is checked before any write. The first index must be a row of
                    // InputGain, start must not exceed end, both must lie inside its columns, and
                    // there must be at least end − start + 1 gain fields. In the example, 5 fields
                    // give 5 − 3 = 2 ≥ 4 − 2, so the reply passes.
                    if (mainMixer.InputGain == null
                        || inchannel < 0 || inchannel >= mainMixer.InputGain.GetLength(0)
                        || start < 0 || end < start || end >= mainMixer.InputGain.GetLength(1)
                        || datas.Length - 3 < end - start)
                    {
                        return;
                    }

                    // A field that does not parse is skipped and leaves that cell unchanged, so
                    // one bad number does not cancel the rest of the range.
                    for (int i = 0; i <= end - start; i++)
                    {
                        float gain;
                        if (!float.TryParse(datas[2 + i], out gain))
                        {
                            continue;
                        }

                        // Gains are kept in hundredths as short: -3.5 becomes -350, and the cast
                        // truncates toward zero, so 12.345 becomes 1234.
                        mainMixer.InputGain[inchannel, start + i].Value = (short)(gain * 100);
                        // Each stored cell is traced to the console with the row, the column and
                        // the gain as received.
                        Console.WriteLine(string.Format("MsgManager_GetMixGain inchannel = {0} outchannel = {1} gain = {2}", inchannel, start + i, gain));
                    }
                }
            }
        }

        /// <summary>
        /// The MsgManager_ProcParamGetted.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">The event args.</param>
        private void MsgManager_ProcParamGetted(object sender, NetEventArgs e)
        {
            try
            {
                // The device must already have a ParamManager. Otherwise the push is dropped.
                if (ParamManagerCollection.DicParamManager.ContainsKey(e.IP))
                {
                    ParamManager paramManager = ParamManagerCollection.DicParamManager[e.IP];
                    // The payload's runtime type has to be exactly tag_setup. Any other payload
                    // type is ignored.
                    if (typeof(tag_setup) == e.obj.GetType())
                    {
                        paramManager.AnalysisTop(e.IP, (tag_setup)e.obj);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the analysis are written to the console and do not propagate to
                // whoever raised the event.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The MenuMixerGainContext_Closed.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MenuMixerGainContext_Closed(object sender, RoutedEventArgs e)
        {
            // When the right-click menu closes, the cell keeps its highlight only if the gain
            // panel is showing. Choosing "gain" opens that panel, and MenuMixerGain_Closed clears
            // the highlight later.
            MainWindow mainwindow = Application.Current.MainWindow as MainWindow;
            if (!mainwindow.menu_gainpanel.IsVisible)
            {
                if (this.currentGainContextView != null)
                {
                    this.currentGainContextView.IsActive = false;
                }
            }
        }

        /// <summary>
        /// The MenuMixerGainContext_Opened.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MenuMixerGainContext_Opened(object sender, RoutedEventArgs e)
        {
            // Paste becomes available once something has been copied. A null backUpValue leaves
            // the item as it was.
            if (this.backUpValue != null)
            {
                this.PasteMenu.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clearing PlacementTarget when the panel hides lets MenuItemGain_Click anchor it to a
        /// different cell next time. sender is expected to be the ContextMenu this handler was
        /// attached to.
        /// </summary>
        private void Menu_gainpanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue of IsVisibleChanged is boxed as bool.
            bool isVisible = (bool)e.NewValue;
            if (!isVisible)
            {
                (sender as ContextMenu).PlacementTarget = null;
            }
        }

        /// <summary>
        /// The MenuMixerGain_Closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MenuMixerGain_Closed(object sender, RoutedEventArgs e)
        {
            // The highlight follows the gain panel, so closing the panel clears it on the last
            // targeted cell.
            if (this.currentGainContextView != null)
            {
                this.currentGainContextView.IsActive = false;
            }
        }

        /// <summary>
        /// The MenuMixerGain_Opened.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MenuMixerGain_Opened(object sender, RoutedEventArgs e)
        {
            // Opening the panel marks the targeted cell active. The mainwindow local is not needed
            // for that.
            MainWindow mainwindow = Application.Current.MainWindow as MainWindow;
            if (this.currentGainContextView != null)
            {
                this.currentGainContextView.IsActive = true;
            }
        }

        /// <summary>
        /// The add layouts.
        /// </summary>
        /// <param name="layoutType">The layout type.</param>
        /// <param name="layout">The layout.</param>
        public void AddLayouts(Enum_LayoutType layoutType, LayoutAnchorable layout)
        {
            // The first registration for each layout type wins. Later calls with the same type are
            // ignored and do not replace it.
            if (!this.layouts.ContainsKey(layoutType))
            {
                this.layouts.Add(layoutType, layout);
            }
        }

        /// <summary>
        /// The add system diagram doc.
        /// </summary>
        /// <param name="title">the title.</param>
        /// <returns>The layout document.</returns>
        public LayoutDocument AddSystemDiagramDoc(string title)
        {
            // Builds a page that cannot be closed or floated and holds a new DrawingHost of
            // component type DEVICE, with an id from Lib.NewGuid16.
            var doc = new LayoutDocument();
            doc.Title = title;
            doc.CanClose = false;
            doc.CanFloat = false;
            // Each page gets its own host. JsonAnalysis later fills that host's DrawingControl
            // with controls.
            DrawingHost drawingHost = new DrawingHost(quadaNix.GFigure.Enum_ComponentType.DEVICE, Lib.NewGuid16());
            drawingHost.Margin = new Thickness(0, 55, 0, 0);
            doc.Content = drawingHost;
            doc.LayoutType = Enum_LayoutType.SYSTEM;
            // Activating the page makes its host the current one in CommonData, which the skip and
            // group handlers work on.
            doc.IsActiveChanged += this.OnLayoutDocumentIsActiveChanged;
            // The page goes into ListDoc, whose order jump buttons index by, and into DocPane,
            // which must already be assigned.
            this.ListDoc.Add(doc);
            this.DocPane.Children.Add(doc);
            return doc;
        }

        /// <summary>
        /// Marks an existing page as a device page and hooks activation and close. Unlike
        /// AddSystemDiagramDoc it does not put the page into ListDoc or DocPane, and only pages set
        /// up here dispose their host on close.
        /// </summary>
        private void AddDeviceDiagramDoc(LayoutDocument doc)
        {
            doc.LayoutType = Enum_LayoutType.DEVICE;
            doc.IsActiveChanged += this.OnLayoutDocumentIsActiveChanged;
            doc.Closed += this.Doc_Closed;
        }

        /// <summary>
        /// Releases the closed page's DrawingHost. The page content has to be a DrawingHost for
        /// Dispose to be reached.
        /// </summary>
        private void Doc_Closed(object sender, EventArgs e)
        {
            LayoutDocument layoutDocument = sender as LayoutDocument;
            if (layoutDocument == null)
            {
                return;
            }

            DrawingHost drawHost = layoutDocument.Content as DrawingHost;
            drawHost.Dispose();
        }

        /// <summary>
        /// When a page becomes active and its host is not already the current one, every channel
        /// and level control on it calls NotifyLevelReportedByVal(-7200f) on its device's
        /// MsgManager. The host then becomes CommonData's current one.
        /// </summary>
        private void OnLayoutDocumentIsActiveChanged(object sender, EventArgs e)
        {
            LayoutDocument document = sender as LayoutDocument;
            if (document != null)
            {
                // A page whose content is not a DrawingHost gives null here.
                DrawingHost drawHost = document.Content as DrawingHost;
                if (document.IsActive)
                {
                    // Activating the host that is already current does nothing, so the level calls
                    // run only on a real switch.
                    if (CommonData.MCurrentDrawingHost != null && CommonData.MCurrentDrawingHost.ID == drawHost.ID)
                    {
                        return;
                    }

                    foreach (var item in drawHost.DrawingControl.Children)
                    {
                        ControlBase controlBase = item as ControlBase;
                        if (controlBase != null)
                        {
                            switch (controlBase.ControlType)
                            {
                                case ControlType.UserChan:
                                    UserChan userChan = controlBase as UserChan;
                                    // A control without an address falls back to 0.0.0.0. The
                                    // DicMsgManager indexer throws KeyNotFoundException unless
                                    // initParams has already created an entry for that address.
                                    IPAddress iPAddr = IPAddress.Parse(userChan.IPAddr ?? "0.0.0.0");
                                    MsgManager msgManager = HelperCollection.DicMsgManager[iPAddr];
                                    // Level controls use the same call, so channel strips and
                                    // meters on the page receive the same value.
                                    msgManager.NotifyLevelReportedByVal(-7200f);
                                    break;
                                case ControlType.UserLevel:
                                    UserLevel userLevel = controlBase as UserLevel;
                                    IPAddress iPAddr1 = IPAddress.Parse(userLevel.IPAddr ?? "0.0.0.0");
                                    MsgManager msgManager1 = HelperCollection.DicMsgManager[iPAddr1];
                                    msgManager1.NotifyLevelReportedByVal(-7200f);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Set last, so CommonData.MCurrentDrawingHost changes only after the level
                    // calls for the new page are done.
                    CommonData.SetCurrentDrawingHost(drawHost);
                }
            }
        }

        /// <summary>
        /// The device locked.
        /// </summary>
        /// <param name="isCanControl">the isCanControl.</param>
        private void DeviceLocked(bool isCanControl)
        {
            // Enables or disables every control on every page in ListDoc. JsonAnalysisAsync calls
            // it with true after loading, so all deserialized controls are usable.
            foreach (var itemDoc in this.ListDoc)
            {
                DrawingHost drawingHost = itemDoc.Content as DrawingHost;
                // A host whose DrawingControl is still null is skipped.
                if (drawingHost.DrawingControl != null)
                {
                    foreach (var item in drawingHost.DrawingControl.Children)
                    {
                        if (item is ControlBase)
                        {
                            (item as ControlBase).IsEnabled = isCanControl;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The msg manager_ doc opened.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private async void MsgManager_DocOpened(object sender, EventArgs e)
        {
            // This is async void, so an exception from JsonAnalysisAsync is not seen by the event
            // raiser and goes to the dispatcher.
            await this.JsonAnalysisAsync(sender);
        }

        /// <summary>
        /// The devices getted.
        /// </summary>
        /// <param name="sender">The connection tag.</param>
        /// <param name="e">The event args.</param>
        private void EventHelper_DevicesGetted(object sender, NetEventArgs e)
        {
            // Merges one search reply into DevManager.SearchedDevices. A non-null sender is the
            // connection tag and means SERIALPORT, a null sender means UDP, and a device heard
            // both ways becomes UDPANDSERAILPORT.
            if (e.obj == null)
            {
                return;
            }

            // The payload has to be a devInfo. Its ipaddr bytes become the IPAddress key.
            devInfo info = (devInfo)e.obj;
            IPAddress ipaddr = new IPAddress(info.ipaddr);
            // A known device is upgraded to UDPANDSERAILPORT in two cases: it has a tag and this
            // reply has none, or it has no tag and this reply carries one. Other repeats change
            // nothing.
            if (UserRun.Models.DevManager.SearchedDevices.ContainsKey(ipaddr))
            {
                if (!string.IsNullOrEmpty(UserRun.Models.DevManager.SearchedDevices[ipaddr].conTag))
                {
                    if (sender == null)
                    {
                        UserRun.Models.DevManager.SearchedDevices[ipaddr].CanConnectType = Enum_CanConnectType.UDPANDSERAILPORT;
                    }
                }
                else
                {
                    if (sender != null)
                    {
                        UserRun.Models.DevManager.SearchedDevices[ipaddr].conTag = sender.ToString();
                        UserRun.Models.DevManager.SearchedDevices[ipaddr].CanConnectType = Enum_CanConnectType.UDPANDSERAILPORT;
                    }
                }
            }
            else
            {
                // A new device takes its kind from this first reply only. A later reply of the
                // other kind upgrades it through the branch above.
                Device device = new Device(info);
                if (sender != null)
                {
                    device.conTag = sender.ToString();
                    device.CanConnectType = Enum_CanConnectType.SERIALPORT;
                }
                else
                {
                    device.CanConnectType = Enum_CanConnectType.UDP;
                }

                // New devices go into the search table and into the bound DeviceList, which
                // RefreshDevices clears together.
                UserRun.Models.DevManager.SearchedDevices.Add(device.IPAddr, device);
                this.DeviceList.Add(device);
                // Each address gets one DSPParamConfig, created here or in initParams, whichever
                // runs first.
                if (!DSPParamConfigCollection.DicDSPParamConfig.ContainsKey(device.IPAddr))
                {
                    DSPParamConfigCollection.DicDSPParamConfig.Add(device.IPAddr, new DSPParamConfig());
                }

                // A ParamManager is made only once per address. Channel counts from the search
                // reply are written after InitParam and before AnalysisTop runs with an empty
                // tag_setup(0).
                if (!ParamManagerCollection.DicParamManager.ContainsKey(device.IPAddr))
                {
                    ParamManager localParam = new ParamManager();
                    localParam.InitParam(device.IPAddr);
                    localParam.InitNotifyValue();
                    ParamManagerCollection.DicParamManager.Add(device.IPAddr, localParam);
                    tag_setup tagSetup = new tag_setup(0);
                    // Search replies carry separate local and DANTE counts.
                    // MsgManager_AllInfoGetted instead splits one total in half.
                    DSPParamConfigCollection.DicDSPParamConfig[device.IPAddr].LOCALINPUTNUM = device.localrx;
                    DSPParamConfigCollection.DicDSPParamConfig[device.IPAddr].DANTEINPUTNUM = device.danterx;
                    DSPParamConfigCollection.DicDSPParamConfig[device.IPAddr].LOCALOUTPUTNUM = device.localtx;
                    DSPParamConfigCollection.DicDSPParamConfig[device.IPAddr].DANTEOUTPUTNUM = device.dantetx;
                    // AnalysisTop with a tag_setup(0) applies the defaults for this device before
                    // any real status has been read.
                    localParam.AnalysisTop(device.IPAddr, tagSetup);
                }
            }
        }

        /// <summary>
        /// The save preset clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void CommonMsgManager_BtnSavePresetClicked(object sender, NetEventArgs e)
        {
            // Saves the current scene, with an empty name, on every device whose scene OldVer or
            // UpdateStatusV1 recorded. Devices never reported are skipped.
            foreach (IPAddress item in this.iPSence.Keys)
            {
                CmdManager.SaveSence(item, this.iPSence[item], string.Empty);
            }
        }

        /// <summary>
        /// The current device offlined.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void DevManager_CurrentDeviceOfflined(object sender, NetEventArgs e)
        {
            // Indicators are matched by the text form of the address. Each change is sent to the
            // UI thread with Invoke, which waits until it has run.
            foreach (UserDeviceStatus item in this.deviceInfo.Where(a => a.IPAddr.Equals(e.IP.ToString())))
            {
                // The offline event may come from a non-UI thread, so the status write is
                // marshalled even though the list is read here.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    item.DeviceStatus = Enum_UserDeviceStatus.DisConnect;
                }));
            }
        }

        /// <summary>
        /// The refresh devices.
        /// </summary>
        private void RefreshDevices()
        {
            // Queued on the dispatcher without waiting. It clears old search results, starts a
            // network search, starts the 3 s timer, shows the busy mask, and asks each project
            // address for its device info.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UserRun.Models.DevManager.SearchedDevices.Clear();
                    this.DeviceList.Clear();
                    // Replies that arrive in the next 3 s fill DeviceList through
                    // EventHelper_DevicesGetted.
                    CmdManager.SearchNetDevices();
                    this.timer.Start();
                    // Showing the mask also makes its indicator indeterminate through the
                    // MaskVisibility setter.
                    this.MaskVisibility = System.Windows.Visibility.Visible;
                    // iPAddrs holds the addresses that JsonAnalysis collected from the loaded
                    // project. Its bool values are not read here.
                    foreach (var item in this.iPAddrs.Keys)
                    {
                        CmdManager.GetDeviceInfo(item);
                    }
                }));
        }

        /// <summary>
        /// Runs once per refresh, when the 3 s wait ends.
        /// </summary>
        private async void OnTimerTickEvent(object sender, EventArgs e)
        {
            // The timer is stopped first so it does not fire again every 3 s. The mask is then
            // hidden.
            this.timer.Stop();
            this.MaskVisibility = System.Windows.Visibility.Collapsed;

            // SetControlsToDefault must come before KnowDeviceSearch, because initParams there
            // creates the UDP helper, MsgManager and view models for each address that login and
            // the replies need.
            this.SetControlsToDefault();
            this.KnowDeviceSearch();
        }

        /// <summary>
        /// The set controls to default.
        /// </summary>
        private void SetControlsToDefault()
        {
            // Rebinds the whole project after each refresh. It clears the tracking lists, then
            // walks every control on every page, creates per-address objects with initParams, and
            // gives each control its DataContext from the device models. Subscriptions here are
            // removed before they are added so repeated runs keep one handler each.
            this.chanlist.Clear();
            this.inputChans.Clear();
            this.outputChans.Clear();
            this.micList.Clear();
            this.deviceInfo.Clear();
            // btns collects this page's skip buttons and listPageRelateControl the controls
            // carrying a SkipPageID. Both are cleared at the start of each page.
            List<UserSkipButton> btns = new List<UserSkipButton>();
            List<ControlBase> listPageRelateControl = new List<ControlBase>();
            // Pages are processed one by one. The skip-page pairing and skip-button defaults below
            // apply within a single page.
            foreach (var itemDoc in this.ListDoc)
            {
                DrawingHost drawingHost = itemDoc.Content as DrawingHost;
                // The page's group-lock list is rebuilt from scratch on every pass.
                drawingHost.mGroupLockCheckBtns.Clear();
                if (drawingHost.DrawingControl != null)
                {
                    btns.Clear();
                    listPageRelateControl.Clear();
                    foreach (var item in drawingHost.DrawingControl.Children)
                    {
                        if (item is ControlBase)
                        {
                            switch ((item as ControlBase).ControlType)
                            {
                                case ControlType.UserChan:
                                    {
                                        UserChan chan = item as UserChan;
                                        IPAddress iPAddress = IPAddress.Parse(chan.IPAddr ?? "0.0.0.0");
                                        // initParams runs first so that DicMsgManager has an entry
                                        // for the address used when GroupSetted is hooked at the
                                        // end of this case.
                                        this.initParams(iPAddress);
                                        if (chan.ChanType == EnumInputType.INPUT)
                                        {
                                            // Starts as a fresh ChanInput, so the control still
                                            // gets a DataContext when the device has no
                                            // ParamManager or the index is out of range.
                                            ChanInput userInfo = new ChanInput();
                                            if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress))
                                            {
                                                // Channel controls count from 1: InIndex 3 binds
                                                // ChanInputList[2]. InIndex 0 or beyond the list
                                                // keeps the fresh model.
                                                if (chan.InIndex >= 1 && chan.InIndex <= InputViewModel.InputModel(iPAddress).ChanInputList.Count)
                                                {
                                                    userInfo = InputViewModel.InputModel(iPAddress).ChanInputList[chan.InIndex - 1];
                                                    // A model is listed once even when several controls
                                                    // show it. MsgManager_GroupSetted walks this list to
                                                    // set GroupIndex.
                                                    if (!this.inputChans.Contains(userInfo))
                                                    {
                                                        this.inputChans.Add(userInfo);
                                                    }
                                                }
                                            }

                                            // When the shared model was found, these writes change
                                            // it too, so its DevIP, ChanIndex and name follow the
                                            // last control bound to it.
                                            userInfo.DevIP = IPAddress.Parse(chan.IPAddr ?? "0.0.0.0");
                                            userInfo.ChanIndex = chan.InIndex - 1;
                                            userInfo.LinkVisible = System.Windows.Visibility.Collapsed;
                                            userInfo.ChanName = chan.ChanName;
                                            chan.DataContext = userInfo;
                                            // Removing before adding keeps one
                                            // InputGroupDataChanged handler on a model shared by
                                            // several controls or visited on every refresh.
                                            userInfo.GroupDataChanged -= this.InputGroupDataChanged;
                                            userInfo.GroupDataChanged += this.InputGroupDataChanged;
                                        }
                                        else
                                        {
                                            // Output controls follow the same path through
                                            // OutputViewModel, still indexed by InIndex − 1.
                                            ChanOutput userInfo = new ChanOutput();
                                            if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress))
                                            {
                                                if (chan.InIndex >= 1 && chan.InIndex <= OutputViewModel.OutputModel(iPAddress).ChanOutputList.Count)
                                                {
                                                    userInfo = OutputViewModel.OutputModel(iPAddress).ChanOutputList[chan.InIndex - 1];
                                                    if (!this.outputChans.Contains(userInfo))
                                                    {
                                                        this.outputChans.Add(userInfo);
                                                    }
                                                }
                                            }

                                            userInfo.DevIP = IPAddress.Parse(chan.IPAddr ?? "0.0.0.0");
                                            userInfo.ChanIndex = chan.InIndex - 1;
                                            userInfo.LinkVisible = System.Windows.Visibility.Collapsed;
                                            userInfo.ChanName = chan.ChanName;
                                            chan.DataContext = userInfo;
                                            userInfo.GroupDataChanged -= this.OutputGroupDataChanged;
                                            userInfo.GroupDataChanged += this.OutputGroupDataChanged;
                                        }

                                        // chanlist holds the controls themselves, so
                                        // MsgManager_GroupSetted can paint group images on their
                                        // thumbs.
                                        this.chanlist.Add(chan); 
                                        // Removing before adding means each device's GroupSetted
                                        // carries one handler, however many controls use that
                                        // device.
                                        HelperCollection.DicMsgManager[IPAddress.Parse(chan.IPAddr ?? "0.0.0.0")].GroupSetted -= this.MsgManager_GroupSetted;
                                        HelperCollection.DicMsgManager[IPAddress.Parse(chan.IPAddr ?? "0.0.0.0")].GroupSetted += this.MsgManager_GroupSetted;
                                    }

                                    break;
                                // Gain faders bind exactly as channel strips do.
                                case ControlType.UserGain:
                                    UserGain userGain = item as UserGain;
                                    IPAddress iPAddress1 = IPAddress.Parse(userGain.IPAddr ?? "0.0.0.0");
                                    this.initParams(iPAddress1);
                                    if (userGain.ChanType == EnumInputType.INPUT)
                                    {
                                        ChanInput userInfo = new ChanInput();
                                        if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress1))
                                        {
                                            if (userGain.InIndex >= 1 && userGain.InIndex <= InputViewModel.InputModel(iPAddress1).ChanInputList.Count)
                                            {
                                                userInfo = InputViewModel.InputModel(iPAddress1).ChanInputList[userGain.InIndex - 1];
                                                if (!this.inputChans.Contains(userInfo))
                                                {
                                                    this.inputChans.Add(userInfo);
                                                }
                                            }
                                        }

                                        userInfo.DevIP = IPAddress.Parse(userGain.IPAddr ?? "0.0.0.0");
                                        userInfo.ChanIndex = userGain.InIndex - 1;
                                        userInfo.LinkVisible = System.Windows.Visibility.Collapsed;
                                        userInfo.ChanName = userGain.ChanName;
                                        userGain.DataContext = userInfo;
                                        userInfo.GroupDataChanged -= this.InputGroupDataChanged;
                                        userInfo.GroupDataChanged += this.InputGroupDataChanged;
                                    }
                                    else
                                    {
                                        ChanOutput userInfo = new ChanOutput();
                                        if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress1))
                                        {
                                            if (userGain.InIndex >= 1 && userGain.InIndex <= OutputViewModel.OutputModel(iPAddress1).ChanOutputList.Count)
                                            {
                                                userInfo = OutputViewModel.OutputModel(iPAddress1).ChanOutputList[userGain.InIndex - 1];
                                                if (!this.outputChans.Contains(userInfo))
                                                {
                                                    this.outputChans.Add(userInfo);
                                                }
                                            }
                                        }

                                        userInfo.DevIP = IPAddress.Parse(userGain.IPAddr ?? "0.0.0.0");
                                        userInfo.ChanIndex = userGain.InIndex - 1;
                                        userInfo.LinkVisible = System.Windows.Visibility.Collapsed;
                                        userInfo.ChanName = userGain.ChanName;
                                        userGain.DataContext = userInfo;
                                        userInfo.GroupDataChanged -= this.OutputGroupDataChanged;
                                        userInfo.GroupDataChanged += this.OutputGroupDataChanged;
                                    }

                                    // The explicit cast requires UserGain to derive from UserChan.
                                    // Otherwise it throws and stops the pass.
                                    this.chanlist.Add((UserChan)userGain);
                                    HelperCollection.DicMsgManager[IPAddress.Parse(userGain.IPAddr ?? "0.0.0.0")].GroupSetted -= this.MsgManager_GroupSetted;
                                    HelperCollection.DicMsgManager[IPAddress.Parse(userGain.IPAddr ?? "0.0.0.0")].GroupSetted += this.MsgManager_GroupSetted;
                                    break;
                                // Text boxes bind like channels but keep their own name and link
                                // visibility, and they are not added to chanlist.
                                case ControlType.UserTextBox:
                                    {
                                        UserTextBox textBox = item as UserTextBox;
                                        IPAddress iPAddress = IPAddress.Parse(textBox.IPAddr ?? "0.0.0.0");
                                        this.initParams(iPAddress);
                                        if (textBox.ChanType == EnumInputType.INPUT)
                                        {
                                            ChanInput userInfo = new ChanInput();
                                            if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress))
                                            {
                                                if (textBox.InIndex >= 1 && textBox.InIndex <= InputViewModel.InputModel(iPAddress).ChanInputList.Count)
                                                {
                                                    userInfo = InputViewModel.InputModel(iPAddress).ChanInputList[textBox.InIndex - 1];
                                                    if (!this.inputChans.Contains(userInfo))
                                                    {
                                                        this.inputChans.Add(userInfo);
                                                    }
                                                }
                                            }

                                            userInfo.DevIP = IPAddress.Parse(textBox.IPAddr ?? "0.0.0.0");
                                            userInfo.ChanIndex = textBox.InIndex - 1;
                                            // The text box binds to the same shared model, so it
                                            // shows whatever that model exposes.
                                            textBox.DataContext = userInfo;
                                            userInfo.GroupDataChanged -= this.InputGroupDataChanged;
                                            userInfo.GroupDataChanged += this.InputGroupDataChanged;
                                        }
                                        else
                                        {
                                            ChanOutput userInfo = new ChanOutput();
                                            if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress))
                                            {
                                                if (textBox.InIndex >= 1 && textBox.InIndex <= OutputViewModel.OutputModel(iPAddress).ChanOutputList.Count)
                                                {
                                                    userInfo = OutputViewModel.OutputModel(iPAddress).ChanOutputList[textBox.InIndex - 1];
                                                    if (!this.outputChans.Contains(userInfo))
                                                    {
                                                        this.outputChans.Add(userInfo);
                                                    }
                                                }
                                            }

                                            userInfo.DevIP = IPAddress.Parse(textBox.IPAddr ?? "0.0.0.0");
                                            userInfo.ChanIndex = textBox.InIndex - 1;
                                            textBox.DataContext = userInfo;
                                            userInfo.GroupDataChanged -= this.OutputGroupDataChanged;
                                            userInfo.GroupDataChanged += this.OutputGroupDataChanged;
                                        }

                                        HelperCollection.DicMsgManager[IPAddress.Parse(textBox.IPAddr ?? "0.0.0.0")].GroupSetted -= this.MsgManager_GroupSetted;
                                        HelperCollection.DicMsgManager[IPAddress.Parse(textBox.IPAddr ?? "0.0.0.0")].GroupSetted += this.MsgManager_GroupSetted;
                                        break;
                                    }

                                // A new UserLevelAlarm is created and started for each level
                                // control every time this pass runs.
                                case ControlType.UserLevel:
                                    {
                                        UserLevel userLevel = item as UserLevel;
                                        UserLevelAlarm userLevelAlarm = new UserLevelAlarm(userLevel);
                                        userLevelAlarm.Start();
                                        IPAddress iPAddress = IPAddress.Parse(userLevel.IPAddr ?? "0.0.0.0");
                                        this.initParams(iPAddress);
                                        if (userLevel.ChanType == EnumInputType.INPUT)
                                        {
                                            // Level meters find their model like channels do, but
                                            // do not add it to inputChans or outputChans.
                                            ChanInput userInfo = new ChanInput();
                                            if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress))
                                            {
                                                if (userLevel.InIndex >= 1 && userLevel.InIndex <= InputViewModel.InputModel(iPAddress).ChanInputList.Count)
                                                {
                                                    userInfo = InputViewModel.InputModel(iPAddress).ChanInputList[userLevel.InIndex - 1];
                                                }
                                            }

                                            userInfo.DevIP = iPAddress;
                                            userInfo.ChanIndex = userLevel.InIndex - 1;
                                            userInfo.LinkVisible = System.Windows.Visibility.Collapsed;
                                            userInfo.ChanName = userLevel.ChanName;
                                            userLevel.DataContext = userInfo;
                                            userInfo.GroupDataChanged -= this.InputGroupDataChanged;
                                            userInfo.GroupDataChanged += this.InputGroupDataChanged;
                                        }
                                        else
                                        {
                                            ChanOutput userInfo = new ChanOutput();
                                            if (ParamManagerCollection.DicParamManager.ContainsKey(iPAddress))
                                            {
                                                if (userLevel.InIndex >= 1 && userLevel.InIndex <= OutputViewModel.OutputModel(iPAddress).ChanOutputList.Count)
                                                {
                                                    userInfo = OutputViewModel.OutputModel(iPAddress).ChanOutputList[userLevel.InIndex - 1];
                                                }
                                            }

                                            userInfo.DevIP = iPAddress;
                                            userInfo.ChanIndex = userLevel.InIndex - 1;
                                            userInfo.LinkVisible = System.Windows.Visibility.Collapsed;
                                            userInfo.ChanName = userLevel.ChanName;
                                            userLevel.DataContext = userInfo;
                                            userInfo.GroupDataChanged -= this.OutputGroupDataChanged;
                                            userInfo.GroupDataChanged += this.OutputGroupDataChanged;
                                        }

                                        break;
                                    }
                                // Combo boxes only need their address set up here. Preset names
                                // arrive later through comboBoxList in OldVer or UpdateStatusV1.
                                case ControlType.UserCombobox:
                                    UserComboBox comboBox = item as UserComboBox;
                                    this.initParams(IPAddress.Parse(comboBox.IPAddr ?? "0.0.0.0"));
                                    break;
                                case ControlType.UserButton:
                                    this.initParams(IPAddress.Parse("0.0.0.0"));
                                    break;
                                // Status indicators start as DisConnect and are collected in
                                // deviceInfo. Login, host microphone and offline events then
                                // update them.
                                case ControlType.UserDeviceStatus:
                                    UserDeviceStatus devInfo = item as UserDeviceStatus;
                                    devInfo.DeviceStatus = Enum_UserDeviceStatus.DisConnect;
                                    this.initParams(IPAddress.Parse(devInfo.IPAddr ?? "0.0.0.0"));
                                    this.deviceInfo.Add(devInfo);
                                    break;
                                // Microphones are collected for MicInfo, which checks their MicNo
                                // against the host's open-microphone lists.
                                case ControlType.UserMicrophone:
                                    UserMicrophone mic = item as UserMicrophone;
                                    this.initParams(IPAddress.Parse(mic.IPAddr ?? "0.0.0.0"));
                                    this.micList.Add(mic);
                                    break;
                                // Check buttons are bound according to their SystemCmd by
                                // DataBindControl.
                                case ControlType.UserCheckButton:
                                    {
                                        UserCheckButton checkBtn = item as UserCheckButton;

                                        // A button with a GroupName joins the page's group list,
                                        // which makes it exclusive within that group through
                                        // UserControlButton_GroupCheckChanged.
                                        if (!string.IsNullOrEmpty(checkBtn.GroupName))
                                        {
                                            drawingHost.mGroupLockCheckBtns.Add(checkBtn);
                                        }

                                        // A button that is not a system command becomes a matrix
                                        // mute at cell [0,0], so DataBindControl binds it to
                                        // MixMatrix[0,0].
                                        if (!checkBtn.IsSystemCmd)
                                        {
                                            checkBtn.SystemCmd.CMDType = EnumCMDType.MUTE;
                                            checkBtn.SystemCmd.ChanIndexVisible_In = System.Windows.Visibility.Visible;
                                            checkBtn.SystemCmd.ChanIndexVisible_Out = System.Windows.Visibility.Visible;
                                            checkBtn.SystemCmd.ChanIndex_In = 0;
                                            checkBtn.SystemCmd.ChanIndex_Out = 0;
                                            checkBtn.SystemCmd.ControlTypeVisible = System.Windows.Visibility.Visible;
                                            checkBtn.SystemCmd.InputType = EnumSystemCmdype.MATRIX;
                                        }

                                        // The address comes from SystemCmd, not from the control's
                                        // own IPAddr.
                                        this.initParams(IPAddress.Parse(checkBtn.SystemCmd.IPAddr ?? "0.0.0.0"));
                                        // Unlike the other subscriptions in this pass, the Checked
                                        // and UnChecked handlers inside DataBindControl are added
                                        // without being removed first.
                                        this.DataBindControl(checkBtn);
                                    }

                                    break;
                                // Mixer gain cells use 0-based indices obtained by subtracting 1
                                // from the saved InIndex and OutIndex.
                                case ControlType.UserMixerGain:
                                    {
                                        UserMixerGain mixGain = item as UserMixerGain;
                                        this.initParams(IPAddress.Parse(mixGain.IPAddr ?? "0.0.0.0"));
                                        try
                                        {
                                            // Parse has no fallback here, so a missing address
                                            // throws. The catch below then leaves the control with
                                            // its previous DataContext, as it does for a missing
                                            // mixer or a bad index.
                                            ChanMixer newInfo = MainMixerViewModel.MixerModel(IPAddress.Parse(mixGain.IPAddr)).BindMixerGain(mixGain.InIndex - 1, mixGain.OutIndex - 1, mixGain.SystemCmd);
                                            newInfo.Foreground = mixGain.FgColor;
                                            mixGain.DataContext = newInfo;
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        break;
                                    }

                                // Skip buttons switch page sections on and off through their
                                // Checked and UnChecked handlers.
                                case ControlType.UserSkipButton:
                                    UserSkipButton jumpBtn = item as UserSkipButton;

                                    // Adding a skip button to the group list relies on
                                    // UserSkipButton deriving from UserCheckButton.
                                    if (!string.IsNullOrEmpty(jumpBtn.GroupName))
                                    {
                                        drawingHost.mGroupLockCheckBtns.Add((UserCheckButton)jumpBtn);
                                    }

                                    // Removing before adding keeps one handler per button across
                                    // refreshes.
                                    jumpBtn.Checked -= this.UserSkipButton_Checked;
                                    jumpBtn.Checked += this.UserSkipButton_Checked;
                                    jumpBtn.UnChecked -= this.UserSkipButton_UNChecked;
                                    jumpBtn.UnChecked += this.UserSkipButton_UNChecked;

                                    // Collected so the first skip button of the page can be made
                                    // the active one below.
                                    btns.Add(jumpBtn);

                                    break;
                                case ControlType.UserMixerButton:
                                    UserMixerButton mixerBtn = item as UserMixerButton;
                                    var Title = mixerBtn.Title;
                                    // Saved mixer button indexes are 1-based and are turned into
                                    // 0-based here, in place on the control, once: a refresh finds
                                    // the button in mixBtns. Title is read before
                                    // the index change and written back afterwards, so anything
                                    // the index setters do to Title does not last.
                                    if (!this.mixBtns.Contains(mixerBtn))
                                    {
                                        mixerBtn.InIndex = mixerBtn.InIndex - 1;
                                        mixerBtn.OutIndex = mixerBtn.OutIndex - 1;
                                        this.mixBtns.Add(mixerBtn);
                                    }

                                    mixerBtn.Title = Title;
                                    // The address is set up after the index conversion, and before
                                    // the mixer model for it is looked up.
                                    this.initParams(IPAddress.Parse(mixerBtn.IPAddr ?? "0.0.0.0"));
                                    try
                                    {
                                        UserRun.Models.MainMixer model = MainMixerViewModel.MixerModel(IPAddress.Parse(mixerBtn.IPAddr));
                                        // Binding only happens once the device's mixer model has
                                        // both tables. Before the first status reply they may be
                                        // missing, and the button is bound on a later refresh.
                                        if (model != null && model.MixMatrix != null && model.InputGain != null)
                                        {
                                            // Matrix cells are indexed [OutIndex, InIndex] with
                                            // the 0-based values. The routing flag drives
                                            // IsChecked.
                                            UserRun.Models.NotifyValue<bool> info = MainMixerViewModel.MixerModel(IPAddress.Parse(mixerBtn.IPAddr)).MixMatrix[mixerBtn.OutIndex, mixerBtn.InIndex];
                                            mixerBtn.DataContext = info;
                                            mixerBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Value");

                                            // The title shows the cell's gain through
                                            // GainValueConverter in a two-way binding.
                                            // StringFormat is emptied so only the converter
                                            // formats the text.
                                            Binding valueBind = new Binding();
                                            valueBind.Source = MainMixerViewModel.MixerModel(IPAddress.Parse(mixerBtn.IPAddr)).InputGain[mixerBtn.OutIndex, mixerBtn.InIndex];
                                            valueBind.Path = new PropertyPath("Value", new object[0]);
                                            valueBind.Mode = BindingMode.TwoWay;
                                            valueBind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                                            GainValueConverter gainValueConverter = new GainValueConverter();
                                            valueBind.Converter = gainValueConverter;
                                            valueBind.StringFormat = string.Empty;
                                            mixerBtn.SetBinding(FigureBase.TitleProperty, valueBind);

                                            // Every mixer button shares the main window's gain
                                            // panel as its context menu. Which cell it edits is
                                            // decided by mixButtonCurrent when it opens.
                                            mixerBtn.ContextMenu = (Application.Current.MainWindow as MainWindow).menu_gainpanel;
                                            // Removing before adding keeps one handler each
                                            // across refreshes and buttons sharing the menu.
                                            mixerBtn.ContextMenuOpening -= this.UserMixerButton_ContextMenuOpening;
                                            mixerBtn.ContextMenuOpening += this.UserMixerButton_ContextMenuOpening;
                                            mixerBtn.ContextMenu.Opened -= this.MixerButtonMenu_Opened;
                                            mixerBtn.ContextMenu.Opened += this.MixerButtonMenu_Opened;
                                            mixerBtn.ContextMenu.Closed -= this.MixerButtonMenu_Closed;
                                            mixerBtn.ContextMenu.Closed += this.MixerButtonMenu_Closed;
                                            mixerBtn.Checked -= this.UserMixerButton_IsCheckedChanged;
                                            mixerBtn.Checked += this.UserMixerButton_IsCheckedChanged;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    break;
                                default:
                                    break;
                            }

                            // Any control with a SkipPageID, whatever its type, is collected for
                            // the skip-page pairing below.
                            if (!string.IsNullOrEmpty((item as ControlBase).SkipPageID))
                            {
                                listPageRelateControl.Add(item as ControlBase);
                            }
                        }
                    }

                    // Each UserSkipPage on the page is handed, through InitSerialInfo, to every
                    // check button and button with the same SkipPageID.
                    var preSkipPageInfo = listPageRelateControl.Where(p => p is UserSkipPage).Select(p => p as UserSkipPage);
                    foreach (var itemInfo in preSkipPageInfo)
                    {
                        foreach (var belongtoSpcCtrl in listPageRelateControl.Where(p => p is UserCheckButton || p is UserButton))
                        {
                            if (belongtoSpcCtrl.SkipPageID.Equals(itemInfo.SkipPageID))
                            {
                                (belongtoSpcCtrl as LabelControl).InitSerialInfo(itemInfo);
                            }
                        }
                    }

                    // Group handlers are attached only after the page's group list is complete.
                    this.InitGroupCheckBtnState(drawingHost);
                    // With two or more skip buttons, the first in page order is checked and its
                    // related controls shown, and the rest are unchecked with their controls
                    // hidden. A single skip button keeps its saved state.
                    if (btns.Count > 1)
                    {
                        foreach (UserSkipButton btn in btns)
                        {
                            btn.IsChecked = false;
                        }

                        // "First" means first in DrawingControl.Children order, which is the order
                        // JsonAnalysis added the controls from the file.
                        UserSkipButton first = btns.FirstOrDefault();
                        first.IsChecked = true;

                        foreach (UserSkipButton btn in btns)
                        {
                            if (btn.Equals(first))
                            {
                                if (drawingHost.DrawingControl.Children.Contains(btn))
                                {
                                    drawingHost.DrawingControl.GetRelateControlBase(btn.SkipPageID).ForEach(item => item.Visibility = System.Windows.Visibility.Visible);
                                }
                            }
                            else
                            {
                                if (drawingHost.DrawingControl.Children.Contains(btn))
                                {
                                    drawingHost.DrawingControl.GetRelateControlBase(btn.SkipPageID).ForEach(item => item.Visibility = System.Windows.Visibility.Collapsed);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The user mixer button_ is checked changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void UserMixerButton_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Row interlock: when a button with RowInterlock is checked, every other interlocked
            // button with the same address and OutIndex whose routing flag is on is switched off.
            // Among interlocked buttons, only the last one checked in a row stays on.
            UserMixerButton item = sender as UserMixerButton;
            if (item == null)
            {
                return;
            }

            // Buttons without RowInterlock never switch others off, and they are never switched
            // off by this handler.
            if (item.RowInterlock)
            {
                // Candidates need a NotifyValue<bool> DataContext whose Value is true, so unbound
                // buttons are ignored.
                List<UserMixerButton> btns = this.mixBtns.Where(d => d != null && d.IPAddr == item.IPAddr && d.OutIndex == item.OutIndex && d.InIndex != item.InIndex
                        && d.DataContext != null && d.DataContext is UserRun.Models.NotifyValue<bool> && (d.DataContext as UserRun.Models.NotifyValue<bool>).Value && d.RowInterlock).ToList();
                if (btns.Count > 0)
                {
                    btns.ForEach(f =>
                     {
                         Action action = () =>
                         {
                             (f.DataContext as UserRun.Models.NotifyValue<bool>).Value = false;
                         };
                         // Each reset is queued through Task.Run onto a blocking
                         // Dispatcher.Invoke, so it runs after this Checked handler has returned
                         // rather than inside it.
                         Task.Run(() => Application.Current.Dispatcher.Invoke(action));
                     });
                }
            }
        }

        /// <summary>
        /// The user mixer button_ context menu opening.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void UserMixerButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Remembers the right-clicked button. ContextMenuOpening comes before the menu's
            // Opened event, which reads it.
            UserMixerButton mixerBtn = sender as UserMixerButton;
            if (mixerBtn != null)
            {
                this.mixButtonCurrent = mixerBtn;
            }
        }

        /// <summary>
        /// The mixer button menu closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MixerButtonMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Closing forgets the button and removes the panel's gain binding to the temporary
            // view model.
            this.mixButtonCurrent = null;
            MainWindow mainwindow = Application.Current.MainWindow as MainWindow;
            if (mainwindow != null)
            {
                // Once the binding is cleared, moving the panel's control no longer reaches the
                // model that was created for the last opening.
                BindingOperations.ClearBinding(mainwindow.mixGain, UserMixerGain.GainProperty);
            }
        }

        /// <summary>
        /// The mixer button menu opened.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MixerButtonMenu_Opened(object sender, RoutedEventArgs e)
        {
            // On opening, a new MixButtonGainViewModel is seeded with the cell's gain and bound
            // two-way to the panel's mixGain control. MixButtonGainModel_PropertyChanged copies
            // its changes back into the matrix.
            if (this.mixButtonCurrent != null)
            {
                UserRun.Models.NotifyValue<short> gain = MainMixerViewModel.MixerModel(IPAddress.Parse(this.mixButtonCurrent.IPAddr)).InputGain[this.mixButtonCurrent.OutIndex, this.mixButtonCurrent.InIndex];
                if (gain != null)
                {
                    MainWindow mainwindow = Application.Current.MainWindow as MainWindow;
                    if (mainwindow != null)
                    {
                        // Seeding SendGain before the binding is set means the panel opens showing
                        // the cell's current value.
                        MixButtonGainViewModel gainModel = new MixButtonGainViewModel() { SendGain = gain.Value };
                        Binding gainBind = new Binding();
                        gainBind.Source = gainModel;
                        gainBind.Path = new PropertyPath("SendGain", new object[0]);
                        gainBind.Mode = BindingMode.TwoWay;
                        gainBind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        mainwindow.mixGain.SetBinding(UserMixerGain.GainProperty, gainBind);
                        // Every opening adds a subscription to a new model. The null check in the
                        // handler drops changes that arrive after the menu closed.
                        gainModel.PropertyChanged += this.MixButtonGainModel_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// The mix button gain model property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MixButtonGainModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writes only while a button is current, which is the span between the menu opening
            // and closing.
            MixButtonGainViewModel gainModel = sender as MixButtonGainViewModel;
            if (gainModel != null && this.mixButtonCurrent != null)
            {
                // Any property change copies SendGain into InputGain[OutIndex, InIndex] of the
                // current button's device, whatever property name was raised.
                MainMixerViewModel.MixerModel(IPAddress.Parse(this.mixButtonCurrent.IPAddr)).InputGain[this.mixButtonCurrent.OutIndex, this.mixButtonCurrent.InIndex].Value = gainModel.SendGain;
            }
        }

        /// <summary>
        /// The data bind control.
        /// </summary>
        /// <param name="checkBtn">The check btn.</param>
        private void DataBindControl(UserCheckButton checkBtn)
        {
            // IsChecked follows a different source depending on SystemCmd.InputType: an audio
            // matrix flag, a video matrix flag, an input or output channel's Mute, Phantom or
            // Phase, or the device-wide Mute. Every failure is swallowed so one bad button does
            // not stop SetControlsToDefault.
            try
            {
                switch (checkBtn.SystemCmd.InputType)
                {
                    case EnumSystemCmdype.MATRIX:
                        // The mixer model is read before the binding so the cell lookup below can
                        // use it.
                        UserRun.Models.MainMixer mixerModel = MainMixerViewModel.MixerModel(IPAddress.Parse(checkBtn.SystemCmd.IPAddr));
                        // The path is set before DataContext and resolves once the cell is
                        // assigned below.
                        checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Value");
                        try
                        {
                            UserRun.Models.NotifyValue<bool> info = mixerModel.MixMatrix[checkBtn.SystemCmd.ChanIndex_Out, checkBtn.SystemCmd.ChanIndex_In];
                            checkBtn.DataContext = info;
                            // Only audio matrix buttons get the follow-up handlers that set extra
                            // cells on check and uncheck.
                            checkBtn.Checked += this.UserControlButton_IsCheckedChanged;
                            checkBtn.UnChecked += this.UserControlButton_IsCheckedChanged_UnChecked;
                        }
                        catch (Exception error)
                        {
                            LogHelper.WriteLog(error.Message);
                        }

                        break;

                    // Video matrix buttons bind to VideoMixerModel's MixMatrix with the same [out,
                    // in] indexing and have no follow-ups.
                    case EnumSystemCmdype.MATRIX_VIDEO:
                        checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Value");
                        try
                        {
                            UserRun.Models.NotifyValue<bool> info = MainMixerViewModel.VideoMixerModel(IPAddress.Parse(checkBtn.SystemCmd.IPAddr)).MixMatrix[checkBtn.SystemCmd.ChanIndex_Out, checkBtn.SystemCmd.ChanIndex_In];
                            checkBtn.DataContext = info;
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case EnumSystemCmdype.INPUT:
                        // Channel buttons index ChanInputList directly with ChanIndex_In, which
                        // counts from 0, unlike the 1-based InIndex of channel controls.
                        ChanInput inputInfo = InputViewModel.InputModel(IPAddress.Parse(checkBtn.SystemCmd.IPAddr)).ChanInputList[checkBtn.SystemCmd.ChanIndex_In];
                        switch (checkBtn.SystemCmd.CMDType)
                        {
                            case EnumCMDType.MUTE:
                                checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Mute");
                                break;
                            case EnumCMDType.PHANT:
                                checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Phantom");
                                break;
                            case EnumCMDType.PHASE:

                                checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Phase");
                                break;
                            default:
                                break;
                        }

                        checkBtn.DataContext = inputInfo;
                        break;

                    case EnumSystemCmdype.OUTPUT:
                        // Output buttons use ChanIndex_Out against ChanOutputList. The binding
                        // path names the same properties as for inputs.
                        ChanOutput outputInfo = OutputViewModel.OutputModel(IPAddress.Parse(checkBtn.SystemCmd.IPAddr)).ChanOutputList[checkBtn.SystemCmd.ChanIndex_Out];
                        switch (checkBtn.SystemCmd.CMDType)
                        {
                            case EnumCMDType.MUTE:
                                checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Mute");
                                break;
                            case EnumCMDType.PHANT:
                                checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Phantom");
                                break;
                            case EnumCMDType.PHASE:

                                checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Phase");
                                break;
                            default:
                                break;
                        }

                        checkBtn.DataContext = outputInfo;
                        break;
                    case EnumSystemCmdype.SYSTEM:
                        try
                        {
                            // System buttons follow the device-wide Mute of
                            // SystemSettingViewModel's model.
                            SystemSetting info = SystemSettingViewModel.Model(IPAddress.Parse(checkBtn.SystemCmd.IPAddr));
                            checkBtn.SetBinding(UserCheckButton.IsCheckedProperty, "Mute");
                            checkBtn.DataContext = info;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The user control button checked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private async void UserControlButton_IsCheckedChanged(object sender, EventArgs e)
        {
            // When a matrix button uses extra channel pairs, checking it also sets up to three
            // more cells, pairs 2 to 4, to true. A pair with -1 on either side is skipped.
            try
            {
                UserCheckButton item = (UserCheckButton)sender;
                UserRun.Models.NotifyValue<bool>[,] mixMatrix = MainMixerViewModel.MixerModel(IPAddress.Parse(item.SystemCmd.IPAddr)).MixMatrix;
                // Without IsUseMoreChanIndex, checking only changes the bound cell through its
                // binding.
                if (item.SystemCmd.IsUseMoreChanIndex)
                {
                    // Each write waits 50 ms first, so three pairs finish about 150 ms after the
                    // click, one cell after another.
                    if (item.SystemCmd.ChanIndex_Out_2 != -1 && item.SystemCmd.ChanIndex_In_2 != -1)
                    {
                        await Task.Delay(50);
                        mixMatrix[item.SystemCmd.ChanIndex_Out_2, item.SystemCmd.ChanIndex_In_2].Value = true;
                    }

                    if (item.SystemCmd.ChanIndex_Out_3 != -1 && item.SystemCmd.ChanIndex_In_3 != -1)
                    {
                        await Task.Delay(50);
                        mixMatrix[item.SystemCmd.ChanIndex_Out_3, item.SystemCmd.ChanIndex_In_3].Value = true;
                    }

                    if (item.SystemCmd.ChanIndex_Out_4 != -1 && item.SystemCmd.ChanIndex_In_4 != -1)
                    {
                        await Task.Delay(50);
                        mixMatrix[item.SystemCmd.ChanIndex_Out_4, item.SystemCmd.ChanIndex_In_4].Value = true;
                    }
                }
            }
            catch (Exception ee)
            {
                LogHelper.WriteLog(ee.Message);
            }
        }

        /// <summary>
        /// The user control button unchecked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private async void UserControlButton_IsCheckedChanged_UnChecked(object sender, EventArgs e)
        {
            // Mirrors the checked handler: unchecking sets the same extra pairs to false, with the
            // same 50 ms gap before each.
            try
            {
                UserCheckButton item = (UserCheckButton)sender;
                UserRun.Models.NotifyValue<bool>[,] mixMatrix = MainMixerViewModel.MixerModel(IPAddress.Parse(item.SystemCmd.IPAddr)).MixMatrix;
                if (item.SystemCmd.IsUseMoreChanIndex)
                {
                    if (item.SystemCmd.ChanIndex_Out_2 != -1 && item.SystemCmd.ChanIndex_In_2 != -1)
                    {
                        await Task.Delay(50);
                        mixMatrix[item.SystemCmd.ChanIndex_Out_2, item.SystemCmd.ChanIndex_In_2].Value = false;
                    }

                    if (item.SystemCmd.ChanIndex_Out_3 != -1 && item.SystemCmd.ChanIndex_In_3 != -1)
                    {
                        await Task.Delay(50);
                        mixMatrix[item.SystemCmd.ChanIndex_Out_3, item.SystemCmd.ChanIndex_In_3].Value = false;
                    }

                    if (item.SystemCmd.ChanIndex_Out_4 != -1 && item.SystemCmd.ChanIndex_In_4 != -1)
                    {
                        await Task.Delay(50);
                        mixMatrix[item.SystemCmd.ChanIndex_Out_4, item.SystemCmd.ChanIndex_In_4].Value = false;
                    }
                }
            }
            catch (Exception ee)
            {
                LogHelper.WriteLog(ee.Message);
            }
        }

        /// <summary>
        /// The UserSkipButton_UNChecked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void UserSkipButton_UNChecked(object sender, RoutedEventArgs e)
        {
            // Hides the controls tied to the button's SkipPageID, but only when the button is on
            // CommonData's current page. Buttons on other pages leave it untouched.
            UserSkipButton btn = sender as UserSkipButton;
            if (CommonData.MCurrentDrawingHost.DrawingControl.Children.Contains(btn))
            {
                CommonData.MCurrentDrawingHost.DrawingControl.GetRelateControlBase(btn.SkipPageID)
                    .ForEach(item => item.Visibility = System.Windows.Visibility.Collapsed);
            }
        }

        /// <summary>
        /// The UserSkipButton_Checked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void UserSkipButton_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the controls tied to the button's SkipPageID on the current page. The
            // UnChecked counterpart hides them.
            UserSkipButton btn = sender as UserSkipButton;
            if (CommonData.MCurrentDrawingHost.DrawingControl.Children.Contains(btn))
            {
                CommonData.MCurrentDrawingHost.DrawingControl.GetRelateControlBase(btn.SkipPageID)
                 .ForEach(item => item.Visibility = System.Windows.Visibility.Visible);
            }
        }

        /// <summary>
        /// The add event lock.
        /// </summary>
        /// <param name="drawingHost">the drawingHost.</param>
        private void InitGroupCheckBtnState(DrawingHost drawingHost)
        {
            // Removing before adding keeps one group handler per button across repeated refreshes.
            foreach (UserCheckButton item in drawingHost.mGroupLockCheckBtns)
            {
                item.Checked -= this.UserControlButton_GroupCheckChanged;
                item.Checked += this.UserControlButton_GroupCheckChanged;
            }
        }

        /// <summary>
        /// The user control button_ group check changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void UserControlButton_GroupCheckChanged(object sender, RoutedEventArgs e)
        {
            // Radio-style groups: checking one button unchecks the others with the same GroupName
            // on the current page.
            UserCheckButton senderBtn = sender as UserCheckButton;
            if (senderBtn == null)
            {
                return;
            }

            foreach (var item in CommonData.MCurrentDrawingHost.mGroupLockCheckBtns.Where(a => a.GroupName == senderBtn.GroupName))
            {
                if (item != senderBtn)
                {
                    // For peers that were checked, UnChecked is raised by hand before IsChecked is
                    // cleared, so their unchecked handlers, such as the matrix follow-ups, run.
                    if (item.IsChecked)
                    {
                        item.RaiseEvent(new RoutedEventArgs(UserCheckButton.UnCheckedEvent));
                    }

                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The device_ msg manager_ group setted.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void MsgManager_GroupSetted(object sender, NetEventArgs e)
        {
            // Repaints group membership for the device that reported. Models in the tracking lists
            // get a GroupIndex, and channel controls get a thumb background.
            foreach (var item in this.inputChans)
            {
                if (e.IP.Equals(item.DevIP))
                {
                    ChangeColorForInputCtrl(item);
                }
            }

            foreach (var item in this.outputChans)
            {
                if (e.IP.Equals(item.DevIP))
                {
                    ChangeColorForOutputCtrl(item);
                }
            }

            // Controls are matched by the text form of the address and models by IPAddress
            // equality. Both refer to the reporting device.
            foreach (var item in this.chanlist.Where(a => a.ChanType == EnumInputType.INPUT))
            {
                if (e.IP.ToString().Equals(item.IPAddr))
                {
                    ChanBaseChangeCBackForInputCtrl(item);
                }
            }

            foreach (var item in this.chanlist.Where(a => a.ChanType == EnumInputType.OUTPUT))
            {
                if (e.IP.ToString().Equals(item.IPAddr))
                {
                    ChanBaseChangeCBackForOutputCtrl(item);
                }
            }
        }

        /// <summary>
        /// The change color for input ctrl.
        /// </summary>
        /// <param name="item">the item.</param>
        private static void ChangeColorForInputCtrl(ChanInput item)
        {
            // Indexes above 31 return early, so such a channel keeps its previous GroupIndex.
            if (item.ChanIndex > 31)
            {
                return;
            }

            // -1 is the "no group" value that InputGroupDataChanged treats as ungrouped.
            int groupindex = -1;
       
            // input_group[i] is tested at position ChanIndex with UintGetBitValue, and the first i
            // that passes becomes GroupIndex. Example: a test that passes only for i = 2 gives
            // GroupIndex 2.
            for (int i = 0; i < ParamManagerCollection.DicParamManager[item.DevIP].TagSetup.group.input_group.Length; i++)
            {
                if (MyConvert.UintGetBitValue(ParamManagerCollection.DicParamManager[item.DevIP].TagSetup.group.input_group[i], item.ChanIndex))
                {
                    groupindex = i;
                    break;
                }
            }

            if (item != null)
            {
                item.GroupIndex = groupindex;
            }
        }

        /// <summary>
        /// The change color for output ctrl.
        /// </summary>
        /// <param name="item">the item.</param>
        private static void ChangeColorForOutputCtrl(ChanOutput item)
        {
            // Same rule for outputs, using output_group. Indexes above 31 are skipped.
            if (item.ChanIndex > 31)
            {
                return;
            }

            int groupindex = -1;

            for (int i = 0; i < ParamManagerCollection.DicParamManager[item.DevIP].TagSetup.group.output_group.Length; i++)
            {
                if (MyConvert.UintGetBitValue(ParamManagerCollection.DicParamManager[item.DevIP].TagSetup.group.output_group[i], item.ChanIndex))
                {
                    groupindex = i;
                    break;
                }
            }

            if (item != null)
            {
                item.GroupIndex = groupindex;
            }
        }

        /// <summary>
        /// The chan base change color for input ctrl.
        /// </summary>
        /// <param name="item">The item.</param>
        private static void ChanBaseChangeCBackForInputCtrl(UserChan item)
        {
            // Controls count from 1, so InIndex 5 tests position 4 of each input_group entry.
            int i = item.InIndex - 1;
            IPAddress ipaddr = IPAddress.Parse(item.IPAddr);
            // The address has to parse, and DicParamManager needs an entry for it before the loop
            // reads TagSetup.
            if (i > 31)
            {
                return;
            }

            int groupindex = -1;
            for (int j = 0; j < ParamManagerCollection.DicParamManager[ipaddr].TagSetup.group.input_group.Length; j++)
            {
                if (MyConvert.UintGetBitValue(ParamManagerCollection.DicParamManager[ipaddr].TagSetup.group.input_group[j], i))
                {
                    // The group number picks an image, wrapping with modulo: with 4 images, group
                    // 6 uses image 2.
                    item.ThumbBackGroud = new ImageBrush(CommonData.ListGroupImg[j % CommonData.ListGroupImg.Count]);                    
                    groupindex = j;
                    break;
                }
            }

            // A channel in no group gets back the thumb image it was saved with.
            if (groupindex == -1)
            {
                item.ThumbBackGroud = item.ThumbBackGroudImage.BushImage;
            }
        }
   
        /// <summary>
        /// The chan base change color for output ctrl.
        /// </summary>
        /// <param name="item">The item.</param>
        private static void ChanBaseChangeCBackForOutputCtrl(UserChan item)
        {
            // Output version of the repaint, reading output_group with the same 1-based position
            // and wrapping images.
            int i = item.InIndex - 1;
            IPAddress ipaddr = IPAddress.Parse(item.IPAddr);
            if (i > 31)
            {
                return;
            }
            else
            {
                int groupindex = -1;
                for (int j = 0; j < ParamManagerCollection.DicParamManager[ipaddr].TagSetup.group.output_group.Length; j++)
                {
                    if (MyConvert.UintGetBitValue(ParamManagerCollection.DicParamManager[ipaddr].TagSetup.group.output_group[j], i))
                    {
                        item.ThumbBackGroud = new ImageBrush(CommonData.ListGroupImg[j % CommonData.ListGroupImg.Count]);
                        groupindex = j;
                        break;
                    }
                }

                if (groupindex == -1)
                {
                    item.ThumbBackGroud = item.ThumbBackGroudImage.BushImage;
                }
            }
        }

        #region 回采MATRIX全部

        /// <summary>
        /// The get matrix total info.
        /// </summary>
        /// <param name="ipAddress">the ip address.</param>
        private void GetMatrixTotalInfo(IPAddress ipAddress)
        {
            // One request is sent per OutIndex over every button in mixBtns, taken here on the UI
            // thread that fills the list. The range runs from the lowest to the highest InIndex in
            // that row, gaps included. Example: buttons at InIndex 0, 2 and 5 with OutIndex 3 send
            // "group-0-5#3". MsgManager_GetMixGain parses the reply, using that OutIndex as the
            // first InputGain index.
            var mixerGroups = this.mixBtns.GroupBy(p => p.OutIndex).ToList();
            // Requests go out on a pool thread after a 2 s pause and 500 ms apart, so three rows
            // finish sending after about 3.5 s. mixerGroups is built before the task, so later
            // changes to mixBtns on the UI thread do not reach this loop.
            Task.Run(() =>
            {
                // mixBtns is not filtered by address, so the device receives a request for every
                // row of every mixer button in the project.
                Thread.Sleep(2000);

                foreach (var maskInfo in mixerGroups)
                {
                    var infos = maskInfo.OrderBy(p => p.InIndex).ToList();
                    // The ordered list's first and last entries give the lowest and highest
                    // InIndex of the row.
                    string value = "group-" + infos[0].InIndex.ToString() + "-" + infos[infos.Count - 1].InIndex.ToString() + "#" + maskInfo.Key.ToString();
                    Console.WriteLine("GetMatrixTotalInfo NetSendMsg:" + value);
                    var data = Encoding.UTF8.GetBytes(value);
                    // The text is sent as UTF-8 bytes through CmdManager.SendDataToDevice.
                    CmdManager.SendDataToDevice(ipAddress, data);
                    Thread.Sleep(500);
                }
            });
        }
        #endregion

        #region 检索设备

        /// <summary>
        /// The on refresh cmd.
        /// </summary>
        private void OnRefreshCmd()
        {
            // The refresh command and a project load both end up in RefreshDevices.
            this.RefreshDevices();
        }
        #endregion

        #region 从服务器读取已保存的设备
        /// <summary>
        /// The open json file.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        public void OpenJsonFile(string fileName)
        {
            // A missing file is ignored without notice.
            if (File.Exists(fileName))
            {
                string value = File.ReadAllText(fileName);
                // Content that Lib.IsBase64 accepts is decompressed with ZipHelper first. Plain
                // JSON passes through unchanged.
                if (Lib.IsBase64(value))
                {
                    value = ZipHelper.Decompress(value);
                }

                // The text is not parsed here but passed through MsgManager.Notify_DocOpened.
                MsgManager.Notify_DocOpened(value);
            }
        }
        #endregion

        #region 添加Drawing控件

        /// <summary>
        /// The json analysis.
        /// </summary>
        /// <param name="sender">The document json.</param>
        /// <returns>The task.</returns>
        private async Task JsonAnalysisAsync(object sender)
        {
            // Everything runs in one dispatcher operation at Render priority, so the whole project
            // is built on the UI thread. Awaiting the DispatcherOperation completes when that
            // delegate finishes.
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (sender != null)
                {
                    // JObject.Parse throws on malformed text, and the exception comes out of the
                    // await in the async void caller.
                    JObject obj = JObject.Parse(sender.ToString());
                    if (obj != null)
                    {
                        // Pages, mixer buttons, collected addresses and preset combos are reset
                        // before the new document is read, so they describe only the document
                        // being opened.
                        this.DocPane.Children.Clear();
                        // Pages, mixer buttons, collected addresses and preset combos are cleared
                        // together. A load replaces the project rather than adding to it.
                        this.ListDoc.Clear();
                        this.mixBtns.Clear();
                        this.iPAddrs.Clear();
                        this.comboBoxList.Clear();
                        // Expected layout: {"Root": [ {Title, Ctrls: [...], DisplayPageWidth,
                        // DisplayPageHeight, ScreenScale, Bkground}, ... ]}. Each element of Root
                        // becomes one page.
                        IEnumerable<JToken> docs = obj["Root"].Select(p => p);
                        foreach (var jdoc in docs)
                        {
                            // A page without Title is named "DeviceList".
                            var docView = this.AddSystemDiagramDoc(jdoc["Title"] == null ? "DeviceList" : jdoc["Title"].ToString());

                            IEnumerable<JToken> ctrls = jdoc["Ctrls"].Select(c => c);
                            DrawingHost drawingHost = docView.Content as DrawingHost;
                            if (jdoc["DisplayPageWidth"] != null)
                            {
                                // Saved sizes are reduced by 3, so a width of 1920 becomes 1917.
                                // The height is handled the same way.
                                drawingHost.DrawingControl.DisplayPageWidth = double.Parse(jdoc["DisplayPageWidth"].ToString()) - 3;
                            }

                            if (jdoc["DisplayPageHeight"] != null)
                            {
                                drawingHost.DrawingControl.DisplayPageHeight = double.Parse(jdoc["DisplayPageHeight"].ToString()) - 3;
                            }

                            if (jdoc["ScreenScale"] != null)
                            {
                                // ScreenScale is stored as the integer value of the enum.
                                drawingHost.DrawingControl.ScreenScale = (Enum_ScreenScale)(int.Parse(jdoc["ScreenScale"].ToString()));
                            }

                            if (jdoc["Bkground"] != null && !string.IsNullOrEmpty(jdoc["Bkground"].ToString()))
                            {
                                BrushConverter converter = new BrushConverter();
                                // The background text goes through BrushConverter, so any form it
                                // accepts, such as a colour name or #AARRGGBB, works.
                                drawingHost.DrawingControl.Bkground = (Brush)converter.ConvertFromString(jdoc["Bkground"].ToString());
                            }

                            this.JsonAnalysis(ctrls, drawingHost, docs);
                        }

                        // CommonData gets the same dictionary instance, not a copy, so later
                        // changes to iPAddrs show there.
                        CommonData.mListIPAddrs = this.iPAddrs;
                        // Controls are enabled before the refresh. Binding waits for the timer
                        // that RefreshDevices starts.
                        this.DeviceLocked(true);
                        // The search and the 3 s timer that follow bind the new controls.
                        this.RefreshDevices();
                    }
                }
            }), DispatcherPriority.Render, null);
        }

        /// <summary>
        /// The json analysis.
        /// </summary>
        /// <param name="src">The controls.</param>
        /// <param name="drawingHost">The drawingHost.</param>
        /// <param name="docs">The pages of the project.</param>
        private void JsonAnalysis(IEnumerable<JToken> src, DrawingHost drawingHost, IEnumerable<JToken> docs)
        {
            if (src == null)
            {
                return;
            }

            // The drawing is initialized once per page, before any control is added.
            drawingHost.DrawingControl.InitDrawing(true);
            foreach (JToken jci in src)
            {
                // Type holds the full type name of the control, for example a namespace-qualified
                // class inside the control assembly.
                string nameControl = jci["Type"].ToString();
                // The name is resolved against the first loaded assembly whose name contains
                // "UserControls". GetAssemblies lists only loaded assemblies, so that one must
                // already be loaded.
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name.Contains("UserControls"));
                Type myType = assembly.GetType(nameControl);
                // An unknown type name ends this page with return, not continue, so no later
                // control on the page is created.
                if (myType == null)
                {
                    return;
                }

                // Brush fields saved as image brushes are blanked in the JSON and flagged before
                // deserializing. After it, the brush is rebuilt from the control's stored image:
                // BgImage, CheckedBgImage or ThumbBackGroudImage.
                bool ImgBkBrush = false;
                bool ImgCheckBkBrush = false;
                bool ImgThumBkBrush = false;
                // The flat BG_Color and the nested Background.BG_Color both set the same flag, so
                // either form of a saved image background is handled.
                if (jci["BG_Color"] != null)
                {
                    if (jci["BG_Color"].ToString().Contains("ImageBrush"))
                    {
                        jci["BG_Color"] = string.Empty;
                        ImgBkBrush = true;
                    }
                }

                if (jci["Background"] != null && jci["Background"]["BG_Color"] != null)
                {
                    if (jci["Background"]["BG_Color"].ToString().Contains("ImageBrush"))
                    {
                        jci["Background"]["BG_Color"] = string.Empty;
                        ImgBkBrush = true;
                    }
                }

                if (jci["CheckedBgColor"] != null)
                {
                    if (jci["CheckedBgColor"].ToString().Contains("ImageBrush"))
                    {
                        jci["CheckedBgColor"] = string.Empty;
                        ImgCheckBkBrush = true;
                    }
                }

                if (jci["CheckedBackground"] != null && jci["CheckedBackground"]["BG_Color"] != null)
                {
                    if (jci["CheckedBackground"]["BG_Color"].ToString().Contains("ImageBrush"))
                    {
                        jci["CheckedBackground"]["BG_Color"] = string.Empty;
                        ImgCheckBkBrush = true;
                    }
                }

                if (jci["ThumbBackGroud"] != null && jci["ThumbBackGroud"]["BG_Color"] != null)
                {
                    if (jci["ThumbBackGroud"]["BG_Color"].ToString().Contains("ImageBrush"))
                    {
                        jci["ThumbBackGroud"]["BG_Color"] = string.Empty;
                        ImgThumBkBrush = true;
                    }
                }

                // Newtonsoft builds the control straight from its JSON with the resolved type. A
                // null result also ends the page.
                object jcInfo = JsonConvert.DeserializeObject(jci.ToString(), myType);
                if (jcInfo == null)
                {
                    return;
                }

                UserComboBox ucb = jcInfo as UserComboBox;
                if (ucb != null)
                {
                    // Combo boxes get the application's UserCombobox style, which is not part of
                    // the saved data.
                    ucb.Style = (Style)Application.Current.TryFindResource("UserCombobox");
                }

                // Background images are restored for any ControlBase. Checked and thumb images
                // only for the types that have them.
                ControlBase fb = jcInfo as ControlBase;
                if (fb != null && ImgBkBrush)
                {
                    fb.BgColor = fb.BgImage.BushImage;
                }

                if (ImgCheckBkBrush)
                {
                    UserCheckButton ckBtn = jcInfo as UserCheckButton;
                    if (ckBtn != null)
                    {
                        ckBtn.CheckedBackground = ckBtn.CheckedBgImage.BushImage;
                    }
                }

                if (ImgThumBkBrush)
                {
                    UserChan chan = jcInfo as UserChan;
                    if (chan != null)
                    {
                        chan.ThumbBackGroud = chan.ThumbBackGroudImage.BushImage;
                    }

                    UserGain gain = jcInfo as UserGain;
                    if (gain != null)
                    {
                        gain.ThumbBackGroud = gain.ThumbBackGroudImage.BushImage;
                    }

                    UserMixerGain mixGain = jcInfo as UserMixerGain;
                    if (mixGain != null)
                    {
                        mixGain.ThumbBackGroud = mixGain.ThumbBackGroudImage.BushImage;
                    }
                }

                // Every type must be a UIElement, or the cast throws. Position and z-order come
                // from IUserBase's Pt_X, Pt_Y and ZIndex.
                UIElement ui = (UIElement)jcInfo;
                IUserBase userBase = jcInfo as IUserBase;
                if (userBase != null)
                {
                    // The values go on as attached Canvas and Panel properties, so they take
                    // effect once the control is inside DrawingControl.
                    Canvas.SetLeft(ui, userBase.Pt_X);
                    Canvas.SetTop(ui, userBase.Pt_Y);
                    Panel.SetZIndex(ui, userBase.ZIndex);
                }

                UserEditLabel userLabel = jcInfo as UserEditLabel;
                if (userLabel != null)
                {
                    // Labels are read-only at run time.
                    userLabel.IsReadOnly = true;
                }

                // The control is added before its address is recorded, so even a control with no
                // address appears on the page.
                drawingHost.DrawingControl.Children.Add(ui);
                IDSPUserBase dspCtrl = jcInfo as IDSPUserBase;
                if (dspCtrl != null)
                {
                    IPAddress ip1 = IPAddress.Parse("0.0.0.0");
                    if (dspCtrl.IPAddr != "0.0.0.0" && IPAddress.TryParse(dspCtrl.IPAddr, out ip1))
                    {
                        lock (this.iPAddrs)
                        {
                            if (!this.iPAddrs.ContainsKey(ip1))
                            {
                                this.iPAddrs.Add(ip1, false);
                            }
                        }

                        IMeterReciver meterReciver = dspCtrl as IMeterReciver;
                        if (meterReciver != null)
                        {
                            // Meter receivers are indexed by "<address>_<ModuelID>", and the first
                            // receiver for a key stays. The dictionary is not cleared between
                            // loads.
                            string key = dspCtrl.IPAddr + "_" + dspCtrl.ModuelID;
                            if (!this.dicMeterDispathch.ContainsKey(key))
                            {
                                this.dicMeterDispathch.Add(key, meterReciver);
                            }
                        }
                    }
                }

                PresetButton presetBtn = jcInfo as PresetButton;
                if (presetBtn != null)
                {
                    IPAddress ip2 = IPAddress.Parse("0.0.0.0");
                    // Preset buttons add their address with the same rules as DSP controls, but
                    // are not meter receivers.
                    if (presetBtn.IPAddr != "0.0.0.0" && IPAddress.TryParse(presetBtn.IPAddr, out ip2))
                    {
                        lock (this.iPAddrs)
                        {
                            if (!this.iPAddrs.ContainsKey(ip2))
                            {
                                this.iPAddrs.Add(ip2, false);
                            }
                        }
                    }
                }

                UserComboBox combobox = jcInfo as UserComboBox;
                if (combobox != null)
                {
                    // comboBoxList feeds preset names in OldVer and UpdateStatusV1.
                    this.comboBoxList.Add(combobox);
                }

                var jumpBtn = jcInfo as UserJumpPageButton;
                if (jumpBtn != null)
                {
                    jumpBtn.IsEnabled = true;
                    // A jump selects the page at JumpPageInfo.PageIndex in ListDoc only when that
                    // page's title still equals PageName. A page that is missing or titled
                    // differently is left alone.
                    jumpBtn.Clicked += (s, e) =>
                    {
                        if (jumpBtn.JumpPageInfo != null && this.ListDoc.Count > jumpBtn.JumpPageInfo.PageIndex &&
                            this.ListDoc[jumpBtn.JumpPageInfo.PageIndex].Title == jumpBtn.JumpPageInfo.PageName)
                        {
                            this.ListDoc[jumpBtn.JumpPageInfo.PageIndex].IsSelected = true;
                        }
                    };
                }
            }

            // The drawing's ActionManager is cleared after the page's controls have been added.
            if (drawingHost.DrawingControl.Drawing != null)
            {
                drawingHost.DrawingControl.Drawing.ActionManager.Clear();
            }
        }
        #endregion

        /// <summary>
        /// The known device search.
        /// </summary>
        private void KnowDeviceSearch()
        {
            // For each device in the shared DeviceListViewModel, a NICSelectHelper chooses a local
            // interface for its address. In the callback, the device's UDP helper is bound to that
            // local address, then login and a full status request are sent.
            foreach (Device item in CommonData.DeviceListViewModel.DeviceList)
            {
                Device device = item;
                NICSelectHelper selectHelper = new NICSelectHelper();
                // The local copy ties each callback to its own device.
                selectHelper.StartSelect(device.IPAddr, selectedIP =>
                {
                    if (UDPCollection.DicUDPHelper.ContainsKey(device.IPAddr))
                    {
                        // Devices with no UDP helper are skipped. Helpers exist only for addresses
                        // that initParams has seen on the loaded pages.
                        UDPCollection.DicUDPHelper[device.IPAddr].UdpSetLocalIP(selectedIP.Address);
                        CmdManager.LoginDev(device.IPAddr);
                        CmdManager.GetAllInfoV2(device.IPAddr);
                        CommonMsgManager.NotfyGetCmdInfoREQ(null);
                    }
                });
            }
        }

        /// <summary>
        /// 全屏显示方法。
        /// </summary>
        public void FullScreen()
        {
            // The window is restored first, then made borderless, then maximized, so the maximize
            // applies to the borderless window.
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            Application.Current.MainWindow.WindowStyle = WindowStyle.None;
            Application.Current.MainWindow.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// 取消全屏显示方法。
        /// </summary>
        public void EndFullScreen()
        {
            // The border comes back before the state is reset to Normal.
            Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
            Application.Current.MainWindow.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// The initialize info.
        /// </summary>
        /// <param name="ipaddr">The device ip address.</param>
        public void initParams(IPAddress ipaddr)
        {
            // Creates, once per address, the four per-device objects other code looks up by
            // address: a UDP helper, a MsgManager, the MainViewModels and a DSPParamConfig.
            // Calling it again for a known address changes nothing.
            lock (UDPCollection.DicUDPHelper)
            {
                if (!UDPCollection.DicUDPHelper.ContainsKey(ipaddr))
                {
                    UDPSingle newUDPInfo = new UDPSingle(ipaddr);
                    UDPCollection.DicUDPHelper.Add(ipaddr, newUDPInfo);
                }
            }

            lock (HelperCollection.DicMsgManager)
            {
                if (!HelperCollection.DicMsgManager.ContainsKey(ipaddr))
                {
                    MsgManager newMgrInfo = new MsgManager();
                    HelperCollection.DicMsgManager.Add(ipaddr, newMgrInfo);
                    // The MsgManager is started on the UI dispatcher. Its handlers are attached
                    // only at creation, so each device's events reach this view model once.
                    newMgrInfo.Start(Application.Current.Dispatcher);
                    newMgrInfo.DevLoginRes += this.MsgManager_DevLoginRes;
                    newMgrInfo.AllInfoGetted += this.MsgManager_AllInfoGetted;
                    newMgrInfo.VideoMixerGetted += this.MsgManager_VideoMixerGetted;
                    newMgrInfo.HostMicInfoGetted += this.MsgManager_HostMicInfoGetted;
                    newMgrInfo.MatrixInfoReportted += this.MsgManager_MatrixInfoReportted;
                    newMgrInfo.NotifyGetSence += this.MsgManager_NotifyGetSence;
                    newMgrInfo.GroupSetRes += this.MsgManager_GroupSetRes;
                }
            }

            lock (CommonData.DicMainViewModels)
            {
                if (!CommonData.DicMainViewModels.ContainsKey(ipaddr))
                {
                    // MainViewModels takes the MsgManager created in the block above, so these
                    // blocks have to stay in this order.
                    MainViewModels newMainCtrl = new MainViewModels(HelperCollection.DicMsgManager[ipaddr], ipaddr);
                    CommonData.DicMainViewModels.Add(ipaddr, newMainCtrl);
                }
            }

            // The same DSPParamConfig entry may already have been made by
            // EventHelper_DevicesGetted, in which case it is kept.
            lock (DSPParamConfigCollection.DicDSPParamConfig)
            {
                if (!DSPParamConfigCollection.DicDSPParamConfig.ContainsKey(ipaddr))
                {
                    DSPParamConfig dspParamConfig = new DSPParamConfig();
                    DSPParamConfigCollection.DicDSPParamConfig.Add(ipaddr, dspParamConfig);
                }
            }
        }

        /// <summary>
        /// The MsgManager_DevLoginRes.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MsgManager_DevLoginRes(object sender, NetEventArgs e)
        {
            // A login reply triggers the full status request. Its answer arrives in
            // MsgManager_AllInfoGetted.
            CmdManager.GetAllInfoV2(e.IP);
        }

        /// <summary>
        /// The MsgManager_AllInfoGetted.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MsgManager_AllInfoGetted(object sender, NetEventArgs e)
        {
            try
            {
                // Two status layouts exist, chosen by the version string: sInfo_status_v1 sets
                // isv1 and sInfo_status does not. An unknown version leaves 64 empty masks and
                // channel counts of 0.
                mixer_intput_mask[] masks = new mixer_intput_mask[64];
                int txchannel = 0;
                int rxchannel = 0;
                bool isv1 = false;
                // Versions are compared as strings against each struct's Version.
                if (e.ver.ToString() == sInfo_status_v1.Version)
                {
                    sInfo_status_v1 staus = (sInfo_status_v1)(e.obj);
                    masks = staus.mixer_mask;
                    txchannel = staus.ntxchannels;
                    rxchannel = staus.nrxchannels;
                    isv1 = true;
                }
                else if (e.ver.ToString() == sInfo_status.Version)
                {
                    sInfo_status staus = (sInfo_status)e.obj;
                    masks = staus.mixer_mask;
                    txchannel = staus.ntxchannels;
                    rxchannel = staus.nrxchannels;
                }

                // A device already online only calls StartPuls again. Otherwise it is marked
                // online, using its search entry when there is one.
                if (UserRun.Models.DevManager.OnlinedDevices.ContainsKey(e.IP))
                {
                    UserRun.Models.DevManager.OnlinedDevices[e.IP].StartPuls(); 
                }
                else
                {
                    // Without a search entry, a minimal Device is built from the reporting address
                    // alone.
                    var dev = this.DeviceList.FirstOrDefault(c => c.IPAddr.Equals(e.IP));
                    if (dev == null)
                    {
                        Device localdev = new Device(new devInfo() { ipaddr = e.IP.GetAddressBytes(), netmask = new byte[4] { 255, 255, 0, 0 } });
                        localdev.IsOnline = System.Windows.Visibility.Visible;
                        UserRun.Models.DevManager.OnlinedDevices.Add(e.IP, localdev);
                        localdev.StartPuls();
                    }
                    else
                    {
                        dev.IsOnline = System.Windows.Visibility.Visible;
                        UserRun.Models.DevManager.OnlinedDevices.Add(e.IP, dev);
                        dev.StartPuls();
                    }

                    // Status indicators for this address switch to Normal, or to BackUp when
                    // configured as backup, the first time the device comes online.
                    var serviceTCP = this.deviceInfo.Where(a => a.IPAddr.Equals(e.IP.ToString()));
                    foreach (var item in serviceTCP)
                    {
                        item.DeviceStatus = item.UserDeviceHB == Enum_UserDeviceHB.Backup ? Enum_UserDeviceStatus.BackUp : Enum_UserDeviceStatus.Normal;
                    }
                }

                // A device already logged in takes the short path: refresh the mixer mask and
                // channel state, then return. Channel counts, IsSendToDevice, level reports and
                // the matrix read-back ran on its first reply and are not repeated.
                if (CommonData.DicMainViewModels.ContainsKey(e.IP))
                {

                    var mainModelLogined = CommonData.DicMainViewModels[e.IP];
                    // IsLogined is set further down on the first reply, so this branch handles the
                    // later ones.
                    if (mainModelLogined.IsLogined) //已经连接  
                    {
                        var localParam = ParamManagerCollection.DicParamManager[e.IP];

                        tag_setup tagSetup = new tag_setup(0);
                        tagSetup.mainmixer.input_mask = masks;
                        // The mask is applied before the channel status so the matrix is current
                        // when listeners are notified.
                        localParam.AnalysisTop(e.IP, tagSetup);
                        if (isv1)
                        {
                            this.UpdateStatusV1(e);
                            CommonLib.getChannelName(e.IP, 0, mainModelLogined);
                            CommonLib.getChannelName(e.IP, 1, mainModelLogined);
                        }
                        else
                        {
                            this.OldVer(e);
                        }

                        // The short path ends here.
                        return;
                    }
                }

                // First reply: channel totals are split in half between the LOCAL and DANTE
                // counts. rxchannel 16 gives 8 and 8, and integer division makes 17 also 8 and 8.
                if (!ParamManagerCollection.DicParamManager.ContainsKey(e.IP))
                {
                    ParamManager localParam = new ParamManager();
                    localParam.InitParam(e.IP);
                    localParam.InitNotifyValue();
                    ParamManagerCollection.DicParamManager.Add(e.IP, localParam);
                    // The DicDSPParamConfig indexer needs an entry for the address, which
                    // initParams creates.
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].LOCALINPUTNUM = rxchannel / 2;
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].DANTEINPUTNUM = rxchannel / 2;
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].LOCALOUTPUTNUM = txchannel / 2;
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].DANTEOUTPUTNUM = txchannel / 2;
                    tag_setup tagSetup = new tag_setup(0);
                    tagSetup.mainmixer.input_mask = masks;
                    localParam.AnalysisTop(e.IP, tagSetup);
                }
                else
                {
                    // An existing ParamManager, for example from a search reply, keeps its object
                    // but gets the counts from this reply.
                    ParamManager localParam = ParamManagerCollection.DicParamManager[e.IP];
                    tag_setup tagSetup = new tag_setup(0);
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].LOCALINPUTNUM = rxchannel / 2;
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].DANTEINPUTNUM = rxchannel / 2;
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].LOCALOUTPUTNUM = txchannel / 2;
                    DSPParamConfigCollection.DicDSPParamConfig[e.IP].DANTEOUTPUTNUM = txchannel / 2;
                    tagSetup.mainmixer.input_mask = masks;
                    localParam.AnalysisTop(e.IP, tagSetup);
                }

                // Channel and preset state is applied only after the counts and mask are in place.
                if (isv1)
                {
                    this.UpdateStatusV1(e);
                }
                else
                {
                    this.OldVer(e);
                }

                // IsLogined is set here, so the next reply from this device takes the short path
                // above.
                if (CommonData.DicMainViewModels.ContainsKey(e.IP))
                {
                    var mainModel = CommonData.DicMainViewModels[e.IP];
                    mainModel.IsLogined = true;

                    if (isv1)
                    {
                        CommonLib.getChannelName(e.IP, 0, mainModel);
                        CommonLib.getChannelName(e.IP, 1, mainModel);
                    }
                }

                if (ParamManagerCollection.DicParamManager.ContainsKey(e.IP))
                {
                    // IsSendToDevice is switched on only after the state above has been applied.
                    ParamManagerCollection.DicParamManager[e.IP].IsSendToDevice = true;
                }

                // Level reports and the full matrix gain read-back start last.
                CmdManager.StartLevelNotify(e.IP, string.Empty);
                this.GetMatrixTotalInfo(e.IP);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The MsgManager_VideoMixerGetted.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MsgManager_VideoMixerGetted(object sender, NetEventArgs e)
        {
            // Video mixer reports with no payload are ignored. Otherwise the device's ParamManager
            // must exist.
            if (e.obj == null)
            {
                return;
            }
            else
            {
                // The payload has to be a tag_videoXixer.
                ParamManagerCollection.DicParamManager[e.IP].AnalysisVideoMixer((tag_videoXixer)e.obj);
            }
        }

        /// <summary>
        /// The MsgManager_HostMicInfoGetted.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MsgManager_HostMicInfoGetted(object sender, NetEventArgs e)
        {
            if (e.obj == null)
            {
                return;
            }
            else
            {
                // A host microphone report updates both the status indicators and the microphone
                // buttons of that address.
                this.DeviceInfo(e.IP.ToString(), (tag_hostMicInfo)e.obj);
                this.MicInfo(e.IP.ToString(), (tag_hostMicInfo)e.obj);
            }
        }

        /// <summary>
        /// The MicInfo.
        /// </summary>
        /// <param name="ip">The ip.</param>
        /// <param name="hostMicInfo">The hostMicInfo.</param>
        private void MicInfo(string ip, tag_hostMicInfo hostMicInfo)
        {
            // Only microphones with this address are touched. The others are skipped.
            foreach (var item in this.micList)
            {
                if (item.IPAddr != ip.ToString())
                {
                    continue;
                }
                else
                {
                    // IsCanSend is cleared around the IsChecked update and set back to true
                    // afterwards.
                    item.IsCanSend = false;
                    // A microphone is on when its MicNo, cast to short, appears in
                    // chair_vip_mic_no or open_de_mic_no.
                    if (hostMicInfo.chair_vip_mic_no.Contains((short)(item.MicNo)) || hostMicInfo.open_de_mic_no.Contains((short)(item.MicNo)))
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }

                    item.IsCanSend = true;
                }
            }
        }

        /// <summary>
        /// The DeviceInfo.
        /// </summary>
        /// <param name="ip">the ip.</param>
        /// <param name="hostMicInfo">the hostMicInfo.</param>
        private void DeviceInfo(string ip, tag_hostMicInfo hostMicInfo)
        {
            // Audio-type indicators show Normal or BackUp on any report. The others show Error
            // unless host_status is 0.
            foreach (UserDeviceStatus item in this.deviceInfo)
            {
                if (item.IPAddr != ip.ToString())
                {
                    continue;
                }
                else if (item.UserDeviceType == Enum_UserDeviceType.Audio)
                {
                    // The BackUp status is chosen only for indicators configured with UserDeviceHB
                    // Backup.
                    item.DeviceStatus = item.UserDeviceHB == Enum_UserDeviceHB.Backup ? Enum_UserDeviceStatus.BackUp : Enum_UserDeviceStatus.Normal;
                }
                else if (hostMicInfo.host_status == 0)
                {
                    item.DeviceStatus = item.UserDeviceHB == Enum_UserDeviceHB.Backup ? Enum_UserDeviceStatus.BackUp : Enum_UserDeviceStatus.Normal;
                }
                else
                {
                    // Any non-zero host_status counts as an error for non-audio indicators.
                    item.DeviceStatus = Enum_UserDeviceStatus.Error;
                }
            }
        }

        /// <summary>
        /// The MsgManager_MatrixInfoReportted.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MsgManager_MatrixInfoReportted(object sender, NetEventArgs e)
        {
            if (e.obj == null)
            {
                return;
            }
            else
            {
                try
                {
                    // A pushed matrix report replaces only the mixer mask, through a fresh
                    // tag_setup, and then raises matrix-info listeners. Failures are swallowed.
                    tag_sMixer value = (tag_sMixer)e.obj;
                    ParamManager paramManager = ParamManagerCollection.DicParamManager[e.IP];
                    tag_setup tagsetup = new tag_setup(0);
                    tagsetup.mainmixer.input_mask = value.mixer_mask;
                    paramManager.AnalysisTop(e.IP, tagsetup);
                    // Listeners are raised after AnalysisTop, so they see the new mask.
                    HelperCollection.DicMsgManager[e.IP].NotfyMatrixInfoGetted();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The EventHelper_NotifyGetSence.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MsgManager_NotifyGetSence(object sender, NetEventArgs e)
        {
            // On a scene notice the full status is read again. The shared request event is raised
            // with this address, while KnowDeviceSearch raises it with null.
            CmdManager.GetAllInfoV2(e.IP);
            NetEventArgs netEventArgs = new NetEventArgs();
            netEventArgs.IP = e.IP;
            // The event carries only the address, with no payload.
            CommonMsgManager.NotfyGetCmdInfoREQ(netEventArgs);
        }

        /// <summary>
        /// The EventHelper_GroupSetRes.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the event args.</param>
        private void MsgManager_GroupSetRes(object sender, NetEventArgs e)
        {
            // Group replies from devices without a ParamManager are dropped.
            if (!ParamManagerCollection.DicParamManager.ContainsKey(e.IP))
            {
                return;
            }

            // The stored group table is updated before NotifyMsg_GroupSetted, so the GroupSetted
            // handler here repaints from the new table.
            this.SetParamManagerData(e.IP, (byte[])e.obj);
            HelperCollection.DicMsgManager[e.IP].NotifyMsg_GroupSetted(e);
        }

        /// <summary>
        /// The set param manager data.
        /// </summary>
        /// <param name="ip">the ip.</param>
        /// <param name="buf">the buf.</param>
        private void SetParamManagerData(IPAddress ip, byte[] buf)
        {
            try
            {
                // The buffer is tried as tag_group first. If that gives null it is tried as
                // tag_group_bd and converted. Any error leaves the stored group unchanged.
                object tag_struct = DataPack.ToStruct(buf, typeof(tag_group));
                if (tag_struct != null)
                {
                    ParamManagerCollection.DicParamManager[ip].TagSetup.group = (tag_group)tag_struct;
                }
                else
                {
                    // The second layout is only tried when the first returned null, not when it
                    // threw.
                    tag_struct = DataPack.ToStruct(buf, typeof(tag_group_bd));
                    if (tag_struct != null)
                    {
                        ParamManagerCollection.DicParamManager[ip].TagSetup.group = this.ConvertToTagGroup((tag_group_bd)tag_struct);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The convert to tag group.
        /// </summary>
        /// <param name="bd">the bd.</param>
        /// <returns>The tag group.</returns>
        private tag_group ConvertToTagGroup(tag_group_bd bd)
        {
            // Only the two group arrays are carried over, as shared references rather than copies.
            // Other tag_group fields keep their defaults.
            tag_group group = new tag_group()
            {
                input_group = bd.input_group,
                output_group = bd.output_group
            };

            return group;
        }

        /// <summary>
        /// 成组的chan触发属性改变
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void InputGroupDataChanged(object sender, NetEventArgs e)
        {
            // Passes a gain or mute change from one grouped input to every input of the same
            // device and group.
            ChanInput chanInput = sender as ChanInput;

            // Channels not in a group, with GroupIndex below 0, change nothing.
            if (chanInput == null || chanInput.GroupIndex < 0)
            {
                return;
            }

            IPAddress devIP = chanInput.DevIP;
            int groupIndex = chanInput.GroupIndex;
            if (!ParamManagerCollection.DicParamManager.ContainsKey(devIP))
            {
                return;
            }

            var infos = InputViewModel.InputModel(devIP).ChanInputList;
            // e.obj names the changed property. "gain" and "mute" are handled, and anything else
            // is ignored.
            if (e.obj.ToString() == "gain")
            {
                lock (ParamManagerCollection.DicParamManager[chanInput.DevIP].IsGroupValueChanged)
                {
                    // IsGroupValueChanged is true for the whole loop and false again after it.
                    ParamManagerCollection.DicParamManager[chanInput.DevIP].IsGroupValueChanged = true;

                    foreach (var item in infos)
                    {
                        if (item.GroupIndex == groupIndex)
                        {
                            // Each peer's handler is removed while it is written and then
                            // re-added, so writing its Gain does not start another round from that
                            // peer. The sender is in the list too and gets its own value back.
                            item.GroupDataChanged -= this.InputGroupDataChanged;
                            INotifyValue value1 = item.N_Gain;
                            if (value1 != null)
                            {
                                if (ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic.ContainsKey(value1))
                                {
                                    NotifyValueInfo info = ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic[value1];
                                    // NotSendToDevice is set true only around the write. A peer
                                    // whose field is already flagged is not written at all.
                                    if (!info.FieldInfo.NotSendToDevice)
                                    {
                                        info.FieldInfo.NotSendToDevice = true;
                                        item.Gain = chanInput.Gain;
                                        info.FieldInfo.NotSendToDevice = false;
                                    }
                                }
                            }

                            item.GroupDataChanged += this.InputGroupDataChanged;
                        }
                    }

                    // Reset after the loop. If a write throws, the flag is left set.
                    ParamManagerCollection.DicParamManager[chanInput.DevIP].IsGroupValueChanged = false;
                }
            }
            else if (e.obj.ToString() == "mute")
            {
                // Mute follows the same path as gain, using N_Mute and Mute.
                lock (ParamManagerCollection.DicParamManager[chanInput.DevIP].IsGroupValueChanged)
                {
                    ParamManagerCollection.DicParamManager[chanInput.DevIP].IsGroupValueChanged = true;

                    foreach (var item in infos)
                    {
                        if (item.GroupIndex == groupIndex)
                        {
                            item.GroupDataChanged -= this.InputGroupDataChanged;
                            INotifyValue value1 = item.N_Mute;
                            if (value1 != null)
                            {
                                if (ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic.ContainsKey(value1))
                                {
                                    NotifyValueInfo info = ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic[value1];
                                    if (!info.FieldInfo.NotSendToDevice)
                                    {
                                        info.FieldInfo.NotSendToDevice = true;
                                        item.Mute = chanInput.Mute;
                                        info.FieldInfo.NotSendToDevice = false;
                                    }
                                }
                            }

                            item.GroupDataChanged += this.InputGroupDataChanged;
                        }
                    }

                    ParamManagerCollection.DicParamManager[chanInput.DevIP].IsGroupValueChanged = false;
                }
            }
        }

        /// <summary>
        /// The output group data changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The args.</param>
        private void OutputGroupDataChanged(object sender, NetEventArgs e)
        {
            // Output mirror of InputGroupDataChanged, using OutputViewModel's list and
            // OutputGroupDataChanged.
            ChanOutput chanOutput = sender as ChanOutput;

            if (chanOutput == null || chanOutput.GroupIndex < 0)
            {
                return;
            }

            IPAddress devIP = chanOutput.DevIP;
            int groupIndex = chanOutput.GroupIndex;
            if (!ParamManagerCollection.DicParamManager.ContainsKey(devIP))
            {
                return;
            }

            var infos = OutputViewModel.OutputModel(devIP).ChanOutputList;
            // The same "gain" and "mute" names select the property.
            if (e.obj.ToString() == "gain")
            {
                lock (ParamManagerCollection.DicParamManager[chanOutput.DevIP].IsGroupValueChanged)
                {
                    ParamManagerCollection.DicParamManager[chanOutput.DevIP].IsGroupValueChanged = true;

                    foreach (var item in infos)
                    {
                        if (item.GroupIndex == groupIndex)
                        {
                            // The handler is taken off each peer while it is written, as on the
                            // input side.
                            item.GroupDataChanged -= this.OutputGroupDataChanged;
                            INotifyValue value1 = item.N_Gain;
                            if (value1 != null)
                            {
                                if (ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic.ContainsKey(value1))
                                {
                                    NotifyValueInfo info = ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic[value1];
                                    if (!info.FieldInfo.NotSendToDevice)
                                    {
                                        info.FieldInfo.NotSendToDevice = true;
                                        item.Gain = chanOutput.Gain;
                                        info.FieldInfo.NotSendToDevice = false;
                                    }
                                }
                            }

                            item.GroupDataChanged += this.OutputGroupDataChanged;
                        }
                    }

                    ParamManagerCollection.DicParamManager[chanOutput.DevIP].IsGroupValueChanged = false;
                }
            }
            else if (e.obj.ToString() == "mute")
            {
                lock (ParamManagerCollection.DicParamManager[chanOutput.DevIP].IsGroupValueChanged)
                {
                    ParamManagerCollection.DicParamManager[chanOutput.DevIP].IsGroupValueChanged = true;

                    foreach (var item in infos)
                    {
                        if (item.GroupIndex == groupIndex)
                        {
                            item.GroupDataChanged -= this.OutputGroupDataChanged;
                            INotifyValue value1 = item.N_Mute;
                            if (value1 != null)
                            {
                                if (ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic.ContainsKey(value1))
                                {
                                    NotifyValueInfo info = ParamManagerCollection.DicParamManager[item.DevIP].NotifyValueDic[value1];
                                    if (!info.FieldInfo.NotSendToDevice)
                                    {
                                        info.FieldInfo.NotSendToDevice = true;
                                        item.Mute = chanOutput.Mute;
                                        info.FieldInfo.NotSendToDevice = false;
                                    }
                                }
                            }

                            item.GroupDataChanged += this.OutputGroupDataChanged;
                        }
                    }

                    ParamManagerCollection.DicParamManager[chanOutput.DevIP].IsGroupValueChanged = false;
                }
            }
        }

        /// <summary>
        /// The old ver.
        /// </summary>
        /// <param name="e">the event args.</param>
        private void OldVer(NetEventArgs e)
        {
            // Applies a full sInfo_status reply. It records the scene, copies every channel's
            // state and preset names, sets the scene, mixer mask, group tables and system mute,
            // then notifies matrix and group listeners and starts the mixer check.
            sInfo_status info = (sInfo_status)e.obj;
            if (CommonData.DicMainViewModels.ContainsKey(e.IP))
            {
                var mainModelLogined = CommonData.DicMainViewModels[e.IP];
                // The scene is kept per address for CommonMsgManager_BtnSavePresetClicked.
                if (this.iPSence.ContainsKey(e.IP))
                {
                    this.iPSence[e.IP] = info.current_scene;
                }
                else
                {
                    this.iPSence.Add(e.IP, info.current_scene);
                }

                var localParam = ParamManagerCollection.DicParamManager[e.IP];
                // IsChangeBySelf is set false before any model is written.
                localParam.IsChangeBySelf = false;
                var inputModel = InputViewModel.InputModel(e.IP);
                var index = 0;
                // Status entry n goes to list entry n, so the model lists must be at least as long
                // as the reply's arrays.
                foreach (var item in info.input_channel_status)
                {
                    inputModel.ChanInputList[index].ChanName = DataConvert.BytesToUTF8(item.name);
                    inputModel.ChanInputList[index].Link = (info.input_channel_status[index].link == 1) ? true : false;
                    // Values come in hundredths: a gain of -1250 becomes -12.5f. Link and mute are
                    // on only when the value is exactly 1.
                    inputModel.ChanInputList[index].Gain = info.input_channel_status[index].gain / 100.0f;
                    inputModel.ChanInputList[index].Mute = (info.input_channel_status[index].mute == 1) ? true : false;
                    inputModel.ChanInputList[index].MaxGain = info.input_channel_status[index].maxgain / 100.0f;
                    inputModel.ChanInputList[index].MinGain = info.input_channel_status[index].mingain / 100.0f;
                    index++;
                }

                // Outputs are copied the same way with their own index counter.
                var outputModel = OutputViewModel.OutputModel(e.IP);
                index = 0;
                foreach (var item in info.output_channel_status)
                {
                    outputModel.ChanOutputList[index].ChanName = DataConvert.BytesToUTF8(item.name);
                    outputModel.ChanOutputList[index].Link = (info.output_channel_status[index].link == 1) ? true : false;
                    outputModel.ChanOutputList[index].Gain = info.output_channel_status[index].gain / 100.0f;
                    outputModel.ChanOutputList[index].Mute = (info.output_channel_status[index].mute == 1) ? true : false;
                    outputModel.ChanOutputList[index].MaxGain = info.output_channel_status[index].maxgain / 100.0f;
                    outputModel.ChanOutputList[index].MinGain = info.output_channel_status[index].mingain / 100.0f;
                    index++;
                }

                // Every preset combo of this device gets names for the preset indices it lists, in
                // ascending order, skipping indices past the end of sName. Presets {3, 0} with two
                // names give an entry for 0 only.
                foreach (var preset in this.comboBoxList.Where(a => a.IPAddr == e.IP.ToString()))
                {
                    if (preset != null)
                    {
                        Dictionary<int, string> presetNames = new Dictionary<int, string>();
                        // Presets are sorted, so names are added from the lowest index up.
                        foreach (var item in preset.Preset.Presets.OrderBy(a => a))
                        {
                            if (info.sName.Length > item)
                            {
                                presetNames.Add(item, Lib.GetStringFromBytes(info.sName[item].name));
                            }
                        }

                        // The combo binds to the device's MainViewModels, which holds Sence.
                        preset.DataContext = CommonData.DicMainViewModels[IPAddress.Parse(preset.IPAddr)];
                        preset.SetPresetData(presetNames);
                    }
                }

                // IsLoadingParam is true only while Sence is written from the report.
                mainModelLogined.IsLoadingParam = true;
                mainModelLogined.Sence = info.current_scene;
                mainModelLogined.IsLoadingParam = false;

                tag_setup tagSetup = new tag_setup(0);
                // Mask and groups come from the report. The group arrays are written both directly
                // to the ParamManager and through AnalysisTop.
                tagSetup.mainmixer.input_mask = info.mixer_mask;
                tagSetup.group.input_group = info.input_group;
                tagSetup.group.output_group = info.output_group;
                // The ParamManager's group table is replaced before AnalysisTop and before
                // GroupSetted is raised below.
                ParamManagerCollection.DicParamManager[e.IP].TagSetup.group = tagSetup.group; // 修改设备信息
                localParam.AnalysisTop(e.IP, tagSetup);
                SystemSettingViewModel.Model(e.IP).Mute = (info.system_mute == 1) ? true : false;
                // Matrix listeners are raised before group listeners.
                HelperCollection.DicMsgManager[e.IP].NotfyMatrixInfoGetted();
                HelperCollection.DicMsgManager[e.IP].NotifyMsg_GroupSetted(e);
                // The mixer check starts last, after all state from the reply is in place.
                localParam.StartSendCheckMixerData();
            }
        }

        /// <summary>
        /// The update status of the v1 protocol.
        /// </summary>
        /// <param name="e">the event args.</param>
        private void UpdateStatusV1(NetEventArgs e)
        {
            // Same flow as OldVer for the v1 layout. Names and link are not read here; the caller
            // fetches names with CommonLib.getChannelName. Only the first combo of the device gets
            // preset names, and GroupSetted is not raised.
            sInfo_status_v1 info = (sInfo_status_v1)e.obj;
            if (CommonData.DicMainViewModels.ContainsKey(e.IP))
            {
                var mainModelLogined = CommonData.DicMainViewModels[e.IP];
                if (this.iPSence.ContainsKey(e.IP))
                {
                    this.iPSence[e.IP] = info.current_scene;
                }
                else
                {
                    this.iPSence.Add(e.IP, info.current_scene);
                }

                var localParam = ParamManagerCollection.DicParamManager[e.IP];
                localParam.IsChangeBySelf = false;
                var inputModel = InputViewModel.InputModel(e.IP);
                var outputModel = OutputViewModel.OutputModel(e.IP);
                var index = 0;
                // Only gain, mute and gain limits are copied for each input, again in hundredths
                // and by position.
                foreach (var item in info.input_channel_status)
                {
                    inputModel.ChanInputList[index].Gain = info.input_channel_status[index].gain / 100.0f;
                    inputModel.ChanInputList[index].Mute = (info.input_channel_status[index].mute == 1) ? true : false;
                    inputModel.ChanInputList[index].MaxGain = info.input_channel_status[index].maxgain / 100.0f;
                    inputModel.ChanInputList[index].MinGain = info.input_channel_status[index].mingain / 100.0f;
                    index++;
                }

                index = 0;
                foreach (var item in info.output_channel_status)
                {
                    outputModel.ChanOutputList[index].Gain = info.output_channel_status[index].gain / 100.0f;
                    outputModel.ChanOutputList[index].Mute = (info.output_channel_status[index].mute == 1) ? true : false;
                    outputModel.ChanOutputList[index].MaxGain = info.output_channel_status[index].maxgain / 100.0f;
                    outputModel.ChanOutputList[index].MinGain = info.output_channel_status[index].mingain / 100.0f;
                    index++;
                }

                // Only the first matching combo is filled, unlike OldVer, which fills every combo
                // of the device.
                var preset = this.comboBoxList.FirstOrDefault(a => a.IPAddr == e.IP.ToString());
                if (preset != null)
                {
                    Dictionary<int, string> presetNames = new Dictionary<int, string>();
                    foreach (var item in preset.Preset.Presets.OrderBy(a => a))
                    {
                        if (info.sName.Length > item)
                        {
                            presetNames.Add(item, Lib.GetStringFromBytes(info.sName[item].name));
                        }
                    }

                    preset.DataContext = CommonData.DicMainViewModels[IPAddress.Parse(preset.IPAddr)];
                    preset.SetPresetData(presetNames);
                }

                mainModelLogined.IsLoadingParam = true;
                mainModelLogined.Sence = info.current_scene;
                mainModelLogined.IsLoadingParam = false;

                tag_setup tagSetup = new tag_setup(0);
                tagSetup.mainmixer.input_mask = info.mixer_mask;
                // tagSetup.group comes from tag_setup(0), not from the report, so the stored group
                // table is replaced with what that constructor provides.
                ParamManagerCollection.DicParamManager[e.IP].TagSetup.group = tagSetup.group; // 修改设备信息
                localParam.AnalysisTop(e.IP, tagSetup);
                SystemSettingViewModel.Model(e.IP).Mute = (info.system_mute == 1) ? true : false;
                HelperCollection.DicMsgManager[e.IP].NotfyMatrixInfoGetted();
                localParam.StartSendCheckMixerData();
            }
        }
    }
}
