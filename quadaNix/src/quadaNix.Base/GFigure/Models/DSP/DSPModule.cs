using System.Net;

namespace quadaNix.GFigure.Models.DSP
{
    /// <summary>
    /// DSP组件: a module of a device's signal chain shown on a DSP page.
    /// </summary>
    public class DSPModule : ModuleControlBase
    {
        /// <summary>
        /// 参数模型 of the module.
        /// </summary>
        public BaseParam BaseParamData { get; set; }
    }

    /// <summary>
    /// DSP设备组件: the device a DSP page belongs to; the page's drawing keeps it as its
    /// DeviceModule.
    /// </summary>
    public class DSPDeviceModule : ModuleControlBase
    {
        public IPAddress DevIP { get; set; }
    }
}
