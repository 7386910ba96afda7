namespace quadaNix.Theme
{
    /// <summary>
    /// The answer a PopupWindow returns: the button pressed, or CANCEL when it was closed without one.
    /// </summary>
    public enum EnumDialogResult
    {
        OK,
        YES,
        NO,
        CANCEL
    }
}
