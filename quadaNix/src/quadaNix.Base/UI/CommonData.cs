using quadaNix.UI.SysLib;

namespace quadaNix.UI
{
    /// <summary>
    /// UI公共数据: what the DSP designer that hosts the editor hands in. Neither program here sets
    /// it, so it stays null and the run, stop and push commands do nothing.
    /// </summary>
    public static class CommonData
    {
        /// <summary>
        /// The DSP designer's main view model.
        /// </summary>
        public static IDesignerViewModel CMainWindowViewModel { get; set; }
    }
}
