using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 电平文字: a text showing a value of a module (Text), such as a level.
    /// </summary>
    public class LevelLabel : Label, IDSPUserBase, IBindingProperty
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LevelLabel),
            new FrameworkPropertyMetadata(null, (d, e) => ((LevelLabel)d).Content = e.NewValue));

        public LevelLabel()
        {
            Width = 60;
            Height = 24;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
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
        /// 绑定路径 recorded by AddBindingProperties.
        /// </summary>
        [JsonProperty]
        private Dictionary<EnumCtrlProperty, string> BindingProperties { get; } = new Dictionary<EnumCtrlProperty, string>();

        public void AddBindingProperties(EnumCtrlProperty property, string path)
        {
            BindingProperties[property] = path;
        }

        /// <summary>
        /// A XAML copy (a paste) leaves the data context out; the paste gives the copy the source's.
        /// </summary>
        protected override bool ShouldSerializeProperty(DependencyProperty dp)
        {
            return dp != DataContextProperty && base.ShouldSerializeProperty(dp);
        }

        /// <summary>
        /// Takes the module's model as the data context and binds the recorded paths on it.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
            ExtBinding.Apply(this, BindingProperties, p => p == EnumCtrlProperty.TextProperty ? TextProperty : null);
        }
    }
}
