using System;
using System.Globalization;
using System.Windows.Data;

namespace quadaNix.Theme.Converters
{
    /// <summary>
    /// Shows a gain held in hundredths of a dB as dB text, e.g. -350 as "-3.5dB", and reads such
    /// text back into hundredths.
    /// </summary>
    public class GainValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (System.Convert.ToDouble(value, culture) / 100).ToString("0.##", culture) + "dB";
        }

        /// <summary>
        /// Text that is no number leaves the gain as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (value as string ?? string.Empty).Replace("dB", string.Empty).Trim();
            double gain;
            if (!double.TryParse(text, NumberStyles.Float, culture, out gain))
            {
                return Binding.DoNothing;
            }
            return (short)Math.Round(gain * 100);
        }
    }
}
