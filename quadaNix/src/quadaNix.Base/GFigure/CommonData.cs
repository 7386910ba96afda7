using System.Collections.Generic;
using quadaNix.GFigure.Controls;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 画板公共数据: what the drawing framework shares across pages.
    /// </summary>
    public static class CommonData
    {
        private static ColorPickerWindow wndColorPicker;

        /// <summary>
        /// 复制的控件: what Ctrl+C copied, pasted with Ctrl+V.
        /// </summary>
        public static List<ControlBase> ClipBoradUserEdit { get; } = new List<ControlBase>();

        /// <summary>
        /// 颜色选择窗口 of the property grid.
        /// </summary>
        public static ColorPickerWindow WndColorPicker
        {
            get { return wndColorPicker; }
        }

        /// <summary>
        /// Sets the drawing framework up for editing: the colour picker, and the editing behaviour
        /// pages made from now on take.
        /// </summary>
        public static void Init()
        {
            wndColorPicker = new ColorPickerWindow();
            Behavior.Default = new UserEditDragger();
        }
    }
}
