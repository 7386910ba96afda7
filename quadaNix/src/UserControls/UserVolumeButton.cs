using System.Windows.Media;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 音量按钮: a button for a volume step (SystemCmd: ADDVOLUME or SUBVOLUME on an input or
    /// output channel, from 0, of a device).
    /// </summary>
    public class UserVolumeButton : LabelControl
    {
        public UserVolumeButton()
        {
            Width = 80;
            Height = 30;
            BgColor = Brushes.LightGray;
            Content = Looks.Caption(this);
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserVolumeButton; }
        }

        [PropertyGridVisible(true)]
        public override bool VisibleAttribute
        {
            get { return base.VisibleAttribute; }
        }

        /// <summary>
        /// 系统命令
        /// </summary>
        [JsonProperty]
        public SystemCmd SystemCmd { get; set; } = new SystemCmd { CMDType = EnumCMDType.ADDVOLUME };
    }
}
