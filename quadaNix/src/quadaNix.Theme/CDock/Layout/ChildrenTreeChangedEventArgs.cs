using System;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// Arguments of LayoutDocumentPane.ChildrenTreeChanged: the pane's children changed.
    /// </summary>
    public class ChildrenTreeChangedEventArgs : EventArgs
    {
    }
}
