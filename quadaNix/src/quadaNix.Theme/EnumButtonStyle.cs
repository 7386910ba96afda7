namespace quadaNix.Theme
{
    /// <summary>
    /// The buttons a PopupWindow offers.
    /// </summary>
    public enum EnumButtonStyle
    {
        OK,
        YESORNO
    }
}
