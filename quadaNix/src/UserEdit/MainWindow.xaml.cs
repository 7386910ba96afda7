/*
 * Runs the main editor window. The constructor builds the XAML controls, wires the tool-button
 * drag handlers and the property-display message, and fills the shared CommonData view model with
 * the dock panes and a system diagram document. It then loads the window config, language,
 * property grid and default page size. Dragging a toolbar button starts a copy drag-and-drop
 * carrying a ComponentMenu, and selection changes arriving through MsgManager.DisplayProperties
 * update the property grid for the current drawing host. Most state lives in the static
 * CommonData, which this window both fills and reads, and closing may prompt to save before
 * disposing the view model and ending the process.
 */
using quadaNix.Common;
using quadaNix.Config;
using quadaNix.GFigure;
using quadaNix.GFigure.CArrow;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.UsControl;
using quadaNix.Main.Models;
using quadaNix.Protocol;
using quadaNix.Theme;
using quadaNix.Theme.CDock;
using quadaNix.Theme.CDock.Layout;
using quadaNix.Theme.Controls;
using quadaNix.Theme.Resources;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DataObject = System.Windows.DataObject;

namespace UserEdit
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : QuadaNixWindow
	{
		/// <summary>
		/// The order matters: InitializeComponent creates the named tool_* controls and panes that
		/// BindHandler and InitData use, and InitUi runs only after InitData has registered the
		/// dock panes with the shared view model and set it as DataContext.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
			BindHandler();
			InitData();
			InitUi();
		}

		private void BindHandler()
		{
			BindToolHandler();
		}

		/// <summary>
		/// Every tool button gets the same pair of handlers, where mouse-down records the press
		/// point and mouse-move turns a small movement into a drag, so a new tool button must be
		/// subscribed to both here and removed from both in UnBindToolHandler.
		/// </summary>
		private void BindToolHandler()
		{
			//工具栏拖动事件
			tool_label.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_image.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_border.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_led.PreviewMouseDown += MainWindow_PreviewMouseDown;

			tool_label.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_image.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_border.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_led.PreviewMouseMove += MainWindow_PreviewMouseMove;


			
			
			tool_btn.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_checkbutton.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_userCheckbutton.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_chan.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_gain.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_level.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_preset_btn.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_mixer_btn.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_mixer.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_Matrix.PreviewMouseDown += MainWindow_PreviewMouseDown;
			

			tool_volume.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_userDeviceStatus.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_userMicPhone.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_usermixergain.PreviewMouseDown += MainWindow_PreviewMouseDown;
			tool_jumpPage.PreviewMouseDown += MainWindow_PreviewMouseDown;



			tool_btn.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_label.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_image.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_checkbutton.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_userCheckbutton.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_chan.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_gain.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_level.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_preset_btn.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_mixer_btn.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_mixer.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_Matrix.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_volume.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_userDeviceStatus.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_userMicPhone.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_usermixergain.PreviewMouseMove += MainWindow_PreviewMouseMove;
			tool_jumpPage.PreviewMouseMove += MainWindow_PreviewMouseMove;

			// Selection changes reported through MsgManager drive the property grid, and this
			// subscription is removed again in UnBindToolHandler while closing.
			MsgManager.DisplayProperties += MsgManager_DisplayProperties;
			Closed += MainWindow_Closed;

		}

		private void MainWindow_Closed(object sender, EventArgs e)
		{
			// Environment.Exit ends the process with code 0 once this window has closed, taking
			// down any other windows or threads still running.
			Environment.Exit(0);
		}

		private void UnBindHandler()
		{
			UnBindToolHandler();
		}

		/// <summary>
		/// Undoes the subscriptions made in BindToolHandler, and OnClosing calls it only when the
		/// close is allowed to go ahead.
		/// </summary>
		private void UnBindToolHandler()
		{
			//工具栏拖动事件
			tool_label.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_image.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_border.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_led.PreviewMouseDown -= MainWindow_PreviewMouseDown;

			tool_label.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_image.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_border.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_led.PreviewMouseMove -= MainWindow_PreviewMouseMove;




			tool_btn.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_checkbutton.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_userCheckbutton.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_chan.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_gain.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_level.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_preset_btn.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_mixer_btn.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_mixer.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_volume.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_userDeviceStatus.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_userMicPhone.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_usermixergain.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_Matrix.PreviewMouseDown -= MainWindow_PreviewMouseDown;
			tool_jumpPage.PreviewMouseDown -= MainWindow_PreviewMouseDown;


			tool_btn.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_label.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_image.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_checkbutton.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_userCheckbutton.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_chan.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_gain.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_level.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_preset_btn.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_mixer_btn.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_mixer.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_volume.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_userDeviceStatus.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_userMicPhone.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_usermixergain.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_Matrix.PreviewMouseMove -= MainWindow_PreviewMouseMove;
			tool_jumpPage.PreviewMouseMove -= MainWindow_PreviewMouseMove;

			MsgManager.DisplayProperties -= MsgManager_DisplayProperties;
		}
		private void InitData()
		{
			// The message manager starts with this window's Dispatcher before anything else, and
			// both CommonData.Init calls run before InitShotcutKey reads its commands from
			// CMainWindowViewModel.
			CommonMsgManager.Start(Dispatcher);

			CommonData.Init();
			quadaNix.GFigure.CommonData.Init();
			InitShotcutKey();
			//把左侧的停靠树加入公共数据
			CommonData.CMainWindowViewModel.AddLayouts(Enum_LayoutType.COMPONETS, avalonDock_component);
			CommonData.CMainWindowViewModel.AddLayouts(Enum_LayoutType.PROPERTY, displayProperty);
			CommonData.CMainWindowViewModel.DocPane = document_pane;
			CommonData.CMainWindowViewModel.SelectObject();
			
			// A system diagram document is opened at start-up, and the aerial view pane starts
			// hidden.
			CommonData.CMainWindowViewModel.AddSystemDiagramDoc("系统图");
			CommonData.CMainWindowViewModel.AerialViewVisible = false;

			// Bindings in the XAML resolve against the shared view model rather than the window
			// itself.
			this.DataContext = CommonData.CMainWindowViewModel;
		}
		private void InitUi()
		{
			InitWindow();
			InitUIConfig();
			InitPropertyGrid();
			InitTemplateSize();
		}
		/// <summary>
		/// Reads the template config JSON and, when a template flagged IsDefault exists, sizes the
		/// current drawing page to its height and width; the first flagged template wins, and a
		/// missing or empty file leaves the page size unchanged, as does any exception, which is
		/// caught and ignored.
		/// </summary>
		private void InitTemplateSize()
		{
			try
			{
				if (File.Exists(ConfigBase.TemplateConfigFileName))
				{
					string templateJsonString = File.ReadAllText(ConfigBase.TemplateConfigFileName);
					if (!string.IsNullOrEmpty(templateJsonString))
					{
						CommonData.LocalTemplateJson = JsonConvert.DeserializeObject<TemplateJson>(templateJsonString);
						DesignerTemplate defaultTemplate = CommonData.LocalTemplateJson.ListTemplate.FirstOrDefault(c => c.IsDefault);
						if (defaultTemplate != null)
						{
							CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageHeight = defaultTemplate.MHeight;
							CommonData.MCurrentDrawingHost.DrawingControl.DisplayPageWidth = defaultTemplate.MWidth;
						}
					}
				}
			}
			catch (Exception ex)
			{
				
			}
		}
		private void InitUIConfig()
		{
			// CommonData.MUIConfig is replaced only when loading returns a config, so a null
			// result keeps whatever CommonData already held.
			UIConfig uiConfig = quadaNix.Common.ConfigHelper.LoadUIConfigData();
			if (uiConfig != null)
			{
				CommonData.MUIConfig = uiConfig;
			}
		}
		private void InitWindow()
		{
			try
			{
				// Package info is read again here, and if it comes back null the icon, language
				// and component pane title all keep their defaults.
				quadaNix.Config.ConfigHelper.ReadPackageInfoData();//重新读取软件配置
				if (quadaNix.Config.ConfigHelper.PackageInfoData == null)
				{
					return;
				}
				InitIcon();
				InitLanguage(quadaNix.Config.ConfigHelper.PackageInfoData.defaultLanguage);
				// The pane title is looked up after InitLanguage, so it comes from the dictionary
				// just moved to the end of the merged list.
				avalonDock_component.Title = TryFindResource("MainWindow_SacIco_Toshow_Caption").ToString();
			}
			catch (Exception ex)
			{

			}
		}

		public event EventHandler ReadyForInteraction;
		/// <summary>
		/// Because the event starts with an empty handler, invoking it never meets a null delegate,
		/// even with no subscribers.
		/// </summary>
		public event EventHandler<UnhandledExceptionNotificationEventArgs> UnhandledException = (sender, e) => { };

		protected virtual void Dc_system_DrawingAttach(quadaNix.GFigure.Drawing dw_system)
		{
			dw_system.BehaviorChanged += (behavior) => { };
			// The drawing's unhandled-exception notifications are forwarded to whoever listens on
			// this window's UnhandledException event, while the behavior-change handler does
			// nothing.
			dw_system.UnhandledException += UnhandledException;
		}

		private void OnReadyForInteraction(object sender, EventArgs e)
		{
			if (ReadyForInteraction != null)
			{
				ReadyForInteraction(sender, e);
			}
		}

		#region 界面显示

		private quadaNix.GFigure.PropertyGrid _propertyGrid;

		/// <summary>
		/// 初始化界面的属性窗口
		/// </summary>
		private void InitPropertyGrid()
		{
			// The grid is created in code and placed in the property pane, and ShowProperties
			// hands it the current drawing's ActionManager along with the selection.
			_propertyGrid = new quadaNix.GFigure.PropertyGrid();
			_propertyGrid.Margin = new Thickness(5);
			displayProperty.Content = _propertyGrid;
			displayProperty.Title = Application.Current.TryFindResource("MainWindow_PropertyIco_Toshow_Caption").ToString();
		}

		/// <summary>
		/// 响应消息，显示模型属性
		/// </summary>
		private void MsgManager_DisplayProperties(object sender, quadaNix.GFigure.Drawing.SelectionChangedEventArgs e)
		{
			try
			{

				// A null argument means there is no selection event, so the drawing control itself
				// is shown after first borrowing the host's title if its own is empty.
				if (e == null)
				{
					if (string.IsNullOrEmpty(CommonData.MCurrentDrawingHost.DrawingControl.Title))
					{
						CommonData.MCurrentDrawingHost.DrawingControl.Title = CommonData.MCurrentDrawingHost.Title;
					}
					ShowProperties(CommonData.MCurrentDrawingHost.DrawingControl);
				}
				else
				{
					var items = e.SelectedFigures.ToList();
					var elements = new List<UIElement>();
					// Figures wrapped in a UsCtrlContainer are unwrapped so the grid edits the
					// hosted control rather than its container; for example, one wrapped control
					// plus one plain figure gives two elements and the list overload.
					foreach (UIElement itm in items)
					{
						if (itm is UsCtrlContainer)
						{
							elements.Add((itm as UsCtrlContainer).Content as UIElement);
						}
						else
						{
							elements.Add(itm);
						}
					}
					// One element shows its own properties, several use the multi-selection
					// overload, and zero falls back to the drawing control as in the null case.
					if (elements.Count() == 1)
					{
						ShowProperties(elements[0]);
					}
					else if(elements.Count>1)
					{
						ShowProperties(elements);
					}
					else
					{
						if (string.IsNullOrEmpty(CommonData.MCurrentDrawingHost.DrawingControl.Title))
						{
							CommonData.MCurrentDrawingHost.DrawingControl.Title = CommonData.MCurrentDrawingHost.Title;
						}
						ShowProperties(CommonData.MCurrentDrawingHost.DrawingControl);
					}
					
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				// Focus goes back to the drawing host after every update, whether it succeeded or
				// threw, so keyboard input returns to the drawing host.
				if (CommonData.MCurrentDrawingHost != null)
				{
					CommonData.MCurrentDrawingHost.Focusable = true;
					CommonData.MCurrentDrawingHost.Focus();
				}
			}
		}

		public void ShowProperties(object selection)
		{
			try
			{
				// The ActionManager comes from the Drawing, so when no Drawing is loaded nothing
				// is shown and the grid keeps its previous content.
				if (CommonData.MCurrentDrawingHost.DrawingControl.Drawing == null)
				{
					return;
				}
				_propertyGrid.Show(selection, CommonData.MCurrentDrawingHost.DrawingControl.Drawing.ActionManager);
			}
			catch (Exception ex)
			{
				
			}
		}
		public void ShowProperties(IEnumerable<object> selection)
		{
			try
			{
				// Any exception while showing the selection is caught, and the grid stays as it
				// was.
				_propertyGrid.Show(selection, CommonData.MCurrentDrawingHost.DrawingControl.Drawing.ActionManager);
			}
			catch (Exception ex)
			{
				
			}
		}

		#endregion

		#region 拖拽相关
		/// <summary>
		/// The press point, measured relative to the tool button, is compared with later mouse-move
		/// positions on the same button.
		/// </summary>
		private Point MouseDownPoint { get; set; }

		private object lockobj = new object();
		/// <summary>
		/// This flag stays set for the whole DoDragDrop call, so mouse-move events that arrive
		/// during the drag loop do not start a second drag.
		/// </summary>
		private bool _draging = false;

		/// <summary>
		/// 鼠标按下的时候记录当前位置
		/// </summary>
		private void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only the left button records a start point, and other buttons leave the previous
			// point in place.
			if (e.ChangedButton == MouseButton.Left)
			{
				MouseDownPoint = e.GetPosition((sender as DragToolButton));
			}
		}

		/// <summary>
		///  开始拖动组件
		/// </summary>
		private void MainWindow_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (_draging)
				return;
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				var component = sender as DragToolButton;
				Point curPos = e.GetPosition((sender as DragToolButton));
				// Movement of more than 2 device-independent pixels on either axis starts the
				// drag; for example, pressing at (10,10) and moving to (13,11) gives dx 3 > 2 and
				// begins it, while moving to (12,12) does not.
				if (Math.Abs(curPos.X - MouseDownPoint.X) > 2 || Math.Abs(curPos.Y - MouseDownPoint.Y) > 2)
				{
					lock (lockobj)
					{
						_draging = true;
					}
					// The drag payload is a ComponentMenu carrying the button's DragToolSource,
					// offered only as a copy.
					ComponentMenu menu = new ComponentMenu();
          menu.Source = component.DragToolSource;
          var data = new DataObject(menu);
					// DoDragDrop blocks until the drop finishes or is cancelled, and only then is
					// the flag cleared.
					DragDrop.DoDragDrop(component, data, DragDropEffects.Copy);
					lock (lockobj)
					{
						_draging = false;
					}
				}
			}
		}

		#endregion
		#region 快捷键F5,F6,F7

		private void InitShotcutKey()
		{
			// Ctrl+O, Ctrl+N and Ctrl+S open, add and save files; F5, F6 and F7 run the
			// push-archive, compile and unrun commands; Ctrl+Z and Ctrl+Y undo and redo. The
			// bindings sit on the window, so they fire from anywhere inside it unless a focused
			// control handles the key first.
			var O = new KeyBinding(CommonData.CMainWindowViewModel.FileOpenCmd, Key.O, ModifierKeys.Control);
			this.InputBindings.Add(O);
			var N = new KeyBinding(CommonData.CMainWindowViewModel.AddFileCmd, Key.N, ModifierKeys.Control);
			this.InputBindings.Add(N);
			var S = new KeyBinding(CommonData.CMainWindowViewModel.FileSaveCmd, Key.S, ModifierKeys.Control);
			this.InputBindings.Add(S);
			var F5 = new KeyBinding(CommonData.CMainWindowViewModel.PushArchiveCmd, Key.F5, ModifierKeys.None);
			this.InputBindings.Add(F5);
			var F6 = new KeyBinding(CommonData.CMainWindowViewModel.CompileCmd, Key.F6, ModifierKeys.None);
			this.InputBindings.Add(F6);
			var F7 = new KeyBinding(CommonData.CMainWindowViewModel.UnrunProjectCmd, Key.F7, ModifierKeys.None);
			this.InputBindings.Add(F7);

			var undo = new KeyBinding(CommonData.CMainWindowViewModel.UndoCmd, Key.Z, ModifierKeys.Control);
			this.InputBindings.Add(undo);

			var redo = new KeyBinding(CommonData.CMainWindowViewModel.RedoCmd, Key.Y, ModifierKeys.Control);
			this.InputBindings.Add(redo);
		}

		#endregion


		#region 文件管理

		private void Menu_Item_Exit_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btn_max_Click(object sender, RoutedEventArgs e)
		{
			MaxCursorPage();
		}

		private void btn_min_Click(object sender, RoutedEventArgs e)
		{
			WindowState = System.Windows.WindowState.Minimized;
		}

		protected IntPtr CriticalHandle
		{
			get
			{
				// Reads Window's non-public CriticalHandle property by reflection to get the
				// native window handle that SendMessage needs.
				return (IntPtr)typeof(Window).GetProperty("CriticalHandle",
						  BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this, new object[0]);
			}
		}

		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();
		[DllImport("user32.dll")]
		public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
		private void grid_form_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A double-click toggles maximize, while a single left press releases mouse capture
			// and sends WM_NCLBUTTONDOWN (0xA1) with HTCAPTION (0x02), so Windows drags the window
			// as if its title bar were pressed; the event is marked handled either way.
			if (e.ClickCount == 2)
				MaxCursorPage();
			else if (e.ChangedButton == MouseButton.Left)
			{
				ReleaseCapture();
				SendMessage(CriticalHandle, 0xA1, 0x02, 0);
			}
			e.Handled = true;
		}



		private void MaxCursorPage()
		{
			// Toggles between Normal and Maximized, and a Minimized window also goes to Normal.
			if (this.WindowState == System.Windows.WindowState.Normal)
			{
				WindowState = System.Windows.WindowState.Maximized;
			}
			else
			{
				WindowState = System.Windows.WindowState.Normal;
			}
		}
		[DllImport("kernel32.dll")]
		private static extern uint SetThreadExecutionState(ExecutionState esFlags);

		/// <summary>
		/// These are flags for SetThreadExecutionState, so they can be combined, and Continuous
		/// keeps the requested state in force until it is changed.
		/// </summary>
		[FlagsAttribute]
		enum ExecutionState : uint
		{
			Continuous = 0x80000000,
			DisplayRequired = 0x00000002,
			SystemRequired = 0x00000001,
			AwayModeRequired = 0x00000040,
		}

		#endregion

		private void InitLanguage(Enum_Language language)
		{
			// The merged dictionaries are copied to a list first, so the search does not run over
			// the collection that is changed afterwards.
			var dics = new List<ResourceDictionary>();
			foreach (var rd in Application.Current.Resources.MergedDictionaries)
			{
				dics.Add(rd);
			}
			string subName = string.Empty;
			LanguageManager.Instance.CurrentLanguage = language;
			// Chinese maps to "zh", while English and any other language map to "en".
			switch (language)
			{
				case Enum_Language.Chinese:
					subName = "zh";
					break;
				case Enum_Language.English:
					subName = "en";
					break;
				default:
					subName = "en";
					break;
			}
			// The dictionary whose Source string equals the code is removed and added back, which
			// moves it to the end of MergedDictionaries, where WPF resource lookup gives it
			// precedence over earlier dictionaries with the same keys.
			var resourceDictionary = dics.FirstOrDefault(d => d.Source.OriginalString.Equals(subName));
			Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
			Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
		}

		#region 界面的关闭、隐藏时被调用

		private void LayoutDocument_Hiding(object sender, CancelEventArgs e)
		{
			var doc = sender as LayoutAnchorable;
			if (doc != null)
			{
				// Hiding a dock pane clears the matching visibility flag on the view model so the
				// flag matches the UI, and layout types other than these three are ignored.
				switch (doc.LayoutType)
				{
					case Enum_LayoutType.COMPONETS:
						CommonData.CMainWindowViewModel.ComponetsDocVisible = false;
						break;
					case Enum_LayoutType.PROPERTY:
						CommonData.CMainWindowViewModel.PropertyDocVisible = false;
						break;
					case Enum_LayoutType.AERIALVIEW:
						CommonData.CMainWindowViewModel.AerialViewVisible = false;
						break;
				}
			}
		}

		#endregion

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);
			// A mouse press anywhere in the window, seen in the tunnelling preview phase, hides
			// the shared colour picker window.
			quadaNix.GFigure.CommonData.WndColorPicker.Hide();
		}

		#region 关闭时被调用
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			PopupWindow wndMessage = new PopupWindow();
			wndMessage.Owner = this;
			wndMessage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			String msgFormat = Application.Current.TryFindResource("MainWindow_ExitMessage_Caption").ToString();
			// The exit prompt shows the saved path in quotes and appears only when NeedSave is
			// set; otherwise the window closes without asking.
			msgFormat = string.Format(msgFormat, "\"" + CommonData.CMainWindowViewModel.SavedPath + "\"");
			bool canClose = false;
			if (CommonData.CMainWindowViewModel.NeedSave)
			{
				var ret = wndMessage.ShowMessage(msgFormat, EnumButtonStyle.YESORNO, EnumWndMessageType.QUESTION);
				// YES closes only if FileSave reports success, NO closes without saving, and
				// CANCEL keeps the window open.
				switch (ret)
				{
					case EnumDialogResult.YES:
						canClose = CommonData.CMainWindowViewModel.FileSave();
						break;
					case EnumDialogResult.NO:
						canClose = true;
						break;
					case EnumDialogResult.CANCEL:
						canClose = false;
						break;
				}
			}
			else
			{
				canClose = true;
			}
			// When the close is allowed, the colour picker is hidden, the handlers are unbound and
			// the view model is disposed before the base handling; otherwise setting Cancel keeps
			// the window open.
			if (canClose)
			{
				quadaNix.GFigure.CommonData.WndColorPicker.Hide();
				UnBindHandler();
				CommonData.CMainWindowViewModel.Dispose();
				base.OnClosing(e);
			}
			else
			{
				e.Cancel = true;
			}
			// The style-saving command runs in both branches, after the decision about closing has
			// been made.
			CommonData.CMainWindowViewModel.SaveStyleToLocalCmd.Execute(null);
		}

		#endregion

		private void InitIcon()
		{
			// The icon is decoded from the base64 iconData in the package info, and with no
			// package info or logo the default icon is kept.
			if (quadaNix.Config.ConfigHelper.PackageInfoData == null || quadaNix.Config.ConfigHelper.PackageInfoData.logo == null)
				return;
			var iconString = quadaNix.Config.ConfigHelper.PackageInfoData.logo.iconData;
			byte[] bytes = Convert.FromBase64String(iconString);
			using (var ms = new MemoryStream(bytes))
			{
				var imageSource = new BitmapImage();
				imageSource.BeginInit();
				imageSource.StreamSource = ms;
				// OnLoad makes EndInit read the whole stream, so the image no longer needs the
				// MemoryStream once the using block disposes it, and Freeze then makes the image
				// immutable.
				imageSource.CacheOption = BitmapCacheOption.OnLoad;
				imageSource.EndInit();
				imageSource.Freeze();
				Icon = imageSource;
			}
		}

		private void btn_top_Checked(object sender, RoutedEventArgs e)
		{
			// While the pin toggle is checked, the window stays above other windows that are not
			// topmost.
			this.Topmost = true;
		}

		private void btn_top_Unchecked(object sender, RoutedEventArgs e)
		{
			this.Topmost = false;
		}
	}
}
