using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Newtonsoft.Json;
using quadaNix.GFigure.CtrlExtensions;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;
using quadaNix.Theme.Converters;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 混音增益: a fader for the gain of a matrix crosspoint (InIndex, OutIndex from 1; SystemCmd
    /// names it and up to three more that follow it) of a mixer device. Gain is in hundredths of a
    /// dB (-7200 to 1200). On a page it follows the Gain (dB) of its data context, the crosspoint
    /// the page view gives it; in the mixer button's gain panel the page view binds Gain itself.
    /// </summary>
    public class UserMixerGain : ModuleControlBase, IDSPUserBase
    {
        public static readonly DependencyProperty GainProperty = DependencyProperty.Register("Gain", typeof(double), typeof(UserMixerGain),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly Fader fader = new Fader { Width = 24, Minimum = -7200, Maximum = 1200, HorizontalAlignment = HorizontalAlignment.Center };

        public UserMixerGain()
        {
            Width = 50;
            Height = 200;
            BgColor = Brushes.LightGray;
            SetBinding(GainProperty, new Binding("Gain") { Converter = new HundredthsConverter() });
            fader.SetBinding(Fader.ValueProperty, new Binding(nameof(Gain)) { Source = this });
            TextBlock text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Gain)) { Source = this, Converter = new GainValueConverter(), Mode = BindingMode.OneWay });
            DockPanel look = new DockPanel();
            DockPanel.SetDock(text, Dock.Bottom);
            look.Children.Add(text);
            look.Children.Add(fader);
            Content = look;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserMixerGain; }
        }

        /// <summary>
        /// 增益 (hundredths of a dB)
        /// </summary>
        public double Gain
        {
            get { return (double)GetValue(GainProperty); }
            set { SetValue(GainProperty, value); }
        }

        /// <summary>
        /// 文字颜色
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public Brush FgColor
        {
            get { return Foreground; }
            set { Foreground = value; }
        }

        /// <summary>
        /// 系统命令: the crosspoints the gain works on (from 1).
        /// </summary>
        [JsonProperty]
        public SystemCmd SystemCmd { get; set; } = new SystemCmd { InputType = EnumSystemCmdype.MATRIX, ChanIndex_In = 1, ChanIndex_Out = 1 };

        [JsonProperty]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        /// <summary>
        /// 输入通道 (from 1)
        /// </summary>
        [JsonProperty]
        public int InIndex { get; set; } = 1;

        /// <summary>
        /// 输出通道 (from 1)
        /// </summary>
        [JsonProperty]
        public int OutIndex { get; set; } = 1;

        /// <summary>
        /// 推子颜色
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(BrushObjectConverter))]
        [PropertyGridVisible(true)]
        public Brush ThumbBackGroud
        {
            get { return fader.ThumbBrush; }
            set { fader.ThumbBrush = value; }
        }

        /// <summary>
        /// 推子图片: when set, ThumbBackGroud is the image's brush.
        /// </summary>
        [JsonProperty]
        public ImageContext ThumbBackGroudImage { get; set; }

        /// <summary>
        /// Takes the module's model as the data context.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
        }

        /// <summary>
        /// dB to hundredths of a dB and back.
        /// </summary>
        private class HundredthsConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return System.Convert.ToDouble(value, culture) * 100;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (double)value / 100;
            }
        }
    }
}
