using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 自动混音 data, mapped from DSPType.AUTOMIXER; no field is read yet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_automixer
    {
    }
}
