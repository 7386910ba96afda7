namespace quadaNix.GFigure
{
    /// <summary>
    /// 系统命令类型: what a system command controls on its device.
    /// </summary>
    public enum EnumSystemCmdype
    {
        INPUT,
        OUTPUT,
        SYSTEM,
        MATRIX,
        MATRIX_VIDEO
    }

    /// <summary>
    /// 控制类型: the value a system command switches (mute, phantom power, phase) or steps
    /// (volume up or down).
    /// </summary>
    public enum EnumCMDType
    {
        MUTE,
        PHANT,
        PHASE,
        ADDVOLUME,
        SUBVOLUME
    }

    /// <summary>
    /// 数据编码: how a custom command's text becomes bytes.
    /// </summary>
    public enum EnumCode
    {
        HEX,
        ASCII
    }

    /// <summary>
    /// 通讯协议: how a custom command goes out.
    /// </summary>
    public enum EnumProtocolType
    {
        UDP,
        TCP,
        RS232,
        RS485
    }

    /// <summary>
    /// 命令触发动作: the button action a custom command is sent on.
    /// </summary>
    public enum EnumCommandActionType
    {
        Clicked,
        Checked,
        UnChecked
    }
}
