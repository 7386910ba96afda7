using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 话筒: the lamp of microphone MicNo of a conference host (IPAddr), lit while the host reports
    /// the microphone open.
    /// </summary>
    public class UserMicrophone : ModuleControlBase, IDSPUserBase
    {
        private readonly Ellipse lamp = Looks.Lamp();
        private bool isChecked;

        public UserMicrophone()
        {
            Width = 100;
            Height = 24;
            StackPanel look = new StackPanel { Orientation = Orientation.Horizontal };
            look.Children.Add(lamp);
            look.Children.Add(Looks.Caption(this));
            Content = look;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserMicrophone; }
        }

        /// <summary>
        /// 话筒号
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public int MicNo { get; set; }

        /// <summary>
        /// 是否打开
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                lamp.Fill = value ? Brushes.LimeGreen : Brushes.DimGray;
            }
        }

        /// <summary>
        /// 是否可发送: false while the page view applies a report of the host.
        /// </summary>
        public bool IsCanSend { get; set; } = true;

        [JsonProperty]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        [JsonProperty]
        public int InIndex { get; set; }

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
