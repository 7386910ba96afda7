using System;
using System.Runtime.InteropServices;

namespace quadaNix.Protocol
{
    /// <summary>
    /// 结构打包: device structs to and from their byte layout (sequential, packed, little-endian).
    /// </summary>
    public static class DataPack
    {
        /// <summary>
        /// The struct the bytes hold, or null when their length is not the struct's size.
        /// </summary>
        public static object ToStruct(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
            if (bytes == null || bytes.Length != size)
            {
                return null;
            }
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, 0, buffer, size);
                return Marshal.PtrToStructure(buffer, type);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The bytes of a struct; its arrays must have their full sizes.
        /// </summary>
        public static byte[] ToBytes(object value)
        {
            int size = Marshal.SizeOf(value);
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
