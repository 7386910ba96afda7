/*
 * A label-style button that sends its ListCmd commands with the Clicked action when the left mouse
 * button is released over it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 按钮: a button that sends its custom commands (those for Clicked) when clicked.
    /// </summary>
    public class UserButton : LabelControl
    {
        public UserButton()
        {
            Width = 80;
            Height = 30;
            BgColor = Brushes.LightGray;
            Content = Looks.Caption(this);
        }

        public override ControlType ControlType
        {
            get { return ControlType.UserButton; }
        }

        /// <summary>
        /// The override only adds the property-grid attribute; the value still comes from the base.
        /// </summary>
        [PropertyGridVisible(true)]
        public override bool VisibleAttribute
        {
            get { return base.VisibleAttribute; }
        }

        /// <summary>
        /// 自定义命令
        /// </summary>
        [JsonProperty]
        public ObservableCollection<CustomCmd> ListCmd { get; } = new ObservableCollection<CustomCmd>();

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // The base handler runs first, and the send happens on release rather than on press.
            CmdSender.Send(ListCmd, EnumCommandActionType.Clicked);
        }
    }
}
