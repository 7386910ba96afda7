using System;
using System.Windows.Media;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 切换页: a framed area of a page holding the controls of one sub-page. The controls inside it
    /// and the skip buttons linked to it take its SkipPageID; the area and its controls show
    /// while a skip button of theirs is checked.
    /// </summary>
    public class UserSkipPage : ModuleControlBase
    {
        public UserSkipPage()
        {
            Width = 300;
            Height = 200;
            BorderBrush = Brushes.Gray;
            BorderThickness = new System.Windows.Thickness(1);
            SkipPageID = NewSkipPageID();
        }

        /// <summary>
        /// A copy is another sub-page, with an ID of its own.
        /// </summary>
        public override object Clone(Drawing drawing)
        {
            UserSkipPage copy = (UserSkipPage)base.Clone(drawing);
            copy.SkipPageID = NewSkipPageID();
            return copy;
        }

        private static string NewSkipPageID()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
