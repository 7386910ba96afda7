/*
 * A WPF control that draws a level meter: a black box with a bar whose length follows Value on a
 * -72 to 0 dB scale. Value is a dependency property marked AffectsRender, so bound level updates
 * redraw the bar by themselves. BindData sets the module model as DataContext and applies the
 * recorded binding paths through ExtBinding. Layout fields and the binding table are serialised
 * with Newtonsoft.Json.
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
    /// 电平表: a bar showing a level of a module (Value, dB) from -72 dB (empty) to 0 dB (full),
    /// filling upwards or, with Direction Horizontal, to the right.
    /// </summary>
    public class Meter : UserControl, IDSPUserBase, IBindingProperty
    {
        /// <summary>
        /// Value is mapped linearly from this floor up to 0, and the floor is also Value's default.
        /// </summary>
        private const double Floor = -72;

        /// <summary>
        /// AffectsRender makes every Value change schedule a new OnRender pass.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Meter),
            new FrameworkPropertyMetadata(Floor, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Direction is a plain field rather than a dependency property, so its setter has to
        /// request the redraw itself.
        /// </summary>
        private Orientation direction = Orientation.Vertical;

        public Meter()
        {
            Width = 12;
            Height = 150;
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 方向
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public Orientation Direction
        {
            get { return direction; }
            set
            {
                direction = value;
                InvalidateVisual();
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
            // Setting a property that is already recorded replaces its path, so each property
            // keeps one binding.
            BindingProperties[property] = path;
        }

        /// <summary>
        /// Takes the module's model as the data context and binds the recorded paths on it.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
            // Only ValueProperty maps to a dependency property here. Every other recorded property
            // maps to null.
            ExtBinding.Apply(this, BindingProperties, p => p == EnumCtrlProperty.ValueProperty ? ValueProperty : null);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Example: Value -36 gives (-36 + 72) / 72 = 0.5. Values below -72 clamp to 0, and
            // values above 0 clamp to 1.
            double share = Math.Max(0, Math.Min(1, (Value - Floor) / -Floor));
            // Only levels strictly above -6 turn red, so -6 itself still draws green.
            Brush fill = Value > -6 ? Brushes.Red : Brushes.LimeGreen;
            // The background fills the whole render area before the bar is drawn on top.
            drawingContext.DrawRectangle(Brushes.Black, null, new Rect(RenderSize));
            if (direction == Orientation.Vertical)
            {
                // The bar grows up from the bottom edge. Example: ActualHeight 150 and share 0.5
                // draw from y 75 with height 75.
                drawingContext.DrawRectangle(fill, null, new Rect(0, ActualHeight * (1 - share), ActualWidth, ActualHeight * share));
            }
            else
            {
                // In horizontal mode the bar starts at the left edge and grows to the right.
                drawingContext.DrawRectangle(fill, null, new Rect(0, 0, ActualWidth * share, ActualHeight));
            }
        }
    }
}
