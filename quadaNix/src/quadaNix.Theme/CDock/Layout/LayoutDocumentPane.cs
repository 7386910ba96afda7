using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// The documents shown as tabs. A document added to the pane becomes its active document; when
    /// the active one leaves, the document now at its place (or the last one) becomes active.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutDocumentPane
    {
        private List<LayoutContent> _children = new List<LayoutContent>();

        public LayoutDocumentPane()
        {
            Children = new ObservableCollection<LayoutContent>();
            Children.CollectionChanged += Children_CollectionChanged;
        }

        public ObservableCollection<LayoutContent> Children { get; private set; }

        /// <summary>
        /// Raised after every change of Children, once the active document is settled.
        /// </summary>
        public event EventHandler<ChildrenTreeChangedEventArgs> ChildrenTreeChanged;

        /// <summary>
        /// Raised after every change of Children, once the active document is settled; the sender
        /// is the pane.
        /// </summary>
        public event EventHandler ChildrenCollectionChanged;

        /// <summary>
        /// Raised when a document of the pane became active.
        /// </summary>
        internal event EventHandler ActiveDocumentChanged;

        /// <summary>
        /// Turns every other document of the pane inactive.
        /// </summary>
        internal void OnDocumentActivated(LayoutDocument document)
        {
            foreach (LayoutDocument other in Children.OfType<LayoutDocument>())
            {
                if (other != document)
                {
                    other.IsActive = false;
                }
            }
            ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Compared with the previous children, since a Clear reports no removed items.
            int lostActiveAt = -1;
            for (int i = 0; i < _children.Count; i++)
            {
                LayoutContent old = _children[i];
                if (!Children.Contains(old))
                {
                    old.Parent = null;
                    LayoutDocument document = old as LayoutDocument;
                    if (document != null && document.IsActive)
                    {
                        lostActiveAt = i;
                        document.IsActive = false;
                    }
                }
            }
            foreach (LayoutContent item in Children)
            {
                if (!_children.Contains(item))
                {
                    item.Parent = this;
                }
            }
            _children = Children.ToList();

            LayoutDocument added = e.Action == NotifyCollectionChangedAction.Add ? e.NewItems[e.NewItems.Count - 1] as LayoutDocument : null;
            if (added != null)
            {
                Activate(added);
            }
            else if (lostActiveAt >= 0 && Children.Count > 0)
            {
                LayoutDocument next = Children[Math.Min(lostActiveAt, Children.Count - 1)] as LayoutDocument;
                if (next != null)
                {
                    Activate(next);
                }
            }

            ChildrenCollectionChanged?.Invoke(this, EventArgs.Empty);
            ChildrenTreeChanged?.Invoke(this, new ChildrenTreeChangedEventArgs());
        }

        private void Activate(LayoutDocument document)
        {
            if (document.IsActive)
            {
                // Already marked active before it joined: only the others need turning off.
                OnDocumentActivated(document);
            }
            else
            {
                document.IsActive = true;
            }
        }
    }
}
