using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 跳转页按钮: a button that opens another page (JumpPageInfo) when clicked, and sends its
    /// custom commands for Clicked.
    /// </summary>
    public class UserJumpPageButton : LabelControl
    {
        public UserJumpPageButton()
        {
            Width = 80;
            Height = 30;
            BgColor = Brushes.LightGray;
            Content = Looks.Caption(this);
        }

        /// <summary>
        /// The button was clicked; the page view opens JumpPageInfo's page.
        /// </summary>
        public event EventHandler Clicked;

        public override ControlType ControlType
        {
            get { return ControlType.UserJumpPageButton; }
        }

        [PropertyGridVisible(true)]
        public override bool VisibleAttribute
        {
            get { return base.VisibleAttribute; }
        }

        /// <summary>
        /// 跳转页
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public JumpPageInfo JumpPageInfo { get; set; }

        /// <summary>
        /// 自定义命令
        /// </summary>
        [JsonProperty]
        public ObservableCollection<CustomCmd> ListCmd { get; } = new ObservableCollection<CustomCmd>();

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Clicked?.Invoke(this, EventArgs.Empty);
            CmdSender.Send(ListCmd, EnumCommandActionType.Clicked);
        }
    }
}
