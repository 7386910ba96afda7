// Stand-in for SimpleMvvmToolkit's ViewModelBase<TViewModel> (third-party MVVM library, no package
// served): property change notification named by a lambda, as the view models call it.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using SimpleMvvmToolkit.Lite;

namespace SimpleMvvmToolkit
{
    /// <summary>
    /// Base class of a view model that raises PropertyChanged for the property a lambda names.
    /// </summary>
    public abstract class ViewModelBase<TViewModel> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Raises PropertyChanged for the property of vm => vm.Property.
        /// </summary>
        protected virtual void NotifyPropertyChanged<TResult>(Expression<Func<TViewModel, TResult>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyNames.Of(property)));
        }
    }
}
