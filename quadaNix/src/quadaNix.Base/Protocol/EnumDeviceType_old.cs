namespace quadaNix.Protocol
{
    /// <summary>
    /// 旧设备类型: kept as the type of ParamManager.DeviceType; no value is used.
    /// </summary>
    public enum EnumDeviceType_old
    {
    }
}
