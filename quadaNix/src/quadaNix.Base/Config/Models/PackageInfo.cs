using quadaNix.Theme.Resources;

namespace quadaNix.Config.Models
{
    /// <summary>
    /// 软件包信息: the program's icon and starting language.
    /// </summary>
    public class PackageInfo
    {
        /// <summary>
        /// 图标.
        /// </summary>
        public PackageLogo logo;

        /// <summary>
        /// 默认语言.
        /// </summary>
        public Enum_Language defaultLanguage;
    }

    /// <summary>
    /// 图标数据.
    /// </summary>
    public class PackageLogo
    {
        /// <summary>
        /// The icon image as Base64 (PNG).
        /// </summary>
        public string iconData;
    }
}
