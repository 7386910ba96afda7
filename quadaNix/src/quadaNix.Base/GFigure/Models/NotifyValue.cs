/*
 * Holds one value and raises PropertyChanged for Value only when a set really changes it, so
 * bindings refresh without being echoed back on equal writes.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 可通知的参数值: one parameter value that page controls bind to (binding path "Value").
    /// </summary>
    public class NotifyValue<T> : INotifyPropertyChanged
    {
        private T value;

        public NotifyValue()
        {
        }

        public NotifyValue(T value)
        {
            this.value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get { return value; }
            set
            {
                // Uses the type's default equality, so setting an equal value, or null over null,
                // raises no event.
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}
