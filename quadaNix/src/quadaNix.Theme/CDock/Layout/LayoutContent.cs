using System;
using System.ComponentModel;
using System.Windows.Markup;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// What a pane shows: a title over one element. Base of documents and anchorables.
    /// </summary>
    [ContentProperty("Content")]
    public abstract class LayoutContent : INotifyPropertyChanged
    {
        private string _title;
        private object _content;
        private object _parent;

        /// <summary>
        /// Raised when the property pane (an anchorable of LayoutType PROPERTY) is hidden.
        /// </summary>
        public static event EventHandler PropertyVisibilityChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The text of the tab or pane header.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The element shown under the title.
        /// </summary>
        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// What the content is; the programs set it and read it back in their handlers.
        /// </summary>
        public Enum_LayoutType LayoutType { get; set; }

        /// <summary>
        /// True while the content is one of a pane's children (and, for an anchorable, not hidden).
        /// </summary>
        public virtual bool IsVisible
        {
            get { return _parent != null; }
        }

        /// <summary>
        /// The pane holding this content, or null once it has left the pane.
        /// </summary>
        internal object Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                OnPropertyChanged("IsVisible");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected static void OnPropertyVisibilityChanged(LayoutContent content)
        {
            PropertyVisibilityChanged?.Invoke(content, EventArgs.Empty);
        }
    }
}
