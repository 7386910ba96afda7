using System.Windows;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 系统命令: what a check button, volume button or mixer gain works on in a device of the
    /// project: the mute, phantom power or phase of an input or output channel (volume up or down
    /// for a volume button), the system mute, or a matrix crosspoint, with up to three more
    /// crosspoints when IsUseMoreChanIndex is set (-1 marks an unused pair). Check and volume
    /// buttons count channels from 0, mixer gains from 1.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SystemCmd
    {
        [JsonProperty]
        public string IPAddr { get; set; }

        [JsonProperty]
        public EnumSystemCmdype InputType { get; set; }

        [JsonProperty]
        public EnumCMDType CMDType { get; set; }

        [JsonProperty]
        public int ChanIndex_In { get; set; }

        [JsonProperty]
        public int ChanIndex_Out { get; set; }

        [JsonProperty]
        public bool IsUseMoreChanIndex { get; set; }

        [JsonProperty]
        public int ChanIndex_In_2 { get; set; } = -1;

        [JsonProperty]
        public int ChanIndex_Out_2 { get; set; } = -1;

        [JsonProperty]
        public int ChanIndex_In_3 { get; set; } = -1;

        [JsonProperty]
        public int ChanIndex_Out_3 { get; set; } = -1;

        [JsonProperty]
        public int ChanIndex_In_4 { get; set; } = -1;

        [JsonProperty]
        public int ChanIndex_Out_4 { get; set; } = -1;

        /// <summary>
        /// 输入通道选择是否显示 in the command dialog.
        /// </summary>
        public Visibility ChanIndexVisible_In { get; set; }

        /// <summary>
        /// 输出通道选择是否显示 in the command dialog.
        /// </summary>
        public Visibility ChanIndexVisible_Out { get; set; }

        /// <summary>
        /// 控制类型选择是否显示 in the command dialog.
        /// </summary>
        public Visibility ControlTypeVisible { get; set; }

        public SystemCmd Clone()
        {
            return (SystemCmd)MemberwiseClone();
        }
    }
}
