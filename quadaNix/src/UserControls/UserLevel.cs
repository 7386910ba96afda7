using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Newtonsoft.Json;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 电平表: the level of one input or output channel (ChanType, InIndex from 1) of a device, with
    /// its name and an alarm lamp. The page view gives it the channel as data context, whose Level
    /// (hundredths of a dB) and ChanName it shows; without one it shows its own ChanName.
    /// </summary>
    public class UserLevel : ModuleControlBase, IDSPUserBase, IMeterReciver
    {
        private static readonly DependencyProperty ChanNameProperty = DependencyProperty.Register("ChanName", typeof(string), typeof(UserLevel));

        private readonly ProgressBar bar = Looks.LevelBar();
        private readonly Ellipse lamp = Looks.Lamp();

        public UserLevel()
        {
            Width = 40;
            Height = 200;
            BgColor = Brushes.LightGray;
            DockPanel look = new DockPanel();
            TextBlock name = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            PriorityBinding text = new PriorityBinding();
            text.Bindings.Add(new Binding("ChanName"));
            text.Bindings.Add(new Binding("ChanName") { Source = this });
            name.SetBinding(TextBlock.TextProperty, text);
            DockPanel.SetDock(name, Dock.Top);
            DockPanel.SetDock(lamp, Dock.Top);
            look.Children.Add(name);
            look.Children.Add(lamp);
            look.Children.Add(bar);
            Content = look;
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserLevel; }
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
        /// The level shown now (hundredths of a dB).
        /// </summary>
        internal double Level
        {
            get { return bar.Value; }
        }

        /// <summary>
        /// The alarm that watches this level now.
        /// </summary>
        internal UserLevelAlarm Alarm { get; set; }

        /// <summary>
        /// Lights or darkens the alarm lamp.
        /// </summary>
        internal bool AlarmLit
        {
            set { lamp.Fill = value ? Brushes.Red : Brushes.DimGray; }
        }

        /// <summary>
        /// Takes the module's model as the data context.
        /// </summary>
        public void BindData(BaseParam param)
        {
            DataContext = param;
        }
    }

    /// <summary>
    /// 电平报警: watches a level control: while its level is at 0 dB or above (clipping) its alarm
    /// lamp blinks, otherwise the lamp is dark. A new alarm on a level replaces the one before.
    /// </summary>
    public class UserLevelAlarm
    {
        /// <summary>
        /// 报警电平 (hundredths of a dB).
        /// </summary>
        private const double AlarmLevel = 0;

        private readonly UserLevel level;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        private bool lit;

        public UserLevelAlarm(UserLevel level)
        {
            this.level = level;
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Starts watching; the level's earlier alarm stops.
        /// </summary>
        public void Start()
        {
            if (level.Alarm != null)
            {
                level.Alarm.timer.Stop();
            }
            level.Alarm = this;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            lit = level.Level >= AlarmLevel && !lit;
            level.AlarmLit = lit;
        }
    }
}
