using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 主混路由: the routing masks of 64 mixer outputs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_sMixer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public mixer_intput_mask[] mixer_mask;

        /// <summary>
        /// Masks allocated, nothing routed.
        /// </summary>
        public tag_sMixer(int value)
        {
            mixer_mask = mixer_intput_mask.NewArray(64);
        }
    }
}
