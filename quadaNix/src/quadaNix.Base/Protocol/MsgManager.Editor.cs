using System;

namespace quadaNix.Protocol
{
    /// <summary>
    /// The editor's messages: selection shown in the property grid, the selection box menu
    /// opening, and a project text to open.
    /// </summary>
    public partial class MsgManager
    {
        /// <summary>
        /// 显示属性: the figures whose properties to show; a null argument means the page's own.
        /// </summary>
        public static event EventHandler<quadaNix.GFigure.Drawing.SelectionChangedEventArgs> DisplayProperties;

        /// <summary>
        /// The selection box's context menu is about to open (sender: the drawing).
        /// </summary>
        public static event EventHandler ResizeBoxMenuOpened;

        /// <summary>
        /// 打开文档: the sender is the project's JSON text.
        /// </summary>
        public static event EventHandler<EventArgs> DocOpened;

        public static void Notify_DocOpened(string json)
        {
            DocOpened?.Invoke(json, EventArgs.Empty);
        }

        public static void Notify_DisplayProperties(object sender, quadaNix.GFigure.Drawing.SelectionChangedEventArgs e)
        {
            DisplayProperties?.Invoke(sender, e);
        }

        public static void Notify_ResizeBoxMenuOpened(object sender)
        {
            ResizeBoxMenuOpened?.Invoke(sender, EventArgs.Empty);
        }
    }
}
