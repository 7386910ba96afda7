/*
 * A round indicator drawn directly in OnRender, green while the boolean Value is true and dark
 * grey while it is false. BindData sets the module model as data context and binds the recorded
 * ValueProperty path to Value. The JSON-marked members save the layout and module addressing.
 * Nothing in the control sets Value itself; it only reflects what is bound.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 指示灯: a lamp lit while a value of a module (Value) is on.
    /// </summary>
    public class ValueLED : Control, IDSPUserBase, IBindingProperty
    {
        /// <summary>
        /// AffectsRender makes any change of Value redraw the lamp. Unlike StepButton's Value, this
        /// one is not marked to bind two-way by default.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(bool), typeof(ValueLED),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public ValueLED()
        {
            // The 20 by 20 default gives a circle of radius 10.
            Width = 20;
            Height = 20;
        }

        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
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
            // The indexer replaces an earlier path for the same property.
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
            // Only ValueProperty maps to a dependency property; any other EnumCtrlProperty maps to
            // null.
            ExtBinding.Apply(this, BindingProperties, p => p == EnumCtrlProperty.ValueProperty ? ValueProperty : null);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Half the shorter side keeps the circle inside the control. A 20 by 30 lamp gets
            // radius 10, centred at (10, 15).
            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            drawingContext.DrawEllipse(Value ? Brushes.LimeGreen : Brushes.DimGray, new Pen(Brushes.Black, 1), new Point(ActualWidth / 2, ActualHeight / 2), radius, radius);
        }
    }
}
