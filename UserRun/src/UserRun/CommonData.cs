using quadaNix.Theme.Resources;

namespace UserRun
{
    /// <summary>
    /// What the UserRun models share: the language shown and the DSP module names.
    /// </summary>
    public static class CommonData
    {
        /// <summary>
        /// 0 Chinese, 1 English: the language the program shows (LanguageManager).
        /// </summary>
        public static int CurrentLanguage
        {
            get { return (int)LanguageManager.Instance.CurrentLanguage; }
        }

        /// <summary>
        /// DSP模块名称: the names the module list (quadaNix.Config.DSPConfig.DspName) gives the
        /// modules, whatever language is shown.
        /// </summary>
        public static class Language
        {
            public static readonly string GoldenCratesControl = "金箱控制";
            public static readonly string DiamondCratesControl = "钻石箱控制";
            public static readonly string Paraunit_uma64d = "UMA64D参数";
            public static readonly string Paraunit_autouma = "自动UMA参数";
            public static readonly string Paraunit_ben = "BEN参数";
            public static readonly string WatchParams = "监控参数";
            public static readonly string ChannelEQ = "输入均衡";
            public static readonly string OutputEQ = "输出均衡";
            public static readonly string ChannelAGC = "输入自动增益";
            public static readonly string OutputAGC = "输出自动增益";
            public static readonly string DelayTime = "延时";
            public static readonly string GainFader = "增益推子";
            public static readonly string ChannelRouter = "输入路由";
            public static readonly string SignalSource = "信号发生器";
            public static readonly string ScalingDown = "衰减";
            public static readonly string AECSelector = "回声消除参考";
        }
    }
}
