/*
 * Holds the editor's application-wide static state: canvas size, screen scale, template and module
 * caches, shared brushes and style, view models, a run stopwatch and the current drawing host.
 * Init fills most of this from the screen helper and application resources and has to run before
 * code reads the brushes, view models or module dictionary, which are null until then. The current
 * drawing host is stored through SetCurrentDrawingHost and used by SetPreviewPasteBehavior. The
 * dictionary properties at the end supply label-to-enum pairs for drop-down lists.
 */
using quadaNix.Common;
using quadaNix.GFigure;
using quadaNix.GFigure.Models;
using quadaNix.Main.Models;
using quadaNix.Theme;
using quadaNix.Theme.Utilities;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using UserEdit.ViewModels;

namespace UserEdit
{
    public partial class CommonData
    {
        /// <summary>
        /// 高度
        /// </summary>
        public static int CanvasHeight = 2400;

        /// <summary>
        /// 宽度
        /// </summary>
        public static int CanvasWidth = 5760;

        /// <summary>
        ///设备显示分类
        /// </summary>
        public static Enum_DeviceIdom DeviceIdom = Enum_DeviceIdom.PC;

        /// <summary>
        /// 屏幕缩放倍数
        /// </summary>
        public static Enum_ScreenScale ScreenScale;

        /// <summary>
        /// 当前项目的本地对象缓存
        /// </summary>
        public static TemplateJson LocalTemplateJson = new TemplateJson();

        /// <summary>
        /// 云端模板的对象缓存
        /// </summary>
        public static TemplateJson OnlineTemplateJson = new TemplateJson();

        /// <summary>
        /// 文件传输模块的配置对象缓存
        /// </summary>
        public static Dictionary<string, DSPModuleParam> DicDSPModuleParam;

        /// <summary>
        /// UI配置
        /// </summary>
        public static UIConfig MUIConfig = new UIConfig();

        /// <summary>
        /// 当前画布
        /// </summary>
        private static DrawingHost mCurrentDrawingHost;

        /// <summary>
        /// 升级之前加载的固件数据，用于传输
        /// </summary>
        public static byte[] UpgradeData;

        /// <summary>
        /// 半透明黑色背景
        /// </summary>
        public static SolidColorBrush Background80;

        /// <summary>
        /// 主题色背景
        /// </summary>
        public static SolidColorBrush PrimaryBrush;

        /// <summary>
        /// 文本复制内容
        /// </summary>
        public static string ClipBoradForTxt;

        /// <summary>
        /// 扩展应用的的样式
        /// </summary>
        public static Style ExtendDSPModuleStyle;

        /// <summary>
        /// 是否正在运行
        /// </summary>
        public static bool IsProjectRunning = false;

        /// <summary>
        /// 运行计时
        /// </summary>
        public static Stopwatch StopwatchTimer = new Stopwatch();

        /// <summary>
        /// 最大运行时间间隔
        /// </summary>
        public static int TickNumMax = 40;

        /// <summary>
        /// 无模式窗体模型缓存
        /// </summary>
        public static MainWindowViewModel CMainWindowViewModel;

        /// <summary>
        /// 已检索到的设备列表模型
        /// </summary>
        public static DeviceListViewModel DeviceListViewModel;

        /// <summary>
        /// 当前画板
        /// </summary>
        public static DrawingHost MCurrentDrawingHost
        {
            // Read-only; the host changes only through SetCurrentDrawingHost.
            get { return mCurrentDrawingHost; }
        }

        /// <summary>
        /// Cached DPI values; zero means not yet read, which the getters use to decide whether to
        /// call GetDPI.
        /// </summary>
        private static double dpiX, dpiY;

        /// <summary>
        /// 屏幕逻辑DPI
        /// </summary>
        public static double DPIX
        {
            get
            {
                // A zero value, including the initial one, makes the getter call GetDPI first and
                // then return whatever the field holds.
                if (dpiX == 0)
                {
                    GetDPI();
                }
                return dpiX;
            }
            // Storing a non-zero value here makes later reads skip GetDPI.
            set { dpiX = value; }
        }

        /// <summary>
        /// 屏幕逻辑DPI
        /// </summary>
        public static double DPIY
        {
            get
            {
                if (dpiY == 0)
                {
                    GetDPI();
                }
                return dpiY;
            }
            set { dpiY = value; }
        }

        /// <summary>
        /// 设置当前工作的DrawingHost
        /// </summary>
        /// <param name="host"></param>
        public static void SetCurrentDrawingHost(DrawingHost host)
        {
            // Replaces the shared host with no checks, so a null is stored as given.
            mCurrentDrawingHost = host;
        }

        /// <summary>
        /// 设置预览画布的粘贴行为
        /// </summary>
        public static void SetPreviewPasteBehavior()
        {
            // Needs a host set through SetCurrentDrawingHost, because MCurrentDrawingHost is
            // dereferenced before these null checks; when the host has no control or drawing,
            // nothing changes.
            if (MCurrentDrawingHost.DrawingControl != null && MCurrentDrawingHost.DrawingControl.Drawing != null)
            {
                // Scans the assembly that defines PreviewPaste; First throws
                // InvalidOperationException if none of the loaded behaviors is a PreviewPaste.
                IEnumerable<Behavior> behaviors = Behavior.LoadBehaviors(typeof(PreviewPaste).Assembly);
                // The chosen behavior is kept in the static Behavior.Default as well as assigned
                // to the current drawing below.
                Behavior.Default = behaviors.First((b) => b is PreviewPaste);
                MCurrentDrawingHost.DrawingControl.Drawing.Behavior = Behavior.Default; //切换为快速编辑模式
            }
        }

        public static void Init()
        {
            // Replaces the initial canvas size with the logical screen size; the int cast drops
            // any fraction.
            CanvasHeight = (int)ScreenHelper.GetLogicalHeight(); //高度
            CanvasWidth = (int)ScreenHelper.GetLogicalWidth(); //宽度
            // Sets ScreenScale from the system scaling ratio; unmatched ratios leave it unchanged.
            GetShellScreemScale();
            // Each Init starts with an empty module dictionary, discarding earlier entries.
            DicDSPModuleParam = new Dictionary<string, DSPModuleParam>(); //当前选中的文件传输模块的配置对象
            CMainWindowViewModel = new MainWindowViewModel();
            DeviceListViewModel = new DeviceListViewModel();
            // Elapsed time counts from the first Init; Start on an already running Stopwatch does
            // not reset it.
            StopwatchTimer.Start();
            // TryFindResource gives null for a missing key and the as-cast gives null for a wrong
            // type; the style may stay null, but the two brushes must resolve because Freeze is
            // called on them below.
            ExtendDSPModuleStyle = App.Current.TryFindResource("BorderStyleForExtendApp") as Style;
            Background80 = App.Current.TryFindResource("Background.80") as SolidColorBrush;
            PrimaryBrush = App.Current.TryFindResource("PrimaryBrush") as SolidColorBrush;
            // Freezing makes the brushes unmodifiable so they can be shared across elements and
            // threads; it has to come after the lookups.
            Background80.Freeze();
            PrimaryBrush.Freeze();
        }

        public static void GetDPI()
        {
        }

        /// <summary>
        /// 获取shell缩放比例
        /// </summary>
        private static void GetShellScreemScale()
        {
            // Cases use exact double equality: 1.25 selects ONETWOFIVE, but a ratio such as 1.3
            // falls to default and leaves ScreenScale at its earlier value, which is the enum's
            // default if never set.
            double ratio = ScreenHelper.GetScalingRatio();
            switch (ratio)
            {
                case 1:
                    ScreenScale = Enum_ScreenScale.ONE;
                    break;
                case 1.25:
                    ScreenScale = Enum_ScreenScale.ONETWOFIVE;
                    break;
                case 1.5:
                    ScreenScale = Enum_ScreenScale.ONEFIVEZERO;
                    break;
                case 1.75:
                    ScreenScale = Enum_ScreenScale.ONESEVENFIVE;
                    break;
                case 2:
                    ScreenScale = Enum_ScreenScale.TWO;
                    break;
                case 2.25:
                    ScreenScale = Enum_ScreenScale.TWOTWOFIVE;
                    break;
                case 2.5:
                    ScreenScale = Enum_ScreenScale.TWOFIVEZERO;
                    break;
                case 3:
                    ScreenScale = Enum_ScreenScale.THREE;
                    break;
                default:
                    break;
            }
        }

        #region 指令设计器下拉列表属性集合

        /// <summary>
        /// 可通讯协议
        /// </summary>
        public static Dictionary<string, EnumProtocolType> CmdProtocolTypeDic
        {
            get
            {
                // Each read builds a new dictionary, so a caller may change the result without
                // affecting other callers; keys are the text shown, values the enum each selects.
                return new Dictionary<string, EnumProtocolType> {
                    {"UDP", EnumProtocolType.UDP},
                    {"TCP", EnumProtocolType.TCP},
                    {"RS232", EnumProtocolType.RS232},
                    {"RS485", EnumProtocolType.RS485}
                };
            }
        }

        /// <summary>
        /// 数据编码
        /// </summary>
        public static Dictionary<string, EnumCode> CmdCodeDic
        {
            get
            {
                // Two encodings; the same fresh-instance behavior applies on every read.
                return new Dictionary<string, EnumCode> {
                    {"HEX", EnumCode.HEX},
                    {"Ascii", EnumCode.ASCII}
                };
            }
        }

        /// <summary>
        /// 链条指令接收后是否需要操作控件状态
        /// </summary>
        public static Dictionary<string, EnumCommandActionType> CmdActionTypeDic
        {
            get
            {
                // Maps the two action labels onto their enum values for the chain command list.
                return new Dictionary<string, EnumCommandActionType> {
                    {"Checked", EnumCommandActionType.Checked},
                    {"UnChecked", EnumCommandActionType.UnChecked}
                };
            }
        }

        /// <summary>
        /// 模板适用设备
        /// </summary>
        public static Dictionary<string, Enum_DeviceIdom> TemplateIdomDic
        {
            get
            {
                // Keys are display labels for the three device classes, each mapped to one
                // Enum_DeviceIdom value.
                return new Dictionary<string, Enum_DeviceIdom> {
                    {"手机", Enum_DeviceIdom.Phone},
                    {"平板", Enum_DeviceIdom.Tablet},
                    {"PC",  Enum_DeviceIdom.PC}
                };
            }
        }

        /// <summary>
        /// 模板适用平台
        /// </summary>
        public static Dictionary<string, Enum_DevicePlatform> TemplatePlatformDic
        {
            get
            {
                // Platform names map one-to-one onto the three platform enum values.
                return new Dictionary<string, Enum_DevicePlatform> {
                    {"Android", Enum_DevicePlatform.Android},
                    {"iOS", Enum_DevicePlatform.iOS},
                    {"Windows", Enum_DevicePlatform.Windows}
                };
            }
        }
        #endregion
    }
}
