namespace quadaNix.GFigure
{
    /// <summary>
    /// 容器内控件类型: what a UsCtrlContainer holds, which decides how a pasted copy is bound.
    /// </summary>
    public enum Enum_UsType
    {
        None,
        ToggleButton,
        MixerButton,
        MixerMuteButton,
        Slider,
        Meter,
        LED,
        StepButton,
        TextBox,
        LevelLabel,
        Label,
        RoutePageButton,
        PresetButton
    }
}
