using System;
using System.IO;
using Newtonsoft.Json;

namespace quadaNix.Common
{
    /// <summary>
    /// 界面配置读取.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// The UI configuration from UIConfig.json beside the program, or null when the file is
        /// missing.
        /// </summary>
        public static UIConfig LoadUIConfigData()
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UIConfig.json");
            return File.Exists(fileName) ? JsonConvert.DeserializeObject<UIConfig>(File.ReadAllText(fileName)) : null;
        }
    }
}
