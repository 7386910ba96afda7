using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 会议主机与话筒: host status (0 = normal) and the open chair/VIP and delegate microphones
    /// by number; unused entries are -1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_hostMicInfo
    {
        public int host_status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public short[] chair_vip_mic_no;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public short[] open_de_mic_no;
    }
}
