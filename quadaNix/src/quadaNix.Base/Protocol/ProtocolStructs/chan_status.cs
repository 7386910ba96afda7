using System.Runtime.InteropServices;

namespace quadaNix.Protocol.ProtocolStructs
{
    /// <summary>
    /// 通道状态 in sInfo_status: gains in hundredths of a dB, flags 1 = on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct chan_status
    {
        /// <summary>
        /// UTF-8, NUL-padded.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] name;
        public short link;
        public short gain;
        public short mute;
        public short maxgain;
        public short mingain;
    }

    /// <summary>
    /// 通道状态 in sInfo_status_v1 (no name or link).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct chan_status_v1
    {
        public short gain;
        public short mute;
        public short maxgain;
        public short mingain;
    }

    /// <summary>
    /// 场景名称: UTF-8, NUL-padded.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct scene_name
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] name;
    }

    /// <summary>
    /// One mixer output's crosspoint gains, hundredths of a dB per input.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct mixer_input_gain
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public short[] input_gain;
    }
}
