using System.Runtime.InteropServices;
using quadaNix.Main.Models;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 移动设备信息, the answer to a mobile search: address, name and screen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class mobile_devInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ipaddr;

        /// <summary>
        /// UTF-8, NUL-padded.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] name;
        public Enum_DevicePlatform platform;
        public Enum_DeviceIdom idom;
        public int width;
        public int height;
        public float density;
    }
}
