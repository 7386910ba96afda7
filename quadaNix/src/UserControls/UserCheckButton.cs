using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using quadaNix.GFigure.Controls.User;
using quadaNix.GFigure.CtrlExtensions;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 选择按钮: a button that is checked and unchecked by clicks. A click raises Checked or
    /// UnChecked; setting IsChecked (a binding, a group) raises neither. The page view binds
    /// IsChecked to what SystemCmd names; a button that is no system command (IsSystemCmd false)
    /// sends instead its custom commands for the click, for Checked and for UnChecked, also when
    /// its group raises UnCheckedEvent on it. Checked, it shows CheckedBackground over its
    /// background.
    /// </summary>
    public class UserCheckButton : LabelControl, IGroupLockButton
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(UserCheckButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));

        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UserCheckButton));

        public static readonly RoutedEvent UnCheckedEvent = EventManager.RegisterRoutedEvent("UnChecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UserCheckButton));

        private readonly Border checkedMark = new Border { Visibility = Visibility.Hidden };

        public UserCheckButton()
        {
            Width = 80;
            Height = 30;
            BgColor = Brushes.LightGray;
            CheckedBackground = Brushes.Orange;
            Grid look = new Grid();
            look.Children.Add(checkedMark);
            look.Children.Add(Looks.Caption(this));
            Content = look;
            Checked += (s, e) => SendCmds(EnumCommandActionType.Checked);
            UnChecked += (s, e) => SendCmds(EnumCommandActionType.UnChecked);
        }

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public event RoutedEventHandler UnChecked
        {
            add { AddHandler(UnCheckedEvent, value); }
            remove { RemoveHandler(UnCheckedEvent, value); }
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserCheckButton; }
        }

        [PropertyGridVisible(true)]
        public override bool VisibleAttribute
        {
            get { return base.VisibleAttribute; }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// 互锁组名: buttons with the same non-empty name on a page are checked one at a time.
        /// </summary>
        [JsonProperty]
        public string GroupName { get; set; }

        /// <summary>
        /// 是否系统命令: the button works on SystemCmd; otherwise it sends its custom commands.
        /// </summary>
        [JsonProperty]
        public bool IsSystemCmd { get; set; }

        /// <summary>
        /// 系统命令
        /// </summary>
        [JsonProperty]
        public SystemCmd SystemCmd { get; set; } = new SystemCmd();

        /// <summary>
        /// 自定义命令
        /// </summary>
        [JsonProperty]
        public ObservableCollection<CustomCmd> ListCmd { get; } = new ObservableCollection<CustomCmd>();

        /// <summary>
        /// 选中背景
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(BrushObjectConverter))]
        [PropertyGridVisible(true)]
        public Brush CheckedBackground
        {
            get { return checkedMark.Background; }
            set { checkedMark.Background = value; }
        }

        /// <summary>
        /// 选中背景图片: when set, CheckedBackground is the image's brush.
        /// </summary>
        [JsonProperty]
        public ImageContext CheckedBgImage { get; set; }

        /// <summary>
        /// The checked background under the name the run-time panel's project files give it.
        /// </summary>
        [JsonProperty]
        public Brush CheckedBgColor
        {
            set { CheckedBackground = value; }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            IsChecked = !IsChecked;
            SendCmds(EnumCommandActionType.Clicked);
            RaiseEvent(new RoutedEventArgs(IsChecked ? CheckedEvent : UnCheckedEvent));
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserCheckButton button = (UserCheckButton)d;
            button.checkedMark.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
        }

        private void SendCmds(EnumCommandActionType action)
        {
            if (!IsSystemCmd)
            {
                CmdSender.Send(ListCmd, action);
            }
        }
    }

    /// <summary>
    /// 切换页按钮: a check button that shows the controls of its skip page (SkipPageID) while
    /// checked; the page view does the showing.
    /// </summary>
    public class UserSkipButton : UserCheckButton
    {
        public override ControlType ControlType
        {
            get { return ControlType.UserSkipButton; }
        }
    }
}
