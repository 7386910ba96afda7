namespace quadaNix.UI.SysLib
{
    /// <summary>
    /// The DSP designer's main view model, as the editor uses it.
    /// </summary>
    public interface IDesignerViewModel
    {
        /// <summary>
        /// 编译并运行 the project.
        /// </summary>
        void CompileProject();

        /// <summary>
        /// 停止运行 the project.
        /// </summary>
        void UnrunProject();

        /// <summary>
        /// 连接设备并下载存档.
        /// </summary>
        void ConnectAndPushArchive();
    }
}
