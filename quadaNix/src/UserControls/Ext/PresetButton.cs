using System.Windows.Controls;
using Newtonsoft.Json;
using quadaNix.Protocol;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 保存场景按钮: the button that saves the current preset (scene) of the devices of the project;
    /// IPAddr names a device the page view then looks for.
    /// </summary>
    public class PresetButton : Button, IUserBase
    {
        public PresetButton()
        {
            Width = 60;
            Height = 30;
            Content = "Preset";
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        public string TypeName
        {
            get { return GetType().FullName; }
        }

        [JsonProperty]
        public double Pt_X { get; set; }

        [JsonProperty]
        public double Pt_Y { get; set; }

        [JsonProperty]
        public double MWidth
        {
            get { return Width; }
            set { Width = value; }
        }

        [JsonProperty]
        public double MHeight
        {
            get { return Height; }
            set { Height = value; }
        }

        [JsonProperty]
        public int ZIndex { get; set; }

        /// <summary>
        /// A click asks the page view to save the current scenes.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            CommonMsgManager.NotifyBtnSavePresetClicked();
        }
    }
}
