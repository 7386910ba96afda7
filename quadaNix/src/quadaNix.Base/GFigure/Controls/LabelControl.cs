using System.Windows.Data;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 标签控件: a page control with a caption (buttons and check buttons derive from it).
    /// </summary>
    public class LabelControl : ModuleControlBase
    {
        /// <summary>
        /// 关联切换页: the control belongs to the skip page; it shows and hides with it. A skip button
        /// names the page it switches to, so it stays shown.
        /// </summary>
        public void InitSerialInfo(ControlBase skipPage)
        {
            if (ControlType != ControlType.UserSkipButton)
            {
                SetBinding(VisibilityProperty, new Binding(nameof(Visibility)) { Source = skipPage });
            }
        }
    }
}
