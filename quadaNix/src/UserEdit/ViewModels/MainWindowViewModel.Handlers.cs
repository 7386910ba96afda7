using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.Protocol;
using quadaNix.GFigure;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models;
using quadaNix.Theme;
using quadaNix.Theme.CDock.Layout;
using quadaNix.UI;
using SimpleMvvmToolkit;
using quadaNix.GFigure.Models.DSP;
using quadaNix.UI.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Point = System.Windows.Point;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using Enum_DeviceIdom = quadaNix.Main.Models.Enum_DeviceIdom;
using Enum_DSPModuleType = quadaNix.GFigure.Models.DSP.Enum_DSPModuleType;
using Enum_TemplateApplyMode = quadaNix.Main.Models.Enum_TemplateApplyMode;
namespace UserEdit.ViewModels {
    public partial class MainWindowViewModel : ViewModelBase<MainWindowViewModel>
    {
        /// <summary>
        /// Page menu entries for the layer panel, one per document tab. RemoveInvalidPages and
        /// UpdatePannePage prune and reorder it so that entry i carries a Name equal to the title
        /// of the pane's i-th document.
        /// </summary>
        private readonly ObservableCollection<PageLayerMenu> _layerPages;

        /// <summary>
        /// Docked panes keyed by layout type. ShowLayout and HideLayout act only on types present
        /// here and ignore any other.
        /// </summary>
        private Dictionary<Enum_LayoutType, LayoutAnchorable> dicAchorable;

        /// <summary>
        /// Highest number used in generated "Application" page titles. AddFileExecute reuses a free
        /// number up to it before raising it, and ParseProject pre-increments it for pages saved
        /// without a PageTitle.
        /// </summary>
        private int docId = 1;

        /// <summary>
        /// Document pane whose children the grid and ruler toggles walk; each child's Content is
        /// cast to DrawingHost.
        /// </summary>
        private LayoutDocumentPane _docPane;

        /// <summary>
        /// Page size used by RotateExecute as scratch storage. Each rotation overwrites both values
        /// with the swapped size of the current page, so the 1920 by 1080 start values matter only
        /// until the first rotation.
        /// </summary>
        private int _displayPageWidthSetting = 1920;
        private int _displayPageHeightSetting = 1080;

        /// <summary>
        /// Lock shared by CollectUpgradeData and HandleDocPaneChildCollectionUpdate, so collecting
        /// save data and pruning or reordering the layer page menus never run at the same time.
        /// </summary>
        private readonly object obj = new object();

        #region 属性
        
        /// <summary>
        /// Context menu visibility starts hidden; the state methods below recompute these values
        /// from the selection each time a resize box menu opens.
        /// </summary>
        private Visibility _SaveStyleVisible = Visibility.Hidden;

        private Visibility _EditCommandcMdVisible = Visibility.Hidden;

        private Visibility _groupLockVisible = Visibility.Hidden;

        private bool _toolbarVisible = true;

        #region 复位，重做

        #endregion
        #endregion

        #region 视图操作
        /// <summary>
        /// 显示 / 隐藏网络线
        /// </summary>
        /// <param name="isVisible"></param>
        private void RulerVisibleStateChanged(bool isVisible)
        {
            // Applies to every open page, not only the active one. The grid uses Hidden rather
            // than Collapsed when off, so it keeps its layout space.
            foreach (LayoutDocument layoutDocument in _docPane.Children)
            {
                (layoutDocument.Content as DrawingHost).DrawingControl.GridVisible = isVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }
        /// <summary>
        /// 显示 / 隐藏 横纵标尺
        /// </summary>
        /// <param name="isVisible"></param>
        private void VisibilityStateChanged(bool isVisible)
        {
            // The rulers use Collapsed when off, which, unlike the grid's Hidden, frees the layout
            // space they took.
            foreach (LayoutDocument layoutDocument in _docPane.Children)
            {
                (layoutDocument.Content as DrawingHost).HRuler.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                (layoutDocument.Content as DrawingHost).VRuler.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region 菜单栏命令
        #region 文件
        
        #region 新建组件
        #endregion

        #region 保存项目
        #endregion

        #region 打开项目
        #endregion
        #endregion

        #region 编辑
        #region 复位，重做
        #endregion
        #endregion

        #region 微调
        #endregion

        #region 置顶置底

        #endregion

        #region 组合/取消组合

        #endregion

        #region 样式

        #endregion

        #region 等距微调

        #endregion
        #endregion

        #region 组态
        /// <summary>
        /// Compile is forwarded to the main window view model kept in CommonData. When none is
        /// registered the method returns before OnCompile, so the local notification follows only a
        /// forwarded compile.
        /// </summary>
        private void CompileCmdExcute() {
            if (quadaNix.UI.CommonData.CMainWindowViewModel == null)
            {
                return;
            }
            quadaNix.UI.CommonData.CMainWindowViewModel.CompileProject();
            OnCompile();
        }

        /// <summary>
        /// Same pattern as compile: the unrun request is forwarded first, and OnUnrunProject runs
        /// only when a main window view model exists.
        /// </summary>
        private void UnrunProjectCmdExcute() {
            if (quadaNix.UI.CommonData.CMainWindowViewModel == null)
            {
                return;
            }
            quadaNix.UI.CommonData.CMainWindowViewModel.UnrunProject();
            OnUnrunProject();
        }

        /// <summary>
        /// Pushing the archive has no local follow-up step, unlike compile and unrun.
        /// </summary>
        private void PushArchiveCmdExcute() {
            if (quadaNix.UI.CommonData.CMainWindowViewModel == null) return;
            quadaNix.UI.CommonData.CMainWindowViewModel.ConnectAndPushArchive();
        }

        /// <summary>
        /// Enables or disables every figure on every page in ListDoc, skipping pages whose drawing
        /// has not been created yet. On enable each figure is also deselected, so no selection from
        /// before the lock survives.
        /// </summary>
        private void SetUserEditLock(bool isEnabled)
        {
            foreach (LayoutDocument layoutDocument in ListDoc)
            {
                DrawingHost drawingHost = layoutDocument.Content as DrawingHost;
                var drawing = drawingHost.DrawingControl.Drawing;
                if (drawing != null)
                {
                    foreach (ControlBase figure in drawing.Figures)
                    {
                        figure.IsEnabled = isEnabled;
                        if (isEnabled)
                        {
                            figure.Selected = false;
                        }
                    }
                }
            }
        }

        private void GenPageButtonCmdExcute()
        {
        }
        #endregion

        #region 帮助

        private void AboutCmdExcute()
        {
        }
        #endregion

        #region 样式管理


        #endregion

        #region 右键菜单

        #region 编辑脚本

        private void EditCommandCmdExecute()
        {
            // Only the first selected control is edited, and EditCommandButtonState shows this
            // menu only for a single selection. A UserButton gets its ListCmd as the whole data
            // context. The check and volume buttons get the control itself, with SystemCmd bound
            // to the system command panel, and the check button's ListCmd bound to its grid. Other
            // types open nothing. Each dialog is modal and centred on the main window.
            var currentSelectedMenus=CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().FirstOrDefault();
            if (currentSelectedMenus == null) return;
            switch (currentSelectedMenus.ControlType)
            {
                case ControlType.UserButton:
                    wnd_editCommand wnd_btn = new wnd_editCommand();
                    wnd_btn.Owner = Application.Current.MainWindow;
                    wnd_btn.WindowStartupLocation=WindowStartupLocation.CenterOwner;
                    wnd_btn.DataContext = ((UserButton)currentSelectedMenus).ListCmd;
                    wnd_btn.ShowDialog();
                    break;
                case ControlType.UserCheckButton:
                    wnd_editCheckBtnCommand wnd_checkBtn = new wnd_editCheckBtnCommand();
                    wnd_checkBtn.Owner = Application.Current.MainWindow;
                    wnd_checkBtn.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    wnd_checkBtn.DataContext = currentSelectedMenus;
                    wnd_checkBtn.pannel_systemcmd.DataContext = ((UserCheckButton)currentSelectedMenus).SystemCmd;
                    wnd_checkBtn.dg.DataContext = ((UserCheckButton)currentSelectedMenus).ListCmd;
                    wnd_checkBtn.ShowDialog();
                    break;
                case ControlType.UserVolumeButton:
                    wnd_editVolumeBtnCommand wnd_volumeBtn = new wnd_editVolumeBtnCommand();
                    wnd_volumeBtn.Owner = Application.Current.MainWindow;
                    wnd_volumeBtn.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    wnd_volumeBtn.DataContext = currentSelectedMenus;
                    wnd_volumeBtn.pannel_systemcmd.DataContext = ((UserVolumeButton)currentSelectedMenus).SystemCmd;
                    wnd_volumeBtn.ShowDialog();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 按组编辑

        #region 添加组锁

        private void GroupLockCmdExecute()
        {
            // Puts every selected UserCheckButton into one interlock group by giving each of them
            // the same fresh GUID string as GroupName; other selected types are left as they are.
            // Example: three check buttons and a label are selected, so the three share one new
            // name and the label is untouched.
            var currentSelectedMenus = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            string groupName = Guid.NewGuid().ToString();
            foreach (var item in currentSelectedMenus)
            {
                if (item is UserCheckButton)
                {
                    ((UserCheckButton)item).GroupName = groupName;
                }
            }
        }

        private void UnGroupLockCmdExecute()
        {
            // An empty GroupName takes only the selected buttons out of their group; unselected
            // buttons keep the old name and stay interlocked with each other.
            var currentSelectedMenus = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            foreach (var item in currentSelectedMenus)
            {
                if (item is UserCheckButton)
                {
                    ((UserCheckButton)item).GroupName = "";
                }
            }
        }
        #endregion

        #region 组合
        /// <summary>
        /// 组合
        /// </summary>
        private void GroupExecute()
        {
            // A fresh GUID string on each call gives each grouping its own id, even when the same
            // controls are grouped again.
            var currentSelectedMenus = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();

            //生成一个Guid
            string groupId = Guid.NewGuid().ToString();
            CommonData.MCurrentDrawingHost.DrawingControl.Drawing.Group(currentSelectedMenus, groupId);
        }

        private void UnGroupExecute()
        {
            // The group id of the first selected control decides. If that control has none,
            // nothing happens; otherwise Drawing.Group is called for the whole selection with an
            // empty id. The first item itself satisfies the Any test whenever its id is non-empty.
            var selected = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            var groupId = selected.FirstOrDefault().GroupID;
            if (string.IsNullOrEmpty(groupId))
            {
                return;
            }
            if (selected.Any(i => !string.IsNullOrEmpty(i.GroupID) && i.GroupID.Equals(groupId)))
            {
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.Group(selected, "");
            }
        }
        #endregion 
        #endregion

        #region 样式

        /// <summary>
        /// 保存样式
        /// </summary>
        void SaveStyleExcute()
        {
            // Each selected control saves a style under the typed name. A control that already has
            // a style of that name saves it instead as the name followed by its StyleList count
            // plus one: "Blue" with two styles already listed becomes "Blue3". Nothing is saved
            // when the dialog is cancelled or the name is empty.
            var currentSelectedMenus = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();

            wnd_styleName wnd = new wnd_styleName
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner

            };


            if (wnd.ShowDialog().Value)
            {
                if (!string.IsNullOrEmpty(wnd.tb_styleName.Text))
                {
                    currentSelectedMenus.ForEach(item =>
                    {
                        var model = item.StyleList.FirstOrDefault(c => c.StyleName == wnd.tb_styleName.Text);
                        if (model != null)
                        {
                            //存在同名
                            item.SaveStyle(wnd.tb_styleName.Text + (item.StyleList.Count + 1));
                        }
                        else
                        {
                            item.SaveStyle(wnd.tb_styleName.Text);
                        }
                    });
                }
            }
        }

        void ApplyStyleExcute()
        {
        }
        #endregion

        #region 跨器工具

        #region 设置模板
        #endregion
        #endregion

        #region 同步到手机

        private void PrepareUpgradeData()
        {
            // Builds the same JSON as a file save, but compresses it with CompressUtf8 and keeps
            // the result as UTF-8 bytes in CommonData.UpgradeData. The ProjectJson out value is
            // not used here.
            ProjectJson ser;
            string str = ZipHelper.CompressUtf8(CollectUpgradeData(out ser));
            CommonData.UpgradeData = Encoding.UTF8.GetBytes(str);
        }
        #endregion

        #region 替换Ip

        private static bool ChangeIp(LayoutDocument curDocument,wnd_replaceIp repIpWins)
        {
            // Replaces one device address with another across the controls on a page, and returns
            // true when at least one address changed. Addresses are compared as strings against
            // SearchIP.ToString().
            bool res=false;
                                                                                                                          
            var drawingHost = curDocument.Content as DrawingHost;

            #region IDSP触发

            // Only direct children of the drawing control are checked. The DSP and UserButton
            // tests are independent, but the volume and check-button tests form one if/else pair,
            // so an item that is a UserVolumeButton never reaches the check-button branch.
            foreach (UIElement item in drawingHost.DrawingControl.Children)
            {
                if (item is IDSPUserBase)
                {
                    var ctrl = item as IDSPUserBase;
                    // A control with a null address is skipped rather than compared.
                    if (ctrl.IPAddr != null && ctrl.IPAddr.Equals(repIpWins.SearchIP.ToString()))
                    {
                        ctrl.IPAddr = repIpWins.ReplaceIP.ToString();
                        res = true;
                    }
                }
                //按钮
                if (item is UserButton)
                {
                    var ctrl = item as UserButton;
                    // ToList collects the matching commands first, then each one in ListCmd is
                    // retargeted. Any match sets the result to true.
                    var cmds = ctrl.ListCmd.Where(c=>c.IPAddr==repIpWins.SearchIP.ToString()).ToList();
                    foreach (var subitem in cmds)
                    {
                        subitem.IPAddr = repIpWins.ReplaceIP.ToString();
                        res = true;
                    }
                    
                }
                //音量
                if (item is UserVolumeButton)
                {
                    var ctrl = item as UserVolumeButton;
                    if (ctrl.SystemCmd.IPAddr == repIpWins.SearchIP.ToString())
                    {
                        ctrl.SystemCmd.IPAddr = repIpWins.ReplaceIP.ToString();
                        res = true;
                    }
                }
                //切换
                else if (item is UserCheckButton)
                {
                    var ctrl = item as UserCheckButton;
                    var cmds = ctrl.ListCmd.Where(c => c.IPAddr == repIpWins.SearchIP.ToString()).ToList();
                    foreach (var subitem in cmds)
                    {
                        subitem.IPAddr = repIpWins.ReplaceIP.ToString();
                        res = true;
                    }
                    // The check button's system command is tested separately from its command
                    // list, so both can change in one call.
                    if (ctrl.SystemCmd.IPAddr == repIpWins.SearchIP.ToString())
                    {
                        ctrl.SystemCmd.IPAddr = repIpWins.ReplaceIP.ToString();
                        res = true;
                    }
                }

            }

            #endregion


            return res;
        }
        #endregion

        #region 页面关联换页按钮

        /// <summary>
        /// 关联页面跳转
        /// </summary>
        private void PageRelatedExecute()
        {
            // Links the other selected controls to the page of the single selected UserSkipPage;
            // RelateSkipPageEnable is true only when exactly one is selected. The skip page is
            // removed from the selection list first, so it is not tested against itself.
            var selected = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            var sender = selected.FirstOrDefault(a => a is UserSkipPage) as UserSkipPage;
            selected.Remove(sender);
            foreach (var item in selected)
            {
                // A control is linked when its Rect lies wholly inside the skip page's Rect; a
                // UserSkipButton is linked wherever it sits. Example: a skip page at 0,0 sized 200
                // by 100 links a label at 10,10 sized 50 by 20, but not one 250 wide.
                if (sender.Rect.Contains(item.Rect))
                {
                    item.SkipPageID = sender.SkipPageID;
                }
                if (item is UserSkipButton)
                {
                    item.SkipPageID = sender.SkipPageID;
                }
            }
        }
        #endregion

        #region 旋转90度

        /// <summary>
        /// 旋转90度
        /// </summary>
        private void RotateExecute()
        {
            // Swaps the current page's width and height, so a 1920 by 1080 page becomes 1080 by
            // 1920. Both values are read into the fields before either page property is written.
            _displayPageHeightSetting = (int)CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageWidth;
            _displayPageWidthSetting = (int)CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageHeight;
            CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageHeight = _displayPageHeightSetting;
            CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageWidth = _displayPageWidthSetting;
            // Ruler widths are the page size times the drawing scale: at scale 0.5, a 1080 wide
            // page gives a 540 wide horizontal ruler. InitWidth and InitHeight keep the unscaled
            // size, and the vertical ruler's Width takes the height.
            CommonData.MCurrentDrawingHost.HRuler.Width = _displayPageWidthSetting * CommonData.MCurrentDrawingHost.DrawingControl.Scale;
            CommonData.MCurrentDrawingHost.VRuler.Width = _displayPageHeightSetting * CommonData.MCurrentDrawingHost.DrawingControl.Scale;
            CommonData.MCurrentDrawingHost.HRuler.InitWidth = _displayPageWidthSetting;
            CommonData.MCurrentDrawingHost.VRuler.InitHeight = _displayPageHeightSetting;
            // CommonData keeps the canvas size of the rotated page for code that reads it there.
            CommonData.CanvasHeight = _displayPageHeightSetting;
            CommonData.CanvasWidth = _displayPageWidthSetting;
        }

        #endregion
        #region 布局管理

        /// <summary>
        /// 显示/隐藏版面
        /// </summary>
        /// <param name="type"></param>
        private void DocsVisibleStateChanged(Enum_LayoutType type)
        {
            // Each case flips the pane's flag and shows or hides its dock to match. The aerial
            // view case writes the backing field directly, so it raises the AerialViewVisible
            // change notification itself.
            switch (type)
            {
                case Enum_LayoutType.COMPONETS:
                    if (ComponetsDocVisible)
                    {
                        ComponetsDocVisible = false;
                        HideLayout(type);
                    }
                    else
                    {
                        ComponetsDocVisible = true;
                        ShowLayout(type);
                    }
                    break;
                case Enum_LayoutType.PROPERTY:
                    if (PropertyDocVisible)
                    {
                        PropertyDocVisible = false;
                        HideLayout(type);
                    }
                    else
                    {
                        PropertyDocVisible = true;
                        ShowLayout(type);
                    }
                    break;
                case Enum_LayoutType.AERIALVIEW:
                    if (AerialViewVisible)
                    {
                        _aerialViewVisible = false;
                        HideLayout(type);
                    }
                    else
                    {
                        _aerialViewVisible = true;
                        ShowLayout(type);
                    }
                    this.NotifyPropertyChanged(vm => vm.AerialViewVisible);
                    break;
                default:
                    break;
            }
        }

        private void HideLayout(Enum_LayoutType type)
        {
            // A type with no registered dock is ignored by both HideLayout and ShowLayout.
            if (dicAchorable.ContainsKey(type))
            {
                dicAchorable[type].Hide(true);
            }
        }

        private void ShowLayout(Enum_LayoutType type)
        {
            if (dicAchorable.ContainsKey(type))
            {
                dicAchorable[type].Show();
            }
            
        }
        #endregion

        #region 复位与重做

        #endregion

        #endregion

        private void _propertyDocVisible_PropertyVisibilityChanged(object sender, EventArgs e)
        {
            // LayoutContent.PropertyVisibilityChanged is static, so this runs for any layout
            // content that raises it, and it only ever clears the property pane flag.
            PropertyDocVisible = false;
        }

        #region 用户自定义组件事件 & 绘图区拖拽方式改变事件

        /// <summary>
        /// 要将绑定到主窗口的事件移除来 否则生成的组态工程母版不会释放因为一直绑定静态变量上了
        /// </summary>
        private void InitMessageListener() {
            // All four are static events, so each keeps a reference to this view model for as long
            // as it stays subscribed.
            MsgManager.DocOpened += DrawingHostDocOpened;
            MsgManager.ResizeBoxMenuOpened += ResizeBoxMenuOpenedHandler;
            LayoutContent.PropertyVisibilityChanged += _propertyDocVisible_PropertyVisibilityChanged;
            PresetEditor.ValueChangedEvent += ActionManagerCollectionOnChange;
        }
        #endregion

        private void DocPaneRefreshPageLayerMenu(object sender, EventArgs e)
        {
            // Ignores calls made before the menu list exists, and any sender other than a document
            // pane.
            if (_layerPages == null) return;
            if (sender.GetType() != typeof(LayoutDocumentPane))
            {
                return;
            }
            // The pane update is queued on the UI thread, after the change that raised it. The
            // lock it takes there is the one saving takes on the same thread, so neither waits on
            // the other, and the helpers' Dispatcher.Invoke calls run in place.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                HandleDocPaneChildCollectionUpdate(sender);
            }
                ));
        }
        private void HandleDocPaneChildCollectionUpdate(object sender)
        {
            try
            {
                // The menus are pruned before they are reordered, because UpdatePannePage works
                // only when the menu count equals the document count, and removing stale and
                // duplicate entries is what brings the two counts level.
                lock (obj)
                {

                    var pane=sender as LayoutDocumentPane;

                    RemoveInvalidPages(pane);

                    UpdatePannePage(pane);

                }
            }
            catch (Exception e1)
            {
                // Errors only go to the debug output; a failed refresh leaves the menus in
                // whatever state it reached, and nothing reaches the caller.
                Debug.WriteLine(e1);
            }
        }

        private void UpdatePannePage(LayoutDocumentPane pane)
        {
            // Reordering is skipped whenever the counts differ, since positions could not then
            // pair one menu with one document.
            if (pane.Children.Count != _layerPages.Count) return;
            for (int i = 0; i < pane.Children.Count; i++)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Each position i is fixed in turn: when the menu there does not match the
                    // i-th title, the menu with that name is moved to i. Example: titles A, B, C
                    // with menus B, A, C; at i 0, A is found at index 1 and moved to 0, giving A,
                    // B, C, and the later positions already match.
                    var doc = pane.Children[i];
                                 
                    if (doc.Title != _layerPages[i].Name)
                    {
                        var page = _layerPages.FirstOrDefault(item => item.Name == doc.Title);
                        // IndexOf(null) gives -1 when no menu has the title, and the null test
                        // then skips the move.
                        int index = _layerPages.IndexOf(page);
                        if (page != null && i != index)
                        {

                            var pageNeed = _layerPages[index];
                            _layerPages.Remove(pageNeed);
                            _layerPages.Insert(i, pageNeed);
                        }
                    }
                });
            }
        }

        private void RemoveInvalidPages(LayoutDocumentPane pane)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (pane.Children.Count == 0)
                {
                    // An empty pane drops every menu at once through the LayerPages property.
                    LayerPages.Clear();
                }
                else
                {
                    // Drops menus whose page is gone, and drops extra menus when a title appears
                    // more than once. The loop runs from the end, so a removal shifts no entry
                    // still to be checked.
                    for (int i = _layerPages.Count - 1; i >= 0; i--)
                    {
                        // Example: menus A, A, B and a pane holding only A. Working from the end,
                        // B has no page and goes; the second A is one of two named A and goes; the
                        // first A is then the only one and stays, leaving A.
                        var page = _layerPages[i];
                        var doc = pane.Children.FirstOrDefault(item => item.Title == page.Name);
                        if (doc != null && _layerPages.Count(item => item.Name == doc.Title) > 1)
                        {
                            _layerPages.Remove(page);
                        }

                        if (doc == null)
                        {
                            _layerPages.Remove(page);
                        }
                    }
                }

            });
        }

        /// <summary>
        /// Recomputes every selection-dependent menu flag each time the resize box menu opens.
        /// GroupLockMenuBind must run after GroupLockButtonState, because it returns early on the
        /// visibility that call sets, and its casts depend on it.
        /// </summary>
        private void ResizeBoxMenuOpenedHandler(object sender, EventArgs e) {
            FormatResizeBoxMenuState();
            SaveStyleState();
            EditCommandButtonState();
            GroupLockButtonState();
            GroupLockMenuBind();
            PageSkipButtonShowState();

        }

        /// <summary>
        /// 是否显示编辑脚本
        /// </summary>
        private void EditCommandButtonState()
        {
            #region  非聚合情况判断
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            // The command editor menu shows only for a single button, check button or volume
            // button, the types EditCommandCmdExecute edits, matched by type name.
            if (list.Count == 1 && (list.FirstOrDefault().TypeName.Contains("UserButton") || list.FirstOrDefault().TypeName.Contains("UserCheckButton") || list.FirstOrDefault().TypeName.Contains("UserVolumeButton")))
            {
                EditCommandCmdVisibility = Visibility.Visible;
            }
            else
                EditCommandCmdVisibility = Visibility.Collapsed;
            #endregion
        }

        /// <summary>
        /// 是否显示保存样式
        /// </summary>
        private void SaveStyleState()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Count == 1)
            {
                // Reads the PropertyGridVisibleAttribute of the BindingValue property declared on
                // the control's type. The save style entry appears only for a single selected
                // control whose attribute is marked visible.
                var attribute=list.FirstOrDefault().GetType().GetProperty("BindingValue").GetAttribute<PropertyGridVisibleAttribute>();
                if (attribute.Visible)
                {
                    SaveStyleVisibility = Visibility.Visible;
                }
                else
                {
                    SaveStyleVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                SaveStyleVisibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 组合菜单状态
        /// </summary>
        private void FormatResizeBoxMenuState()
        {
            // Nothing is set while the page has no drawing, so the previous group flags stay.
            if (CommonData.MCurrentDrawingHost.DrawingControl.Drawing == null) return;
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            // Grouping is offered unless every selected control shares the first one's non-empty
            // group id. Example: ids g1, g1 enable only ungroup; g1 with an empty id, or g1 with
            // g2, enable only group; an empty first id enables group.
            var groupId = list.FirstOrDefault().GroupID;
            if (string.IsNullOrEmpty(groupId))
            {
                GroupEnable = true;
                UnGroupEnable = false;
            }
            else
            {
                foreach (var item in list)
                {
                    if (!groupId.Equals(item.GroupID))
                    {
                        GroupEnable = true;
                        UnGroupEnable = false;
                        return;
                    }
                }
                GroupEnable = false;
                UnGroupEnable = true;
            }
        }

        /// <summary>
        /// 是否显示组互锁
        /// </summary>
        private void GroupLockButtonState()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            //判断是否是UserCheckButton和UserMixerButton
            if (list.Count > 1)
            {
                // The interlock entry appears only for two or more controls that are all
                // UserCheckButton and none UserMixerButton; a single control, or any other type in
                // the selection, hides it.
                foreach (var item in list)
                {
                    if (!(item is UserCheckButton) || (item is UserMixerButton))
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
        /// 组互锁菜单状态
        /// </summary>
        private void GroupLockMenuBind()
        {
            if (CommonData.MCurrentDrawingHost.DrawingControl.Drawing == null) return;
            if (GroupLockVisibility == Visibility.Collapsed)
            {
                return;
            }
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            // The casts rely on GroupLockButtonState having shown the menu only when every
            // selected control is a check button. The logic mirrors FormatResizeBoxMenuState with
            // GroupName in place of the group id: a shared non-empty name enables unlock,
            // otherwise lock is enabled.
            var groupName = ((UserCheckButton)list.FirstOrDefault()).GroupName;
            if (string.IsNullOrEmpty(groupName))
            {
                GroupLockEnable = true;
                UnGroupLockEnable = false;
            }
            else
            {
                foreach (var item in list)
                {
                    if (!groupName.Equals(((UserCheckButton)item).GroupName))
                    {
                        GroupLockEnable = true;
                        UnGroupLockEnable = false;
                        return;
                    }
                }
                GroupLockEnable = false;
                UnGroupLockEnable = true;
            }


        }

        /// <summary>
        /// 是否显示关联页面跳转
        /// </summary>
        private void PageSkipButtonShowState()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            //判断是否是UserSkipPage
            int count = 0;
            // Counts the selected UserSkipPage controls. Linking is enabled for exactly one, which
            // PageRelatedExecute needs as its single source page; none or two disable it.
            foreach (var item in list)
            {
                if (item is UserSkipPage)
                {
                    count++;
                }
            }
            if (count == 1)
            {
                RelateSkipPageEnable = true;
            }
            else
            {
                RelateSkipPageEnable = false;
            }
        }

        #region 对齐

        private void AlignLeftExecute()
        {
            //得到所有被选中的控体
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            // Alignment needs at least two controls. Each entry in points is the offset from a
            // control's position to its target, in list order, which MoveMany pairs with the list.
            // Example: controls at x 40 and 100 both end at x 40, with offsets 0 and -60.
            if (list.Count > 1)
            {
                var minptx = list.Min(a => a.Pt_X);
                List<Point> points = new List<Point>();
                foreach (var item in list)
                {
                    Point p = new Point(minptx, item.Pt_Y);
                    Point p1 = new Point(item.Pt_X, item.Pt_Y);
                    points.Add(p.Minus(p1));
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                // The resize box around the selection is refreshed only when the default behaviour
                // is the editing dragger.
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);
            }
        }

        private void AlignRightExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Count > 1)
            {
                // The right edge used is that of the first control with the largest Pt_X, and each
                // control's right edge is moved onto it. Example: a control at x 50, width 20
                // gives edge 70, so a control at x 10, width 30 moves to x 40, offset 30.
                var maxptx = list.Max(a => a.Pt_X);
                var x = maxptx + (list.First(a => a.Pt_X == maxptx).ActualWidth);
                List<Point> points = new List<Point>();
                foreach (var item in list)
                {
                    Point p = new Point((x - item.ActualWidth), item.Pt_Y);
                    Point p1 = new Point(item.Pt_X, item.Pt_Y);
                    points.Add(p.Minus(p1));
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);
            }
        }


        private void AlignTopExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Count > 1)
            {
                // Every control moves up to the smallest Pt_Y in the selection; x is kept.
                var miny = list.Min(a => a.Pt_Y);
                List<Point> points = new List<Point>();
                foreach (var item in list)
                {
                    Point p = new Point(item.Pt_X, miny);
                    Point p1 = new Point(item.Pt_X, item.Pt_Y);
                    points.Add(p.Minus(p1));
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);


            }
        }


        private void AlignBottomExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Count > 1)
            {
                // The bottom edge is the largest Pt_Y plus the ActualHeight of the first control
                // at that y, and each control's bottom lands on it. Example: y 80, height 20 gives
                // 100, so a control 40 high moves to y 60.
                var maxy = list.Max(a => a.Pt_Y);
                var y = maxy + (list.First(a => a.Pt_Y == maxy).ActualHeight);
                List<Point> points = new List<Point>();
                foreach (var item in list)
                {
                    Point p = new Point(item.Pt_X, (y - item.ActualHeight));
                    Point p1 = new Point(item.Pt_X, item.Pt_Y);
                    points.Add(p.Minus(p1));
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);
            }
        }

        private void AlignVCenterExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Count > 1)
            {
                // Centres every control on the first selected control's centre, using MWidth
                // rather than ActualWidth. Example: the first at x 0, width 100 gives centre 50,
                // so a control 40 wide moves to x 30.
                var x = list.First().Pt_X + list.First().MWidth / 2;
                List<Point> points = new List<Point>();
                foreach (var item in list)
                {
                    Point p = new Point(x - item.MWidth / 2, item.Pt_Y);
                    Point p1 = new Point(item.Pt_X, item.Pt_Y);
                    points.Add(p.Minus(p1));
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);
            }
        }

        private void AlignHCenterExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Count > 1)
            {
                // Same as the vertical centring, along y: a first control at y 10, height 60 gives
                // centre 40, so a control 20 high moves to y 30.
                var y = list.First().Pt_Y + list.First().MHeight / 2;
                List<Point> points = new List<Point>();
                foreach (var item in list)
                {
                    Point p = new Point(item.Pt_X, y - item.MHeight / 2);
                    Point p1 = new Point(item.Pt_X, item.Pt_Y);
                    points.Add(p.Minus(p1));
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);
            }
        }
        #endregion
        #region 置顶置底
        private void BringToFrontExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Any())
            {
                List<int> inte_list = new List<int>();
                foreach (var item in list)
                {
                    // Raises each selected control one level from its own ZIndex, so their order
                    // among themselves is kept: ZIndex 3 and 5 become 4 and 6.
                    inte_list.Add(item.ZIndex + 1);
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.SetZIndex(list, inte_list);
            }
        }

        private void SendToBackExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (list.Any())
            {
                List<int> inte_list = new List<int>();
                foreach (var item in list)
                {
                    // Lowers each selected control one level from its own ZIndex: 3 and 5 become 2
                    // and 4.
                    inte_list.Add(item.ZIndex - 1);
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.SetZIndex(list, inte_list);
            }
        }

        private void BringForwardExecute()
        {
            var unSelectList = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetUnSelectedModule();
            var selectList = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (selectList.Any() && unSelectList.Any())
            {
                // Every selected control gets the same ZIndex, one above the highest unselected
                // control, so they end up above all unselected controls and level with each other.
                // Both lists must be non-empty. Example: unselected controls at 2 and 7 put every
                // selected control at 8.
                var ind = unSelectList.Max(c => c.ZIndex);
                List<int> inte_list = new List<int>();
                foreach (var item in selectList)
                {
                    inte_list.Add(ind + 1);
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.SetZIndex(selectList, inte_list);
            }

        }

        private void SendBackwardExecute()
        {
            var unSelectList = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetUnSelectedModule();
            var selectList = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule();
            if (selectList.Any() && unSelectList.Any())
            {
                // Mirror of BringForwardExecute: every selected control goes one below the lowest
                // unselected ZIndex, so a lowest of 1 gives 0.
                var ind = unSelectList.Min(c => c.ZIndex);
                List<int> inte_list = new List<int>();
                foreach (var item in selectList)
                {
                    inte_list.Add(ind - 1);
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.SetZIndex(selectList, inte_list);
            }
        }

        #endregion

        #region 等间距微调
        private void EqVDistanceExecute()
        {
            // Spreads three or more controls so the gaps between them are equal, keeping the
            // topmost top and bottommost bottom. The list is sorted by Pt_Y, so the first control
            // stays where it is.
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(c => c.Pt_Y).ToList();
            if (list.Count > 2)
            {
                double maxy = list.Min(c => c.Pt_Y);
                double miny = list.Max(c => (c.Pt_Y + c.MHeight));
                // A span that is not positive moves nothing, though the resize box is still
                // refreshed.
                if (miny > maxy)
                {
                    double totalH = list.Sum(c => c.MHeight);
                    // Example: tops 0, 50, 200, each 20 high. The span runs from 0 to 220 and the
                    // heights sum to 60, so sp is (220 - 0 - 60) / 2 = 80. Starting from the first
                    // bottom at 20, the second goes to 100 (offset 50) and the third to 200
                    // (offset 0). The steps add ActualHeight, taken here to equal MHeight.
                    double sp = (miny - maxy - totalH) / (list.Count - 1);
                    double y = list.First().Pt_Y + list.First().MHeight;
                    List<Point> points = new List<Point>();
                    for (int i = 1; i < list.Count; i++)
                    {
                        Point p = new Point(list[i].Pt_X, list[i].Pt_Y);
                        Point p1 = new Point(list[i].Pt_X, y + sp);
                        points.Add(p1.Minus(p));
                        y = y + list[i].ActualHeight;
                        y = y + sp;
                    }
                    // The first control gets a zero offset at the front, so points lines up one to
                    // one with list.
                    points.Insert(0, new Point(0, 0));
                    CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                }
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);

            }
        }

        private void EqHDistanceExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(c => c.Pt_X).ToList();
            if (list.Count > 2)
            {
                double maxx = list.Min(c => c.Pt_X);
                // Horizontal twin of EqVDistanceExecute, using Pt_X, MWidth and ActualWidth.
                // Example: lefts 0, 30, 150, each 50 wide, span 0 to 200 with widths summing to
                // 150, so sp is 25; the second moves to 75 and the third stays at 150.
                double minx = list.Max(c => (c.Pt_X + c.MWidth));
                if (minx > maxx)
                {
                    double totalW = list.Sum(c => c.MWidth);
                    double sp = (minx - maxx - totalW) / (list.Count - 1);
                    double x = list.First().Pt_X + list.First().MWidth;
                    List<Point> points = new List<Point>();
                    for (int i = 1; i < list.Count; i++)
                    {
                        Point p = new Point(list[i].Pt_X, list[i].Pt_Y);
                        Point p1 = new Point(x + sp, list[i].Pt_Y);

                        points.Add(p1.Minus(p));
                        x = x + list[i].ActualWidth;
                        x = x + sp;
                    }
                    points.Insert(0, new Point(0, 0));
                    CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                }
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);
            }
        }

        private void NoneVDistanceExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(c => c.Pt_Y).ToList();
            if (list.Count > 1)
            {
                // Stacks two or more controls top to bottom with no gap, in Pt_Y order, starting
                // at the topmost Pt_Y. Example: tops 10 and 100, each 30 high, so the second moves
                // to 40.
                double y = list.First().Pt_Y;
                List<Point> points = new List<Point>();
                for (int i = 0; i < list.Count; i++)
                {
                    Point p = new Point(list[i].Pt_X, y);
                    Point p1 = new Point(list[i].Pt_X, list[i].Pt_Y);
                    points.Add(p.Minus(p1));
                    y += list[i].ActualHeight;
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);

            }
        }

        private void NoneHDistanceExecute()
        {
            var list = CommonData.MCurrentDrawingHost.DrawingControl.Drawing.GetSelectedModule().OrderBy(c => c.Pt_X).ToList();
            if (list.Count > 1)
            {

                // Like the vertical stacking, but each step adds one unit more than the width.
                // Example: lefts 0 and 100, each 40 wide, so the second moves to 41.
                double x = list.First().Pt_X;
                List<Point> points = new List<Point>();
                for (int i = 0; i < list.Count; i++)
                {
                    Point p = new Point(x, list[i].Pt_Y);
                    Point p1 = new Point(list[i].Pt_X, list[i].Pt_Y);
                    points.Add(p.Minus(p1));
                    x += list[i].ActualWidth + 1;
                }
                CommonData.MCurrentDrawingHost.DrawingControl.Drawing.MoveMany(list, points);
                if (Behavior.Default is UserEditDragger)
                    Utilities.UpdateResizeBox(((UserEditDragger)Behavior.Default).Drawing);
            }
        }
        #endregion

        #region

        #region 添加IC界面

        /// <summary>
        /// 添加IC System View to DockingManager
        /// </summary>
        private void AddFileExecute()
        {

            string systemDSPViewTitle;
            bool hasSame;
            // Uses the lowest "Application" number up to docId that no open page has as its title.
            // Example: docId 3 with Application1 and Application3 open gives Application2; with
            // all three open, docId becomes 4 and Application4 is added.
            for (int i = 1; i <= docId; i++)
            {
                hasSame = false;
                systemDSPViewTitle = "Application" + i;
                for (int j = 0; j < ListDoc.Count; j++)
                {
                    if (ListDoc[j].Title == systemDSPViewTitle)
                    {
                        hasSame = true;
                        break;
                    }
                }
                if (!hasSame)
                {
                    AddSystemDiagramDoc(systemDSPViewTitle);
                    return;
                }
            }
            docId++;
            systemDSPViewTitle = "Application" + docId;
            AddSystemDiagramDoc(systemDSPViewTitle);
        }

        private void BindDocEvent(LayoutDocument layoutDocument)
        {

            // Marks the document as a system page and asks before it closes. On close,
            // _doc_Closing disposes its DrawingHost and drops it from ListDoc, and activation
            // makes it the current drawing host.
            layoutDocument.LayoutType = Enum_LayoutType.SYSTEM;
            layoutDocument.IsActiveChanged += doc_IsActiveChanged;
            layoutDocument.IsCloseConfirm = true;
            layoutDocument.Closed += _doc_Closing;
        }

        /// <summary>
        /// Disposes the page's DrawingHost and removes the document from ListDoc, the same steps as
        /// _doc_Closing.
        /// </summary>
        private void _doc_Closed(object sender, EventArgs e)
        {
            LayoutDocument doc = sender as LayoutDocument;
            if (doc != null)
            {
                DrawingHost drwaingHost = doc.Content as DrawingHost;
                drwaingHost.Dispose();
            }
            ListDoc.Remove(doc);
        }
        private void _doc_Closing(object sender, EventArgs e)
        {
            LayoutDocument doc = sender as LayoutDocument;
            if (doc != null)
            {
                DrawingHost drwaingHost = doc.Content as DrawingHost;
                drwaingHost.Dispose();
            }
            ListDoc.Remove(doc);
        }
        private void doc_IsActiveChanged(object sender, EventArgs e)
        {
            LayoutDocument doc = sender as LayoutDocument;
            if (doc != null)
            {
                
                DrawingHost drwaingHost = (doc.Content as DrawingHost);

                // Only activation acts; losing focus changes nothing. Reactivating the current
                // host, matched by ID, returns early, so the property panel and undo state are not
                // rebuilt.
                if (doc.IsActive)
                {
                    if (CommonData.MCurrentDrawingHost != null && CommonData.MCurrentDrawingHost.ID == drwaingHost.ID)
                    {
                        return;
                    }
                    CommonData.SetCurrentDrawingHost(drwaingHost);
                    if (drwaingHost.DrawingControl.Drawing != null)
                    {
                        drwaingHost.DrawingControl.Drawing.RaiseShowDrawingProperty();
                    }
                    UpdateRedoUndo();
                }
            }
           

        }
        #endregion
        #endregion

        #region 打开、保存
        private async void DrawingHostDocOpened(object sender, EventArgs e)
        {
            // Passes the sender of DocOpened to ParseProject, which parses its ToString() text as
            // the project JSON.
            await ParseProject(sender);
        }

        /// <summary>
        /// 打开组态
        /// </summary>
        private void FileOpenExecute()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            
            // The filter pairs a localized description from the DocumentFilter resource with the
            // project extension, then adds an All files entry.
            ofd.Filter =
                Application.Current.TryFindResource("DocumentFilter").ToString() +
                 quadaNix.Config.ConfigHelper.UserFileExt + "|" + "All files" + "|*.*";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // All files can still be picked, so the extension is checked again.
                // Path.GetExtension includes the dot, and the string comparison is case-sensitive.
                if (Path.GetExtension(ofd.FileName) != "." +quadaNix.Config.ConfigHelper.UserFileExt)
                {
                    System.Windows.MessageBox.Show(Application.Current.TryFindResource("DocumentFilterError").ToString());
                    return;
                }
                OpenFile(ofd.FileName);
            }
        }

        private async void OpenFile(string fileName)
        {

            // A missing file is ignored. Text that looks like Base64 is treated as a compressed
            // project and decompressed first; anything else is read as plain JSON. SavedPath and
            // NeedSave change only when ParseProject reports that the project loaded.
            if (File.Exists(fileName))
            {
                string fileContent = File.ReadAllText(fileName);
                //过度期，检测是否解压
                if (Lib.IsBase64(fileContent))
                {
                    fileContent = ZipHelper.Decompress(fileContent);
                }
                if ((await ParseProject(fileContent)))
                 {
                    SavedPath = fileName;
                    NeedSave = false;
                }
            }
        }

        /// <summary>
        /// 文件另存为
        /// </summary>
        private void FileSaveAsExecute()
        {
            FileSaveAs();
        }
        /// <summary>
        /// 文件保存
        /// </summary>
        private void FileSaveExecute()
        {
            FileSave();
        }
        private  bool FileSaveAs(string path)
        {
            try
            {
                // Serializes every visible page, compresses the text with ZipHelper.Compress and
                // writes the file. On success the path becomes SavedPath and the project counts as
                // saved. Any exception is shown in a message box and returns false, leaving both
                // as they were.
                ProjectJson ser;
                var jsonStr = CollectUpgradeData(out ser);
                string str = ZipHelper.Compress(jsonStr);
                File.WriteAllText(path, str);
                SavedPath = path;
                NeedSave = false;
                return true;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                return false;
            }
        }
        private string CollectUpgradeData(out ProjectJson ser)
        {
            string jsonStr = string.Empty;
            ser = new ProjectJson();
            // Each visible document becomes one DrawingControlsData holding its title, background,
            // size, screen scale, and device type as an int.
            lock (obj)
            {
                foreach (var item in ListDoc)
                {
                    if (item == null) continue;
                    // Hidden and null documents are left out of the saved project.
                    if (!item.IsVisible) continue;
                    var serDoc = new DrawingControlsData();
                    serDoc.PageTitle = item.Title;
                    var gdhost =item.Content as DrawingHost;

                    serDoc.Background = gdhost.DrawingControl.Bkground;
                    // The page is added to the list before its fields are set; the list holds the
                    // same object, so the serialized page still carries those fields.
                    ser.ListDocs.Add(serDoc);
                    serDoc.Width = gdhost.DrawingControl.DisplayPageWidth;
                    serDoc.Height = gdhost.DrawingControl.DisplayPageHeight;
                    serDoc.ScreenScale = gdhost.DrawingControl.ScreenScale;
                    serDoc.DeviceIdom = (int)gdhost.DrawingControl.DeviceIdom;
                    foreach (UIElement child in gdhost.DrawingControl.Children)
                    {
                        // A control inside a container is saved as its content, after the
                        // container's ZIndex is copied into it; CreatControl reads that value back
                        // into a new container's ZIndex. Other Control children are saved as they
                        // are, and any other element is not saved.
                        if (child is UsCtrlContainer)
                        {
                            var ctrlContainer = child as UsCtrlContainer;
                            if (ctrlContainer != null)
                            {
                                if (ctrlContainer.Content is IUserBase)
                                {
                                    (ctrlContainer.Content as IUserBase).ZIndex = ctrlContainer.ZIndex;
                                }
                                serDoc.ListControls.Add(ctrlContainer.Content as Control);
                            }
                        }
                        else if (child is Control)
                            serDoc.ListControls.Add(child as Control);
                    }
                }
            }
            // Null properties are left out of the JSON, so their keys are absent, and ParseProject
            // tests each optional page key for null before using it.
            var jset = new JsonSerializerSettings();
            jset.NullValueHandling=NullValueHandling.Ignore;
            jsonStr = JsonConvert.SerializeObject(ser,jset);
            return jsonStr;
        }
        #endregion
        #region 释放资源

        #endregion



        #region 解析工程
        private async Task<bool> ParseProject(object sender)
        {
            // Stays true unless the user cancels or the save chosen at the prompt returns false.
            bool needParse = true;
            // Runs on the UI thread at Render priority, so the save prompt and the rebuild of
            // every page happen there even when a non-UI thread calls this. The returned flag is
            // false when the user picks Cancel or the save asked for does not go through.
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (NeedSave)
                {
                    var win = new PopupWindow();
                    string msg = Application.Current.TryFindResource("MsgDrawingIsModifySaveOrNot").ToString();
                    var r = win.ShowMessage(msg, EnumButtonStyle.YESORNO, EnumWndMessageType.QUESTION);
                    switch (r)
                    {
                        case EnumDialogResult.YES:
                            // YES saves through the Save As dialog even when a path is known. If
                            // that save does not go through, the current project stays.
                            needParse = ExportProject();
                            break;
                        // NO discards the unsaved changes and loads anyway.
                        case EnumDialogResult.NO:
                            
                            break;
                        case EnumDialogResult.CANCEL:
                            needParse = false;
                            break;
                        default:
                            break;
                    }
                }

                if (needParse)
                {
                    if (sender != null)
                    {
                        
                        // The sender's ToString() text is parsed as JSON.
                        JObject rss = JObject.Parse(sender.ToString());

                        if (rss != null)
                        {

                            // Loading replaces the whole project: the pages, the document list and
                            // the shared DSP parameter map are cleared before any page is rebuilt,
                            // so controls bind to fresh parameter objects.
                            DocPane.Children.Clear();
                            ListDoc.Clear();
                            CommonData.DicDSPModuleParam.Clear();
                            var listDisgramDocument =
                                rss[ "ListDocs"].Select(p => p);
                            foreach (var drawingDocument in listDisgramDocument)
                            {
                               // A page with no PageTitle gets the next Application number,
                               // raising docId first.
                               var doc = AddSystemDiagramDoc((drawingDocument["PageTitle"] == null ? "Application" + ++docId : drawingDocument["PageTitle"].ToString()));
                               System.Collections.Generic.IEnumerable<Newtonsoft.Json.Linq.JToken> ctrls = drawingDocument["ListControls"].Select(ctrl => ctrl);
                                var drawingHost = ((DrawingHost)doc.Content);
                                // Width and Height are optional. When present, they set the page
                                // size and the Width of the horizontal and vertical rulers,
                                // unscaled.
                                if (drawingDocument["Width"] != null)
                                {
                                    drawingHost.DrawingControl.DisplayPageWidth = double.Parse(drawingDocument["Width"].ToString());
                                    drawingHost.HRuler.Width = drawingHost.DrawingControl.DisplayPageWidth;
                                }
                                if (drawingDocument["Height"] != null)
                                {
                                    drawingHost.DrawingControl.DisplayPageHeight = double.Parse(drawingDocument["Height"].ToString());
                                    drawingHost.VRuler.Width= drawingHost.DrawingControl.DisplayPageHeight;
                                }
     
                                // DeviceIdom is stored as an int, and any value other than PC
                                // shows the mobile icon. A missing value leaves the device type
                                // and icon as the new page set them.
                                if (drawingDocument["DeviceIdom"] != null)
                                {
                                    drawingHost.DrawingControl.DeviceIdom = (Enum_DeviceIdom)int.Parse(drawingDocument["DeviceIdom"].ToString());
                                    if (drawingHost.DrawingControl.DeviceIdom != Enum_DeviceIdom.PC)
                                    {
                                        drawingHost.ShowMobileIcon();
                                    }
                                    else
                                    {
                                        drawingHost.HideMobileIcon();
                                    }
                                }
                                // A missing ScreenScale falls back to ONE.
                                if (drawingDocument["ScreenScale"] != null)
                                {
                                    drawingHost.DrawingControl.ScreenScale =
                                        (Enum_ScreenScale)int.Parse(drawingDocument["ScreenScale"].ToString());
                                }
                                else
                                {
                              
                                    drawingHost.DrawingControl.ScreenScale = Enum_ScreenScale.ONE;
                                }

                                // Background holds a brush string that BrushConverter accepts,
                                // such as a hex colour; an empty or missing value keeps the page's
                                // default background.
                                if (drawingDocument["Background"] != null && !string.IsNullOrEmpty(drawingDocument["Background"].ToString()))
                                {
                                    var bc = new System.Windows.Media.BrushConverter();
                                    drawingHost.DrawingControl.Bkground = (System.Windows.Media.Brush)bc.ConvertFromString(drawingDocument["Background"].ToString());
                                }
                                CreatControl(ctrls, drawingHost, listDisgramDocument);
                            }

                        }
                    }
                }
            }), DispatcherPriority.Render);

            return needParse;
        }

        
        /// <summary>
        /// 创建用户组件到组态区
        /// </summary>
        /// <param name="tokens"></param>
        /// <param name="drawingHost"></param>
        /// <param name="listDisgramDocument"></param>
        private void CreatControl(IEnumerable<Newtonsoft.Json.Linq.JToken> tokens, DrawingHost drawingHost,
            IEnumerable<Newtonsoft.Json.Linq.JToken> listDisgramDocument)
        {
            if (tokens == null) return;
            foreach (var ctrl in tokens)
            {
                // Each control token names its own .NET type in AassemblyType, and every token
                // must carry that key.
                string aassemblyType = ctrl["AassemblyType"].ToString();


                // The quadaNix.GFigure assembly is looked up again for each control. A type name
                // not found there skips only that control.
                Assembly asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name.Contains("quadaNix.GFigure"));
                Type type = asm.GetType(aassemblyType);
                if (type == null)
                {
                    continue;
                }


                bool isSetBkImage= false;
                bool isSetMixerBkImage = false;


                // An image field whose JSON contains ImageContext is blanked in the token before
                // deserialization, and a flag records it. Afterwards BgImage gives BgColor its
                // BushImage, and a thumb or mixer image gives ThumbBackGroud the BushImage of
                // ThumbBackGroudImage on a UserChan or UserMixerGain.
                if (ctrl["BgImage"] != null)
                {
                    if (ctrl["BgImage"].ToString().Contains("ImageContext"))
                    {
                        ctrl["BgImage"] = "";
                        isSetBkImage = true;
                    }
                }

                if (ctrl["ThumbBackGroudImage"] != null)
                {
                    if (ctrl["ThumbBackGroudImage"].ToString().Contains("ImageContext"))
                    {
                        ctrl["ThumbBackGroudImage"] = "";
                        isSetMixerBkImage = true;
                    }
                }
                if (ctrl["MixerBackGroudImage"] != null)
                {
                    if (ctrl["MixerBackGroudImage"].ToString().Contains("ImageContext"))
                    {
                        ctrl["MixerBackGroudImage"] = "";
                        isSetMixerBkImage = true;
                    }
                }

                // Deserializes into the type named by AassemblyType, looked up in the first loaded
                // assembly whose name contains "quadaNix.GFigure". If that type is unknown or the
                // result is null, that control is skipped and the rest of the page still loads.
                object deserializeObject = JsonConvert.DeserializeObject(ctrl.ToString(), type);

                if (deserializeObject == null)
                {
                    continue;
                }

                if (deserializeObject is ControlBase && isSetBkImage)
                {
                    ((ControlBase)deserializeObject).BgColor = ((ControlBase) deserializeObject).BgImage.BushImage;
                }

                if (isSetMixerBkImage && deserializeObject is UserChan)
                {
                    ((UserChan) deserializeObject).ThumbBackGroud =
                        ((UserChan) deserializeObject).ThumbBackGroudImage.BushImage;
                }
                if (isSetMixerBkImage && deserializeObject is UserMixerGain)
                {
                    ((UserMixerGain)deserializeObject).ThumbBackGroud =
                        ((UserMixerGain)deserializeObject).ThumbBackGroudImage.BushImage;
                }
                #region 如果IDSPModule发布到此区域时判断是否已经发送过这个ModuleID 如果没有就添加
                // InitDrawing(true) is called before each control, ahead of any use of Drawing
                // below.
                drawingHost.DrawingControl.InitDrawing(true);
                if (deserializeObject is ModuleControlBase)
                {
                    // Module controls are initialised against the page's drawing and placed
                    // through AutoCreateModuleControl, with a DEVICE menu entry whose Source is
                    // the control's type name.
                    ModuleControlBase module = deserializeObject as ModuleControlBase;
                    module.InitData(drawingHost.DrawingControl.Drawing);
                    ComponentMenu m1=new ComponentMenu();
                    m1.Source = aassemblyType;
                    m1.USType=Enum_ComponentType.DEVICE;
                    drawingHost.DrawingControl.AutoCreateModuleControl(module, m1, string.Empty);
                }
                else if(deserializeObject is IUserBase)
                {
                    // Other user controls are wrapped in a disabled UsCtrlContainer at the saved
                    // position and layer, two units larger than the control in each direction.
                    // Example: a 100 by 40 control gets a 102 by 42 container.
                    IUserBase icMuduleActive = deserializeObject as IUserBase;
                    UsCtrlContainer container=new UsCtrlContainer();
                    container.Content = deserializeObject;
                    container.Pt_X = icMuduleActive.Pt_X;
                    container.Pt_Y = icMuduleActive.Pt_Y;
                    container.MWidth = icMuduleActive.MWidth+2;
                    container.MHeight = icMuduleActive.MHeight+2;
                    container.IsEnabled = false;
                    container.ZIndex = icMuduleActive.ZIndex;
                    if (deserializeObject is IDSPUserBase)
                    {
                        IDSPUserBase muduleBase = (IDSPUserBase)deserializeObject;
 
                        container.ModuleID = muduleBase.ModuelID;
                        container.IPAddr = muduleBase.IPAddr;
                        container.DSPModuleType = muduleBase.DSPModuleType;
                        if (deserializeObject is CornerToogleButton || deserializeObject is EditCornerToggleButton)
                        {
                            switch (muduleBase.DSPModuleType)
                            {
                                case Enum_DSPModuleType.Mixer:
                                    {
                                        // A corner toggle on a mixer becomes a MixerButton when
                                        // both InIndex and OutIndex are above zero, and a
                                        // MixerMuteButton otherwise: InIndex 2 with OutIndex 3
                                        // gives MixerButton, while InIndex 0 gives
                                        // MixerMuteButton. Toggles on any other module type become
                                        // plain toggle buttons.
                                        if (muduleBase.InIndex > 0 && muduleBase.OutIndex > 0)
                                        {
                                            container.UsType = Enum_UsType.MixerButton;
                                        }
                                        else
                                        {
                                            container.UsType = Enum_UsType.MixerMuteButton;
                                        }
                                    }
                                    break;
                                default:
                                    {
                                        container.UsType = Enum_UsType.ToggleButton;
                                    }
                                    break;
                            }
                            
                        }
                        else if (deserializeObject is SliderExt)
                        {
                            container.UsType = Enum_UsType.Slider;
                        }
                        else if (deserializeObject is TextBoxExt)
                        {
                            container.UsType = Enum_UsType.TextBox;
                        }
                        else if (deserializeObject is Meter)
                        {
                            container.UsType = Enum_UsType.Meter;
                        }
                        else if (deserializeObject is ValueLED)
                        {
                            container.UsType = Enum_UsType.LED;
                        }
                        else if (deserializeObject is StepButton)
                        {
                            container.UsType = Enum_UsType.StepButton;
                        }

                        // Every DSP control is bound to its module parameters, whatever UsType it
                        // was given.
                        BindUsercontrolModule(muduleBase);
                    }
                    else if (deserializeObject is LabelExt)
                    {
                        container.UsType = Enum_UsType.Label;
                    }
                    else if (deserializeObject is PresetButton)
                    {
                        container.UsType = Enum_UsType.PresetButton;
                    }

                    // Labels, preset buttons and other non-DSP user controls are added too; a type
                    // matched by none of the tests keeps the container's default UsType.
                    drawingHost.DrawingControl.Drawing.Add(container);
                }
                #endregion


            }
            //清除历史操作记录
            if (drawingHost.DrawingControl.Drawing != null)
            {
                // Clearing the action history after loading keeps undo from stepping back through
                // the controls just added.
                drawingHost.DrawingControl.Drawing.ActionManager.Clear();
            }
        }
        /// <summary>
        /// UserControlModule中所有ModuleID不为null部分发送
        /// </summary>
        /// <param name="mInstance"></param>
        private void BindUsercontrolModule(IDSPUserBase mInstance)
        {
            // Controls that share a ModuelID share one DSPModuleParam. The first such control
            // creates it: Mixer and Router modules pass "Matrix" to InitParam and every other type
            // passes "Mixer". The parameter object is stored in CommonData.DicDSPModuleParam only
            // when InitParam returns a parameter set, and later controls bind to the stored one. A
            // control with no id binds to nothing.
            if (!string.IsNullOrEmpty(mInstance.ModuelID))
            {
                if (!CommonData.DicDSPModuleParam.ContainsKey(mInstance.ModuelID))
                {
                    quadaNix.GFigure.Models.DSPModuleParam paramModule = new quadaNix.GFigure.Models.DSPModuleParam();
                    // A null or malformed IPAddr leaves DevIP null.
                    IPAddress devIP;
                    IPAddress.TryParse(mInstance.IPAddr, out devIP);
                    paramModule.DevIP = devIP;

                    quadaNix.GFigure.Models.BaseParam matrixParam;
                    switch (mInstance.DSPModuleType)
                    {
                        case Enum_DSPModuleType.Mixer:
                        case Enum_DSPModuleType.Router:
                            matrixParam= paramModule.InitParam(mInstance.DSPModuleType, mInstance.ModuelID, 0, "Matrix");
                            break;
                        default:
                            matrixParam= paramModule.InitParam(mInstance.DSPModuleType, mInstance.ModuelID, 0, "Mixer");
                            break;
                    }

                    // When InitParam returns null nothing is stored, so the next control with this
                    // id starts again from scratch.
                    if (matrixParam != null)
                    {
                        paramModule.InitNotifyValue();
                        mInstance.BindData(matrixParam);
                        CommonData.DicDSPModuleParam.Add(mInstance.ModuelID, paramModule);
                    }

                }
                else
                {
                    // Reuses the stored module's parameters, found in its DicDSPParams under the
                    // same ModuelID.
                    mInstance.BindData(CommonData.DicDSPModuleParam[mInstance.ModuelID].DicDSPParams[mInstance.ModuelID]);
                }

            }

        }
#endregion
    }
}
