using System;
using System.Text;

namespace quadaNix.Common
{
    /// <summary>
    /// 字节转换: the conversions the device data needs (little-endian numbers, UTF-8 text).
    /// </summary>
    public static class DataConvert
    {
        /// <summary>
        /// Bytes as hex pairs separated by spaces, e.g. "A5 00 10 00".
        /// </summary>
        public static string BytesToHex(byte[] bytes)
        {
            return bytes == null ? string.Empty : BitConverter.ToString(bytes).Replace('-', ' ');
        }

        /// <summary>
        /// The unsigned little-endian number in length bytes from start: bytes {0x2B, 0x01} give 299.
        /// </summary>
        public static int BytesToInt(byte[] bytes, int start, int length)
        {
            int value = 0;
            for (int i = length - 1; i >= 0; i--)
            {
                value = (value << 8) | bytes[start + i];
            }
            return value;
        }

        /// <summary>
        /// UTF-8 text up to the first NUL (the whole array when there is none).
        /// </summary>
        public static string BytesToUTF8(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            int length = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, length < 0 ? bytes.Length : length);
        }

        /// <summary>
        /// The text padded on the left with '0' to length characters: ("101", 5) gives "00101".
        /// </summary>
        public static string PolishZero(string text, int length)
        {
            return (text ?? string.Empty).PadLeft(length, '0');
        }
    }
}
