using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using quadaNix.GFigure.Controls;
using quadaNix.Protocol;
using quadaNix.Theme;
using UserRun.ViewModels;

namespace UserRun
{
    /// <summary>
    /// 运行主窗口: the pages of the project named at the start, one tab each, the devices found,
    /// refresh, full screen and the busy mask of a search. Its gain panel (menu_gainpanel holding
    /// mixGain) is the context menu of the mixer buttons.
    /// </summary>
    public partial class MainWindow : QuadaNixWindow
    {
        /// <summary>
        /// 编组颜色: group n shows its fader thumbs in colour n.
        /// </summary>
        private static readonly Color[] GroupColors = { Colors.Red, Colors.Orange, Colors.Gold, Colors.LimeGreen, Colors.DeepSkyBlue, Colors.RoyalBlue, Colors.MediumOrchid, Colors.HotPink };

        /// <summary>
        /// 增益面板
        /// </summary>
        internal readonly ContextMenu menu_gainpanel = new ContextMenu();

        /// <summary>
        /// The gain fader of the gain panel. Made here, it also loads the page controls' assembly
        /// before a project's controls are looked up in it.
        /// </summary>
        internal readonly UserMixerGain mixGain = new UserMixerGain();

        /// <summary>
        /// Shows the window and opens the project file startArgument names (empty: none).
        /// </summary>
        public MainWindow(string startArgument)
        {
            InitializeComponent();
            // Dragging the fader is no menu click: the panel stays open.
            menu_gainpanel.Items.Add(new MenuItem { Header = mixGain, StaysOpenOnClick = true });
            // The view model reads the gain panel through Application.Current.MainWindow.
            Application.Current.MainWindow = this;
            CommonMsgManager.Start(Dispatcher);
            foreach (Color color in GroupColors)
            {
                ViewModels.CommonData.ListGroupImg.Add(new DrawingImage(new GeometryDrawing(new SolidColorBrush(color), null, new RectangleGeometry(new Rect(0, 0, 1, 1)))));
            }

            MainWindowViewModel vm = new MainWindowViewModel();
            vm.DocPane = document_pane;
            ViewModels.CommonData.DeviceListViewModel = vm;
            DataContext = vm;
            vm.OpenJsonFile(startArgument);
        }
    }
}
