using System;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 参数命令: a parameter address and its values. As bytes: [dsp int16][field int16] and each
    /// value as int16, all little-endian. Collection fields put the item index first, mixer
    /// crosspoints put input | output &lt;&lt; 8 there, so byte 4 is the input and byte 5 the output.
    /// </summary>
    public struct cmd_data
    {
        public int dsp_index;
        public int field_index;

        /// <summary>
        /// How many of the values are sent; -1 sends them all.
        /// </summary>
        public int count;
        public int[] values;

        public cmd_data(int dsp, int field, int count, int[] values)
        {
            dsp_index = dsp;
            field_index = field;
            this.count = count;
            this.values = values;
        }

        public byte[] ToBytes()
        {
            int n = count < 0 ? values.Length : count;
            byte[] bytes = new byte[4 + n * 2];
            BitConverter.GetBytes((short)dsp_index).CopyTo(bytes, 0);
            BitConverter.GetBytes((short)field_index).CopyTo(bytes, 2);
            for (int i = 0; i < n; i++)
            {
                BitConverter.GetBytes((short)values[i]).CopyTo(bytes, 4 + i * 2);
            }
            return bytes;
        }
    }
}
