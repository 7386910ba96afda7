namespace quadaNix.Main.Models
{
    /// <summary>
    /// 设备显示分类: the kind of screen a page is designed for.
    /// </summary>
    public enum Enum_DeviceIdom
    {
        PC,
        Phone,
        Tablet
    }
}
