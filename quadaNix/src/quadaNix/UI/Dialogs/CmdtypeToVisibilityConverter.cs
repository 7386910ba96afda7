/*
 * Maps a protocol-type value to a visibility: UDP and null give Visible, every other type gives
 * Collapsed, with the same unboxing rule and null fallback as the row-count converter.
 */
using quadaNix.GFigure;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace quadaNix.UI.Dialogs
{
    public class CmdtypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value != null)
            {
                var tmp = (EnumProtocolType)value;
                if (tmp == EnumProtocolType.UDP)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else
            {
                // Null is treated like UDP, matching the 6 the row-count converter returns for
                // null.
                return Visibility.Visible;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
