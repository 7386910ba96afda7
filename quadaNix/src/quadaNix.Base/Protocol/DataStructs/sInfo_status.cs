using System.Runtime.InteropServices;
using quadaNix.Protocol.ProtocolStructs;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 设备全部状态 (version 2): routing, channel counts, scene, system mute, 64 input and 64
    /// output channels, 16 scene names and 8 input and 8 output groups (bit n = channel n).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sInfo_status
    {
        public static string Version = "2.0";

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public mixer_intput_mask[] mixer_mask;
        public int ntxchannels;
        public int nrxchannels;
        public int current_scene;
        public int system_mute;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public chan_status[] input_channel_status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public chan_status[] output_channel_status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public scene_name[] sName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] input_group;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public uint[] output_group;
    }

    /// <summary>
    /// 设备全部状态 (version 1): no channel names, links or groups; names are asked per channel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct sInfo_status_v1
    {
        public static string Version = "1.0";

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public mixer_intput_mask[] mixer_mask;
        public int ntxchannels;
        public int nrxchannels;
        public int current_scene;
        public int system_mute;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public chan_status_v1[] input_channel_status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public chan_status_v1[] output_channel_status;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public scene_name[] sName;
    }
}
