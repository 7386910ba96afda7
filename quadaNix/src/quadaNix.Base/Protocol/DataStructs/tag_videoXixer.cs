using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 视频矩阵: the routing masks of 64 video outputs (input i is bit i % 16 of word i / 16).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_videoXixer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public mixer_intput_mask[] mixer_mask;
    }
}
