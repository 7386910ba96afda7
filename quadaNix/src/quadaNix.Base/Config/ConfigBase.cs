using System;
using System.IO;
using quadaNix.Config.Models;

namespace quadaNix.Config
{
    /// <summary>
    /// 基础配置: file names and the protocol settings, read from the files beside the program.
    /// </summary>
    public static partial class ConfigBase
    {
        /// <summary>
        /// 本地模板文件 (TemplateJson as JSON), read at start and written when templates change.
        /// </summary>
        public static string TemplateConfigFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template.json");

        /// <summary>
        /// 告警声音: played while a device sends no level data.
        /// </summary>
        public static string WaringSoundFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "warning.wav");

        /// <summary>
        /// 通讯设置 from Protocol.json: every address and port the protocol uses.
        /// </summary>
        public static ProtocolConfig Protocol = ProtocolConfig.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Protocol.json"));
    }
}
