using System.Windows.Controls;
using System.Windows.Data;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 增益输入框: shows the gain (dB) of one input or output channel (ChanType, InIndex from 1) of a
    /// device and takes a typed one. The page view gives it the channel as data context.
    /// </summary>
    public class UserTextBox : ModuleControlBase, IDSPUserBase
    {
        public UserTextBox()
        {
            Width = 80;
            Height = 26;
            TextBox box = new TextBox { VerticalContentAlignment = System.Windows.VerticalAlignment.Center };
            box.SetBinding(TextBox.TextProperty, new Binding("Gain") { StringFormat = "0.0" });
            Content = box;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserTextBox; }
        }

        /// <summary>
        /// 通道类型
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public EnumInputType ChanType { get; set; }

        [JsonProperty]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        /// <summary>
        /// 通道号 (from 1)
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public int InIndex { get; set; } = 1;

        [JsonProperty]
        public int OutIndex { get; set; }

        /// <summary>
        /// Takes the module's model as the data context.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
        }
    }
}
