namespace quadaNix.Main.Models
{
    /// <summary>
    /// 设备平台: the system of the device a page is designed for.
    /// </summary>
    public enum Enum_DevicePlatform
    {
        Android,
        iOS,
        Windows
    }
}
