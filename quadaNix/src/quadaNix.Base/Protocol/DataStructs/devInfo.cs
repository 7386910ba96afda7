using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 设备信息, the answer to a search: address, name, product and channel counts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct devInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ipaddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] netmask;

        /// <summary>
        /// UTF-8, NUL-padded.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] name;
        public Enum_ProductType product_type;
        public int localrx;
        public int danterx;
        public int localtx;
        public int dantetx;
    }
}
