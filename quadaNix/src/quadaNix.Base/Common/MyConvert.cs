using System.Text;

namespace quadaNix.Common
{
    /// <summary>
    /// 参数转换: bits of mask words and text as 16-bit command parameters.
    /// </summary>
    public static class MyConvert
    {
        /// <summary>
        /// True when bit index (0 = lowest) of the mask is set.
        /// </summary>
        public static bool UintGetBitValue(uint value, int index)
        {
            return ((value >> index) & 1) == 1;
        }

        /// <summary>
        /// The UTF-8 bytes of the text and a closing NUL, two bytes per value (low byte first), as
        /// a command carries text in its 16-bit parameters: "AB" gives {0x4241, 0}.
        /// </summary>
        public static int[] StrTo4IntArray(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            int[] values = new int[bytes.Length / 2 + 1];
            for (int i = 0; i < bytes.Length; i++)
            {
                values[i / 2] |= bytes[i] << (i % 2 * 8);
            }
            return values;
        }
    }
}
