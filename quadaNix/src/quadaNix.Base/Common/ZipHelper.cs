using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace quadaNix.Common
{
    /// <summary>
    /// 压缩: project text as Base64 of its gzip-compressed bytes.
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// Compresses the text as UTF-16 with its byte order mark (the project file form).
        /// </summary>
        public static string Compress(string text)
        {
            return Zip(Encoding.Unicode.GetPreamble(), Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// Compresses the text as UTF-8 (the form sent to mobile devices).
        /// </summary>
        public static string CompressUtf8(string text)
        {
            return Zip(new byte[0], Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// The text back from either form; the byte order mark tells UTF-16 from UTF-8.
        /// </summary>
        public static string Decompress(string text)
        {
            using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(text.Trim())), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }

        private static string Zip(byte[] preamble, byte[] bytes)
        {
            var output = new MemoryStream();
            using (var zip = new GZipStream(output, CompressionMode.Compress))
            {
                zip.Write(preamble, 0, preamble.Length);
                zip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }
    }
}
