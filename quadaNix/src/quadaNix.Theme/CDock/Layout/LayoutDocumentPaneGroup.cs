/*
 * A plain holder for document panes. Its collection raises no change events and sets no parent,
 * and XAML content goes into Children.
 */
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// Document panes shown side by side.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutDocumentPaneGroup
    {
        public LayoutDocumentPaneGroup()
        {
            Children = new Collection<LayoutDocumentPane>();
        }

        public Collection<LayoutDocumentPane> Children { get; private set; }
    }
}
