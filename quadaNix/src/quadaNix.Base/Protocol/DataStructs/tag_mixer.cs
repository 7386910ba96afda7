using System.Runtime.InteropServices;
using quadaNix.Protocol.ProtocolStructs;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 主混: routing masks and crosspoint gains of 64 outputs by 64 inputs, and the sizes in use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_mixer
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public mixer_intput_mask[] input_mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public mixer_input_gain[] input_gain;
        public short input_num;
        public short output_num;

        /// <summary>
        /// All arrays allocated, nothing routed, every gain 0.
        /// </summary>
        public tag_mixer(int value)
        {
            input_mask = mixer_intput_mask.NewArray(64);
            input_gain = new mixer_input_gain[64];
            for (int i = 0; i < input_gain.Length; i++)
            {
                input_gain[i].input_gain = new short[64];
            }
            input_num = 0;
            output_num = 0;
        }
    }
}
