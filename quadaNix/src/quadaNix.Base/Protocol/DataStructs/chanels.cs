using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 通道 data, named by the fixed-size Mixer's RelaType; no field is read yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct chanels
    {
    }
}
