using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;

namespace quadaNix.Common
{
    /// <summary>
    /// 常用方法: ids, address checks, text from device bytes and the screen size.
    /// </summary>
    public static class Lib
    {
        /// <summary>
        /// A new 16-character id: the first 8 bytes of a new Guid as hex.
        /// </summary>
        public static string NewGuid16()
        {
            return BitConverter.ToString(Guid.NewGuid().ToByteArray(), 0, 8).Replace("-", string.Empty);
        }

        /// <summary>
        /// True when the text is Base64 (as a compressed project file is); plain JSON is not.
        /// </summary>
        public static bool IsBase64(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            text = text.Trim();
            if (text.Length % 4 != 0 || !Regex.IsMatch(text, @"^[A-Za-z0-9+/]*={0,2}$"))
            {
                return false;
            }
            try
            {
                Convert.FromBase64String(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// True for a dotted IPv4 address of four numbers 0-255, e.g. "192.168.1.10".
        /// </summary>
        public static bool IsValidIP(string ip)
        {
            IPAddress address;
            return Regex.IsMatch(ip ?? string.Empty, @"^\d{1,3}(\.\d{1,3}){3}$") && IPAddress.TryParse(ip, out address);
        }

        /// <summary>
        /// The UTF-8 text of a fixed-size device field, up to its first NUL.
        /// </summary>
        public static string GetStringFromBytes(byte[] bytes)
        {
            return DataConvert.BytesToUTF8(bytes);
        }

        /// <summary>
        /// 主屏幕尺寸 (device-independent units, as window sizes are given).
        /// </summary>
        public static Size GetScreenPixel()
        {
            return new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
        }
    }
}
