namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 控件类型: the kind of a page control; None for controls of no listed kind.
    /// </summary>
    public enum ControlType
    {
        None,
        UserButton,
        UserChan,
        UserCheckButton,
        UserCombobox,
        UserDeviceStatus,
        UserGain,
        UserJumpPageButton,
        UserLevel,
        UserMicrophone,
        UserMixerButton,
        UserMixerGain,
        UserSkipButton,
        UserTextBox,
        UserVolumeButton
    }
}
