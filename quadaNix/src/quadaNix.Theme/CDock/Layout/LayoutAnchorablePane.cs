/*
 * A pane that owns an observable list of LayoutAnchorables and keeps each item's Parent pointing
 * at it. Items added to Children get Parent set to this pane, and removed items get null.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Markup;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// Side panes shown one above the other; the pane folds away while all of them are hidden.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutAnchorablePane
    {
        public LayoutAnchorablePane()
        {
            Children = new ObservableCollection<LayoutAnchorable>();
            Children.CollectionChanged += Children_CollectionChanged;
        }

        public ObservableCollection<LayoutAnchorable> Children { get; private set; }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are cleared before new ones are set. Because of that order, a Replace or
            // Move involving the same item leaves that item with Parent still set to this pane.
            if (e.OldItems != null)
            {
                foreach (LayoutAnchorable item in e.OldItems)
                {
                    item.Parent = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (LayoutAnchorable item in e.NewItems)
                {
                    item.Parent = this;
                }
            }
        }
    }
}
