using System;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// A page of a document pane, shown as one tab. The active document is the one whose tab is
    /// selected; at most one document of a pane is active.
    /// </summary>
    public class LayoutDocument : LayoutContent
    {
        private bool _isActive;

        public LayoutDocument()
        {
            CanClose = true;
        }

        /// <summary>
        /// Whether the tab shows a close button.
        /// </summary>
        public bool CanClose { get; set; }

        /// <summary>
        /// Whether the document may leave its pane as a floating window. This manager keeps every
        /// document in its pane, so the value is only kept.
        /// </summary>
        public bool CanFloat { get; set; }

        /// <summary>
        /// When true the close button asks before the document closes.
        /// </summary>
        public bool IsCloseConfirm { get; set; }

        /// <summary>
        /// The page's position as the programs number it for saving.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Setting it true makes this the pane's active document: the others turn inactive first,
        /// its tab is selected, then IsActiveChanged is raised.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                {
                    return;
                }
                _isActive = value;
                if (value)
                {
                    LayoutDocumentPane pane = Parent as LayoutDocumentPane;
                    if (pane != null)
                    {
                        pane.OnDocumentActivated(this);
                    }
                }
                OnPropertyChanged("IsActive");
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selecting a document's tab activates it, so this is IsActive under another name.
        /// </summary>
        public bool IsSelected
        {
            get { return IsActive; }
            set { IsActive = value; }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Raised after the document was closed from its tab and has left the pane. Removing it from
        /// the pane's Children does not raise it.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Raised when the document is floated into its own window. This manager keeps every
        /// document in its pane, so it is never raised.
        /// </summary>
        public event EventHandler Floated;

        /// <summary>
        /// Removes the document from its pane and raises Closed.
        /// </summary>
        internal void Close()
        {
            LayoutDocumentPane pane = Parent as LayoutDocumentPane;
            if (pane != null)
            {
                pane.Children.Remove(this);
            }
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
