using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 混音按钮: a matrix crosspoint (InIndex, OutIndex, from 1) of a mixer device: checked while the
    /// input goes to the output, with the crosspoint gain as its title. With RowInterlock, checking
    /// it clears the other interlocked buttons of its output; the page view does that.
    /// </summary>
    public class UserMixerButton : UserCheckButton, IDSPUserBase
    {
        public UserMixerButton()
        {
            Width = 60;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserMixerButton; }
        }

        [JsonProperty]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        /// <summary>
        /// 输入通道 (from 1)
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public int InIndex { get; set; } = 1;

        /// <summary>
        /// 输出通道 (from 1)
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public int OutIndex { get; set; } = 1;

        /// <summary>
        /// 行互锁
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public bool RowInterlock { get; set; }

        /// <summary>
        /// Takes the module's model as the data context.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
        }
    }
}
