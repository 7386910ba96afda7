namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 通道类型 of a channel control.
    /// </summary>
    public enum EnumInputType
    {
        INPUT,
        OUTPUT
    }

    /// <summary>
    /// 分页方向 of a route page button: it pages the inputs or the outputs of a matrix.
    /// </summary>
    public enum Enum_InputType
    {
        INPUT,
        OUTPUT
    }

    /// <summary>
    /// 设备状态 a device status lamp shows.
    /// </summary>
    public enum Enum_UserDeviceStatus
    {
        DisConnect,
        Normal,
        BackUp,
        Error
    }

    /// <summary>
    /// 主备: whether the lamp's device is the host or the backup one.
    /// </summary>
    public enum Enum_UserDeviceHB
    {
        Host,
        Backup
    }

    /// <summary>
    /// 设备类型 of a device status lamp: an audio processor, or a conference host whose own
    /// status decides the lamp.
    /// </summary>
    public enum Enum_UserDeviceType
    {
        Audio,
        Conference
    }
}
