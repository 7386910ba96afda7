using System.Collections.Generic;
using System.Net;

namespace quadaNix.Config
{
    /// <summary>
    /// 设备通道配置表, one entry per device address.
    /// </summary>
    public static class DSPParamConfigCollection
    {
        public static Dictionary<IPAddress, DSPParamConfig> DicDSPParamConfig = new Dictionary<IPAddress, DSPParamConfig>();
    }
}
