using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 通道编组: 8 input and 8 output groups, bit n of a mask = channel n.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_group
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] input_group;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] output_group;
    }

    /// <summary>
    /// 通道编组 of version 1 boards: 4 input and 4 output groups.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_group_bd
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] input_group;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] output_group;
    }
}
