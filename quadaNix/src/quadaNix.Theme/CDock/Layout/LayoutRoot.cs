using System.Windows.Markup;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// The layout a DockingManager shows: one panel.
    /// </summary>
    [ContentProperty("RootPanel")]
    public class LayoutRoot
    {
        public LayoutPanel RootPanel { get; set; }
    }
}
