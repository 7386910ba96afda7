namespace quadaNix.Common
{
    /// <summary>
    /// 屏幕缩放倍数: the display scaling of the screen a page is designed for.
    /// </summary>
    public enum Enum_ScreenScale
    {
        ONE,
        ONETWOFIVE,
        ONEFIVEZERO,
        ONESEVENFIVE,
        TWO,
        TWOTWOFIVE,
        TWOFIVEZERO,
        THREE
    }
}
