using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// Anchorable panes stacked one above the other.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutAnchorablePaneGroup
    {
        public LayoutAnchorablePaneGroup()
        {
            Children = new Collection<LayoutAnchorablePane>();
        }

        public Collection<LayoutAnchorablePane> Children { get; private set; }
    }
}
