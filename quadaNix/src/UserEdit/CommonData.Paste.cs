using System.Collections.Generic;
using quadaNix.GFigure;
using quadaNix.GFigure.Controls;

namespace UserEdit
{
    public partial class CommonData
    {
        /// <summary>
        /// 复制的控件: the drawing framework's copy clipboard, which Ctrl+C fills and PreviewPaste
        /// pastes from.
        /// </summary>
        public static List<ControlBase> ClipBoradUserEdit
        {
            get { return quadaNix.GFigure.CommonData.ClipBoradUserEdit; }
        }

        /// <summary>
        /// 设置画布的编辑行为: a new editing behaviour becomes the default and the drawing's
        /// behaviour, as after a paste ends.
        /// </summary>
        public static void SetUserEditDefaultBehavior(quadaNix.GFigure.Drawing drawing)
        {
            Behavior.Default = new UserEditDragger();
            if (drawing != null)
            {
                drawing.Behavior = Behavior.Default;
            }
        }
    }
}
