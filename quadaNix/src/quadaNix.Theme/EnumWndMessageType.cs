namespace quadaNix.Theme
{
    /// <summary>
    /// The kind of a PopupWindow message, which picks its title and sign.
    /// </summary>
    public enum EnumWndMessageType
    {
        OK,
        WARNING,
        ERROR,
        QUESTION
    }
}
