namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// What a pane's content is: a page (system or device drawing) or one of the side panes.
    /// </summary>
    public enum Enum_LayoutType
    {
        SYSTEM,
        DEVICE,
        COMPONETS,
        PROPERTY,
        AERIALVIEW
    }
}
