/*
 * A button that adds Step to a two-way Value on every click, so a bound module value is nudged up
 * or down by a fixed amount. BindData sets the module model as data context and binds only the
 * recorded ValueProperty path to Value. Step also decides the caption, and the JSON-marked members
 * save the layout and module addressing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 步进按钮: a button that adds Step to a value of a module on each click ("+" or "-").
    /// </summary>
    public class StepButton : Button, IDSPUserBase, IBindingProperty
    {
        /// <summary>
        /// Binds two-way by default, so the increment made in OnClick is written back to the bound
        /// model without further setup.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(StepButton),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private double step;

        public StepButton()
        {
            Width = 30;
            Height = 30;
            // Going through the property rather than the field also sets the caption to "+".
            Step = 1;
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 步长
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public double Step
        {
            get { return step; }
            set
            {
                step = value;
                // Zero counts as positive and shows "+"; only a negative step shows "-".
                Content = value < 0 ? "-" : "+";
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
        /// 绑定路径 recorded by AddBindingProperties.
        /// </summary>
        [JsonProperty]
        private Dictionary<EnumCtrlProperty, string> BindingProperties { get; } = new Dictionary<EnumCtrlProperty, string>();

        public void AddBindingProperties(EnumCtrlProperty property, string path)
        {
            // Assigning through the indexer replaces an earlier path for the same property.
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
            // Only ValueProperty maps to a dependency property here; every other EnumCtrlProperty
            // maps to null.
            ExtBinding.Apply(this, BindingProperties, p => p == EnumCtrlProperty.ValueProperty ? ValueProperty : null);
        }

        protected override void OnClick()
        {
            base.OnClick();
            // No limit is applied here. With Value 3 and Step -0.5, successive clicks give 2.5, 2,
            // 1.5 and so on without end.
            Value += Step;
        }
    }
}
