using System.Windows.Input;

namespace quadaNix.UI.SysLib
{
    /// <summary>
    /// The DSP designer's main view model, as the editor and its dialogs use it.
    /// </summary>
    public interface IDesignerViewModel
    {
        bool NeedSave { get; set; }

        ICommand PushArchiveCmd { get; }

        ICommand CompileCmd { get; }

        ICommand UnrunProjectCmd { get; }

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
