using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// One mixer output's routing: input i is bit i % 16 of word i / 16 (inputs 0-63).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct mixer_intput_mask
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] input_mask;

        /// <summary>
        /// count masks with their words allocated (all clear).
        /// </summary>
        public static mixer_intput_mask[] NewArray(int count)
        {
            mixer_intput_mask[] masks = new mixer_intput_mask[count];
            for (int i = 0; i < count; i++)
            {
                masks[i].input_mask = new ushort[4];
            }
            return masks;
        }
    }
}
