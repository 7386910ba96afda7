using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace UserRun.Models
{
    /// <summary>
    /// 参数值: one device parameter value, whatever its type.
    /// </summary>
    public interface INotifyValue : INotifyPropertyChanged
    {
        /// <summary>
        /// The value; a value of another type (a device report gives an int) is converted.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// The value before the last change.
        /// </summary>
        object OldValue { get; }

        /// <summary>
        /// True when the device takes the change (Value - OldValue) rather than the value.
        /// </summary>
        bool IsSetp { get; }
    }

    /// <summary>
    /// 可通知的参数值: raises PropertyChanged ("Value", the controls' binding path) when the value
    /// changes. Made with a range, the value is kept within min..max.
    /// </summary>
    public class NotifyValue<T> : INotifyValue
    {
        private T value;
        private readonly bool hasRange;
        private readonly T min;
        private readonly T max;

        public NotifyValue()
        {
        }

        public NotifyValue(T value)
        {
            this.value = value;
        }

        public NotifyValue(T min, T max)
        {
            hasRange = true;
            this.min = min;
            this.max = max;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get { return value; }
            set
            {
                if (hasRange)
                {
                    value = Comparer<T>.Default.Compare(value, min) < 0 ? min : Comparer<T>.Default.Compare(value, max) > 0 ? max : value;
                }
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                OldValue = this.value;
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public object OldValue { get; private set; }

        public bool IsSetp { get; set; }

        object INotifyValue.Value
        {
            get { return Value; }
            set { Value = (T)Convert.ChangeType(value, typeof(T)); }
        }
    }

    /// <summary>
    /// 参数信息: a value of a module and where it sits on the device.
    /// </summary>
    public class NotifyValueInfo
    {
        public NotifyValueInfo(INotifyValue value)
        {
            Value = value;
        }

        public INotifyValue Value { get; private set; }

        public StructFieldInfo FieldInfo { get; set; }

        /// <summary>
        /// The module the value belongs to (set by BaseParam.InitData).
        /// </summary>
        public BaseParam Param { get; set; }
    }

    /// <summary>
    /// 字段信息: the device field of a value. A Collection value is addressed by its item
    /// indexes (the channel, or the crosspoint numbered output * inputs + input) before the value.
    /// </summary>
    public class StructFieldInfo
    {
        public CompileFiledType Type { get; set; }
        public uint FieldIndex { get; set; }
        public string FieldName { get; set; }
        public string ObjectFileName { get; set; }
        public string ObjectFileName_En { get; set; }
        public int[] ItemIndexs { get; set; }

        /// <summary>
        /// The device value divided by this is the shown value (100 for hundredths of a dB).
        /// </summary>
        public int DisplayDecimalOffset { get; set; }

        /// <summary>
        /// While true, a change of the value is not sent to the device.
        /// </summary>
        public bool NotSendToDevice { get; set; }
    }

    /// <summary>
    /// 设备字段: marks a member of a module as a device field (a value, a list of values or of
    /// parts) with its field number and names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CompileAttribute : Attribute
    {
        public uint StructFieldIndex { get; set; }
        public string ObjectFileName { get; set; } = string.Empty;
        public string ObjectFileName_En { get; set; } = string.Empty;
        public int DisplayDecimalOffset { get; set; }
        public bool NotSendToDevice { get; set; }
    }

    /// <summary>
    /// 关联结构: the device struct a module class stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RelaTypeAttribute : Attribute
    {
        public RelaTypeAttribute(Type relativeStruct)
        {
            RelativeStruct = relativeStruct;
        }

        public Type RelativeStruct { get; private set; }
    }

    public enum CompileFiledType
    {
        Simple,
        Collection
    }

    /// <summary>
    /// How a [Compile] member is flattened: one value, a part, a list of values or of parts.
    /// </summary>
    public enum SyncType
    {
        None,
        SimpleObj,
        ComplexObj,
        SimpleCollection,
        ComplexCollection
    }

    public static class MethodBase
    {
        /// <summary>
        /// The name of the property the lambda reads: () => item.Gain gives "Gain".
        /// </summary>
        public static string GetPropertyNameFromMethod2<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
