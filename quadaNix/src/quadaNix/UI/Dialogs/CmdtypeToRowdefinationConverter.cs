/*
 * Converts a protocol-type value into a plain integer for a binding: 6 for UDP or for a null
 * value, 5 for any other type, while converting back throws NotImplementedException.
 */
using quadaNix.GFigure;
using System;
using System.Globalization;
using System.Windows.Data;

namespace quadaNix.UI.Dialogs
{
    /// <summary>
    /// 将命令类型转化成到Grid行定义值转换器(CmdtypeToRowdefinationConverter)的数据类型
    /// </summary>
    public class CmdtypeToRowdefinationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value != null)
            {
                // The value must be a boxed EnumProtocolType or its underlying integer; any other
                // non-null type makes this unboxing cast throw.
                var tmp = (EnumProtocolType)value;
                if (tmp == EnumProtocolType.UDP)
                    return 6;
                else
                    return 5;
            }
            else
            {
                // A null value gets the same 6 as UDP.
                return 6;
            }

        }

        /// <summary>
        /// convertBack方法（不使用）
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
