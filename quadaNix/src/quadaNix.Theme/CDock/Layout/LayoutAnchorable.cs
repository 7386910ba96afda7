using System;
using System.ComponentModel;

namespace quadaNix.Theme.CDock.Layout
{
    /// <summary>
    /// A side pane (toolbox, property grid) that can be hidden and shown again.
    /// </summary>
    public class LayoutAnchorable : LayoutContent
    {
        private bool _isHidden;

        /// <summary>
        /// Raised before a cancelable hide; setting Cancel keeps the pane shown.
        /// </summary>
        public event EventHandler<CancelEventArgs> Hiding;

        public override bool IsVisible
        {
            get { return base.IsVisible && !_isHidden; }
        }

        /// <summary>
        /// Hides the pane. With cancelable true, Hiding is raised first and may keep it shown. Hiding
        /// the property pane also raises LayoutContent.PropertyVisibilityChanged.
        /// </summary>
        public void Hide(bool cancelable)
        {
            if (_isHidden)
            {
                return;
            }
            if (cancelable)
            {
                CancelEventArgs args = new CancelEventArgs();
                Hiding?.Invoke(this, args);
                if (args.Cancel)
                {
                    return;
                }
            }
            _isHidden = true;
            OnPropertyChanged("IsVisible");
            if (LayoutType == Enum_LayoutType.PROPERTY)
            {
                OnPropertyVisibilityChanged(this);
            }
        }

        /// <summary>
        /// Shows a hidden pane again.
        /// </summary>
        public void Show()
        {
            if (!_isHidden)
            {
                return;
            }
            _isHidden = false;
            OnPropertyChanged("IsVisible");
        }
    }
}
