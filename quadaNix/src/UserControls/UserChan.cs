using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Newtonsoft.Json;
using quadaNix.GFigure.CtrlExtensions;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 通道条: the strip of one input or output channel (ChanType, InIndex from 1) of a device: its
    /// name, level, gain fader and mute. The page view gives it the channel as data context, whose
    /// ChanName, Level (hundredths of a dB), Gain (dB, from MinGain to MaxGain), Mute and
    /// LinkVisible (a stereo link mark) it shows; without one it shows its own ChanName. The fader
    /// thumb is painted with ThumbBackGroud (the page view swaps it for the group's colour).
    /// </summary>
    public class UserChan : ModuleControlBase, IDSPUserBase, IMeterReciver
    {
        private static readonly DependencyProperty ChanNameProperty = DependencyProperty.Register("ChanName", typeof(string), typeof(UserChan));

        private readonly Fader fader = new Fader { Width = 24, Margin = new Thickness(2, 0, 2, 0) };

        public UserChan()
        {
            Width = 60;
            Height = 260;
            BgColor = Brushes.LightGray;
            fader.SetBinding(Fader.ValueProperty, new Binding("Gain"));
            fader.SetBinding(Fader.MinimumProperty, new Binding("MinGain") { FallbackValue = -72.0 });
            fader.SetBinding(Fader.MaximumProperty, new Binding("MaxGain") { FallbackValue = 12.0 });
            Content = CreateLook();
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserChan; }
        }

        /// <summary>
        /// 通道类型
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public EnumInputType ChanType { get; set; }

        /// <summary>
        /// 通道名
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public string ChanName
        {
            get { return (string)GetValue(ChanNameProperty); }
            set { SetValue(ChanNameProperty, value); }
        }

        [JsonProperty]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string IPAddr { get; set; }

        [JsonProperty]
        public Enum_DSPModuleType DSPModuleType { get; set; }

        /// <summary>
        /// 通道号 (from 1)
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public int InIndex { get; set; } = 1;

        [JsonProperty]
        public int OutIndex { get; set; }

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
        /// 推子图片: the thumb's own picture (a plain grey one by default). When a project sets it,
        /// ThumbBackGroud is the image's brush; the page view shows it again on a channel that
        /// leaves its group.
        /// </summary>
        [JsonProperty]
        public ImageContext ThumbBackGroudImage { get; set; } = new ImageContext { ImageData = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNoAAAAggCBd81ytgAAAABJRU5ErkJggg==" };

        /// <summary>
        /// Takes the module's model as the data context.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
        }

        /// <summary>
        /// Name on top, level bar and fader in the middle, gain and mute below.
        /// </summary>
        protected virtual UIElement CreateLook()
        {
            DockPanel look = new DockPanel();
            AddTop(look, NameText());
            ToggleButton mute = new ToggleButton { Content = "M", Margin = new Thickness(2) };
            mute.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Mute"));
            AddBottom(look, mute);
            AddBottom(look, GainText());
            TextBlock link = new TextBlock { Text = "LINK", HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Collapsed };
            link.SetBinding(VisibilityProperty, new Binding("LinkVisible") { FallbackValue = Visibility.Collapsed });
            AddTop(look, link);
            StackPanel middle = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            middle.Children.Add(Looks.LevelBar());
            middle.Children.Add(fader);
            look.Children.Add(middle);
            return look;
        }

        /// <summary>
        /// The channel's name: the data context's, or the control's own without one.
        /// </summary>
        protected TextBlock NameText()
        {
            TextBlock name = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            PriorityBinding text = new PriorityBinding();
            text.Bindings.Add(new Binding("ChanName"));
            text.Bindings.Add(new Binding("ChanName") { Source = this });
            name.SetBinding(TextBlock.TextProperty, text);
            return name;
        }

        /// <summary>
        /// The channel's gain in dB.
        /// </summary>
        protected TextBlock GainText()
        {
            TextBlock gain = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            gain.SetBinding(TextBlock.TextProperty, new Binding("Gain") { StringFormat = "{0:0.0} dB" });
            return gain;
        }

        /// <summary>
        /// The fader, for looks of derived controls.
        /// </summary>
        protected UIElement GainFader
        {
            get { return fader; }
        }

        protected static void AddTop(DockPanel panel, UIElement element)
        {
            DockPanel.SetDock(element, Dock.Top);
            panel.Children.Add(element);
        }

        protected static void AddBottom(DockPanel panel, UIElement element)
        {
            DockPanel.SetDock(element, Dock.Bottom);
            panel.Children.Add(element);
        }
    }

    /// <summary>
    /// 增益: the gain fader of one input or output channel, with its name and gain.
    /// </summary>
    public class UserGain : UserChan
    {
        public UserGain()
        {
            Width = 50;
            Height = 220;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserGain; }
        }

        protected override UIElement CreateLook()
        {
            DockPanel look = new DockPanel();
            AddTop(look, NameText());
            AddBottom(look, GainText());
            look.Children.Add(GainFader);
            return look;
        }
    }
}
