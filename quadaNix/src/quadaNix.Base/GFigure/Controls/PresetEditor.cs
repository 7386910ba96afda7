using System;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 编辑值变更通知: tells the editor that a value on a page was edited (an action recorded,
    /// undone or redone), so it can mark the project as needing a save.
    /// </summary>
    public static class PresetEditor
    {
        public static event EventHandler ValueChangedEvent;

        internal static void RaiseValueChanged(object sender)
        {
            ValueChangedEvent?.Invoke(sender, EventArgs.Empty);
        }
    }
}
