using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 设备状态灯: a lamp for the state of a device (IPAddr) the page view reports: grey while it is
    /// not connected, green when it works, blue when it works as the backup, red on an error.
    /// </summary>
    public class UserDeviceStatus : ModuleControlBase, IDSPUserBase
    {
        private readonly Ellipse lamp = Looks.Lamp();
        private Enum_UserDeviceStatus deviceStatus;

        public UserDeviceStatus()
        {
            Width = 120;
            Height = 24;
            StackPanel look = new StackPanel { Orientation = Orientation.Horizontal };
            look.Children.Add(lamp);
            look.Children.Add(Looks.Caption(this));
            Content = look;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserDeviceStatus; }
        }

        /// <summary>
        /// 设备状态
        /// </summary>
        public Enum_UserDeviceStatus DeviceStatus
        {
            get { return deviceStatus; }
            set
            {
                deviceStatus = value;
                switch (value)
                {
                    case Enum_UserDeviceStatus.Normal:
                        lamp.Fill = Brushes.LimeGreen;
                        break;
                    case Enum_UserDeviceStatus.BackUp:
                        lamp.Fill = Brushes.DodgerBlue;
                        break;
                    case Enum_UserDeviceStatus.Error:
                        lamp.Fill = Brushes.Red;
                        break;
                    default:
                        lamp.Fill = Brushes.DimGray;
                        break;
                }
            }
        }

        /// <summary>
        /// 主备
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public Enum_UserDeviceHB UserDeviceHB { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public Enum_UserDeviceType UserDeviceType { get; set; }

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
