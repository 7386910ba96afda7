using System.Collections.Generic;
using System.Net;
using System.Windows.Media;
using quadaNix.GFigure;
using quadaNix.GFigure.Models;

namespace UserRun.ViewModels
{
    /// <summary>
    /// 运行公共数据: what the run-time panel's main view model shares: the pages' devices and
    /// their view models, the group images and the page shown.
    /// </summary>
    public static class CommonData
    {
        private static DrawingHost mCurrentDrawingHost;

        /// <summary>
        /// 设备视图模型: one per device address the pages name.
        /// </summary>
        public static Dictionary<IPAddress, MainViewModels> DicMainViewModels = new Dictionary<IPAddress, MainViewModels>();

        /// <summary>
        /// 逻辑设备列表: the device addresses of the open project.
        /// </summary>
        public static Dictionary<IPAddress, bool> mListIPAddrs = new Dictionary<IPAddress, bool>();

        /// <summary>
        /// 编组图片: the fader thumb of a channel in group n is image n (modulo the count).
        /// </summary>
        public static List<ImageSource> ListGroupImg = new List<ImageSource>();

        /// <summary>
        /// 已检索到的设备列表模型: the main view model, whose DeviceList a search fills.
        /// </summary>
        public static MainWindowViewModel DeviceListViewModel;

        /// <summary>
        /// DSP模块参数 by module ID.
        /// </summary>
        public static Dictionary<string, DSPModuleParam> DicDSPModuleParam = new Dictionary<string, DSPModuleParam>();

        /// <summary>
        /// 当前画板
        /// </summary>
        public static DrawingHost MCurrentDrawingHost
        {
            get { return mCurrentDrawingHost; }
        }

        /// <summary>
        /// 设置当前显示的DrawingHost
        /// </summary>
        public static void SetCurrentDrawingHost(DrawingHost host)
        {
            mCurrentDrawingHost = host;
        }
    }
}
