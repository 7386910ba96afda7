namespace quadaNix.GFigure.Models.DSP
{
    /// <summary>
    /// 组件类型: the kind of DSP module a control or model belongs to.
    /// </summary>
    public enum Enum_DSPModuleType
    {
        none,
        Mixer,
        Router
    }
}
