/*
 * A slider that keeps a module value in RealValue and mirrors it into the Slider's own Value,
 * while MaxValueLimit and MinValueLimit are pushed into Maximum and Minimum. BindData sets the
 * module model as data context and binds the paths recorded by AddBindingProperties onto these
 * three properties, so a change on either side passes through RealValue. The JSON-marked members
 * carry the layout and module addressing that are saved with the control. The thumb is resized
 * when the template is applied, when the render size changes and when IsThumbAutoSize is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 推子: a slider for a value of a module (RealValue, between MinValueLimit and MaxValueLimit).
    /// With IsThumbAutoSize its thumb is a tenth of the slider's length.
    /// </summary>
    public class SliderExt : Slider, IDSPUserBase, IBindingProperty
    {
        /// <summary>
        /// The change callback copies RealValue into Value, and OnValueChanged copies Value back.
        /// WPF raises a change only when the value really differs, so the round trip stops after
        /// one pass. Slider keeps Value inside Minimum..Maximum, so RealValue 20 with MaxValueLimit
        /// 12 puts the thumb at 12.
        /// </summary>
        public static readonly DependencyProperty RealValueProperty = DependencyProperty.Register("RealValue", typeof(double), typeof(SliderExt),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((SliderExt)d).Value = (double)e.NewValue));

        /// <summary>
        /// The callback runs only on a change and not for the 12.0 default, which is why the
        /// constructor also sets Maximum itself.
        /// </summary>
        public static readonly DependencyProperty MaxValueLimitProperty = DependencyProperty.Register("MaxValueLimit", typeof(double), typeof(SliderExt),
            new FrameworkPropertyMetadata(12.0, (d, e) => ((SliderExt)d).Maximum = (double)e.NewValue));

        public static readonly DependencyProperty MinValueLimitProperty = DependencyProperty.Register("MinValueLimit", typeof(double), typeof(SliderExt),
            new FrameworkPropertyMetadata(-72.0, (d, e) => ((SliderExt)d).Minimum = (double)e.NewValue));

        private bool isThumbAutoSize;

        public SliderExt()
        {
            Width = 30;
            Height = 150;
            Orientation = Orientation.Vertical;
            // Minimum and Maximum are set to match the limit defaults, because those defaults
            // never reach them through the change callbacks.
            Minimum = -72;
            Maximum = 12;
        }

        public double RealValue
        {
            get { return (double)GetValue(RealValueProperty); }
            set { SetValue(RealValueProperty, value); }
        }

        public double MaxValueLimit
        {
            get { return (double)GetValue(MaxValueLimitProperty); }
            set { SetValue(MaxValueLimitProperty, value); }
        }

        public double MinValueLimit
        {
            get { return (double)GetValue(MinValueLimitProperty); }
            set { SetValue(MinValueLimitProperty, value); }
        }

        [JsonProperty]
        public bool IsThumbAutoSize
        {
            get { return isThumbAutoSize; }
            set
            {
                // The field is stored before SizeThumb reads it. Before the template exists,
                // SizeThumb returns early and OnApplyTemplate sizes the thumb later.
                isThumbAutoSize = value;
                SizeThumb();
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
            // The indexer replaces any earlier path for the same property, so recording a property
            // twice keeps only the last path.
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
            // The lambda maps ValueProperty, MaxValueProperty and MinValueProperty to RealValue,
            // MaxValueLimit and MinValueLimit; any other EnumCtrlProperty maps to null.
            ExtBinding.Apply(this, BindingProperties, p => p == EnumCtrlProperty.ValueProperty ? RealValueProperty : p == EnumCtrlProperty.MaxValueProperty ? MaxValueLimitProperty : p == EnumCtrlProperty.MinValueProperty ? MinValueLimitProperty : null);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SizeThumb();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Writes a drag back to RealValue, which binds two-way by default and so reaches the
            // bound model.
            RealValue = newValue;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            SizeThumb();
        }

        private void SizeThumb()
        {
            // PART_Track exists only once the template is applied, so calls made before that do
            // nothing.
            Track track = GetTemplateChild("PART_Track") as Track;
            if (track == null || track.Thumb == null)
            {
                return;
            }
            bool vertical = Orientation == Orientation.Vertical;
            // Auto size takes a tenth of the long side, so a vertical 30 by 150 slider gets a
            // thumb 15 high. NaN otherwise lets the thumb take its size from its style.
            double length = isThumbAutoSize ? (vertical ? ActualHeight : ActualWidth) / 10 : double.NaN;
            if (vertical)
            {
                track.Thumb.Height = length;
            }
            else
            {
                track.Thumb.Width = length;
            }
        }
    }
}
