using System.Windows;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 分页按钮: pages the crosspoints, mutes and labels of a matrix module to the inputs (or, with
    /// InputType OUTPUT, the outputs) StartIndex to EndIndex when checked; it shows that range
    /// counted from 1. Its data context is the module's model.
    /// </summary>
    public class RoutePageButton : ToggleButton, IDSPUserBase
    {
        private int startIndex;
        private int endIndex;

        public RoutePageButton()
        {
            Width = 60;
            Height = 30;
            EndIndex = 7;
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public Enum_InputType InputType { get; set; }

        /// <summary>
        /// 起始通道 (from 0)
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public int StartIndex
        {
            get { return startIndex; }
            set
            {
                startIndex = value;
                Content = (startIndex + 1) + "-" + (endIndex + 1);
            }
        }

        /// <summary>
        /// 结束通道 (from 0)
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public int EndIndex
        {
            get { return endIndex; }
            set
            {
                endIndex = value;
                Content = (startIndex + 1) + "-" + (endIndex + 1);
            }
        }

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

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public int InIndex { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public int OutIndex { get; set; }

        /// <summary>
        /// A XAML copy (a paste) leaves the data context out; the paste gives the copy the source's.
        /// </summary>
        protected override bool ShouldSerializeProperty(DependencyProperty dp)
        {
            return dp != DataContextProperty && base.ShouldSerializeProperty(dp);
        }

        /// <summary>
        /// Takes the module's model as the data context.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
        }
    }
}
