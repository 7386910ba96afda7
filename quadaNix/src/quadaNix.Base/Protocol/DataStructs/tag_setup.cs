using System.Runtime.InteropServices;

namespace quadaNix.Protocol.DataStructs
{
    /// <summary>
    /// 设备设置: the main mixer and the channel groups.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tag_setup
    {
        public tag_mixer mainmixer;
        public tag_group group;

        /// <summary>
        /// All arrays allocated: nothing routed, gains 0, no groups.
        /// </summary>
        public tag_setup(int value)
        {
            mainmixer = new tag_mixer(0);
            group = new tag_group { input_group = new uint[8], output_group = new uint[8] };
        }
    }
}
