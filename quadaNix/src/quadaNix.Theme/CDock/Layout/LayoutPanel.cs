using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// Panes and pane groups laid out in a row (Horizontal) or a column (Vertical). Document panes
    /// take the room the side panes leave.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutPanel
    {
        public LayoutPanel()
        {
            Children = new Collection<object>();
        }

        public Orientation Orientation { get; set; }

        public Collection<object> Children { get; private set; }
    }
}
