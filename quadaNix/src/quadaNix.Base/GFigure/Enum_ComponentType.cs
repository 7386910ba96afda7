namespace quadaNix.GFigure
{
    /// <summary>
    /// 组件类型: the kind of page (and of the controls dropped on it).
    /// </summary>
    public enum Enum_ComponentType
    {
        DEVICE,
        DSP
    }
}
