namespace quadaNix.Protocol
{
    /// <summary>
    /// 可连接方式: how a device was found.
    /// </summary>
    public enum Enum_CanConnectType
    {
        UDP,
        SERIALPORT,
        UDPANDSERAILPORT
    }
}
