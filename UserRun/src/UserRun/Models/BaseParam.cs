using System.Collections.Generic;
using System.Net;

namespace UserRun.Models
{
    /// <summary>
    /// DSP模块参数: one module of a device (quadaNix.Config.DSPConfig) and its values.
    /// </summary>
    public abstract class BaseParam : NotifyData
    {
        protected BaseParam()
        {
            ChnnIndex = -1;
        }

        public string Name { get; set; }

        /// <summary>
        /// The module's DSP number, the first part of its parameter addresses.
        /// </summary>
        public int DspIndex { get; set; }

        /// <summary>
        /// The channel of a per-channel module; -1 for a module of the whole device.
        /// </summary>
        public int ChnnIndex { get; set; }

        public string InputType { get; set; }
        public string InputTypeEn { get; set; }
        public string Tag { get; set; }
        public string TagEn { get; set; }

        /// <summary>
        /// Every device value of the module (filled by InitData).
        /// </summary>
        public List<NotifyValueInfo> CompileFiledList { get; private set; }

        /// <summary>
        /// Creates the module's values; DevIP is set first.
        /// </summary>
        public abstract void InitParam();

        /// <summary>
        /// Creates the values and lists every [Compile] value as this module's.
        /// </summary>
        public void InitData()
        {
            InitParam();
            CompileFiledList = InitCompileDic(new List<int>(), CompileFiledType.Simple);
            foreach (NotifyValueInfo info in CompileFiledList)
            {
                info.Param = this;
            }
        }
    }

    /// <summary>
    /// 参数管理表, one ParamManager per device address.
    /// </summary>
    public static class ParamManagerCollection
    {
        public static Dictionary<IPAddress, ParamManager> DicParamManager = new Dictionary<IPAddress, ParamManager>();
    }

    /// <summary>
    /// The module names (DSPConfig.DspName) the view models look modules up by.
    /// </summary>
    public static class ClassFieldInfoEntity
    {
        public const string INPUTPARAMKEY = "信号源";
        public const string OUTPUTPARAMKEY = "输出通道";
        public static readonly string SYSTEMSETTING_KEY = CommonData.Language.WatchParams;
    }
}
