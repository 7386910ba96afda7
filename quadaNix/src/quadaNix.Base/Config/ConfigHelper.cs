using System;
using System.IO;
using quadaNix.Config.Models;
using Newtonsoft.Json;

namespace quadaNix.Config
{
    /// <summary>
    /// 软件配置: the package information (PackageInfo.json) and the project file extension.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// The package information last read; null when PackageInfo.json is missing.
        /// </summary>
        public static PackageInfo PackageInfoData;

        /// <summary>
        /// 工程文件扩展名 (without the dot).
        /// </summary>
        public static string UserFileExt
        {
            get { return "qnp"; }
        }

        /// <summary>
        /// Reads PackageInfo.json beside the program into PackageInfoData.
        /// </summary>
        public static void ReadPackageInfoData()
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PackageInfo.json");
            PackageInfoData = File.Exists(fileName) ? JsonConvert.DeserializeObject<PackageInfo>(File.ReadAllText(fileName)) : null;
        }
    }
}
