using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace quadaNix.Config
{
    /// <summary>
    /// DSP模块配置: one module of a device as the run-time panel models it.
    /// </summary>
    public class DSPConfig
    {
        /// <summary>
        /// 模块名称: the name the panel keeps the module under.
        /// </summary>
        public string DspName;

        /// <summary>
        /// 模块类型: the model class, UserRun.Models.Params.&lt;DspType&gt;.
        /// </summary>
        public string DspType;

        /// <summary>
        /// The module's DSP number on the device; a per-channel module adds the channel to it.
        /// </summary>
        public int DspIndex;

        /// <summary>
        /// What the module's commands are logged as (Chinese and English).
        /// </summary>
        public string InputType;
        public string InputTypeEn;
        public string Tag;
        public string TagEn;
    }

    public static partial class ConfigBase
    {
        /// <summary>
        /// DSP模块 from DspConfigs.json beside the program.
        /// </summary>
        public static List<DSPConfig> DspConfigs = JsonConvert.DeserializeObject<List<DSPConfig>>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DspConfigs.json")));
    }
}
