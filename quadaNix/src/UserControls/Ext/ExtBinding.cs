using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// Binds the values of a module's control to the paths its AddBindingProperties recorded.
    /// </summary>
    internal static class ExtBinding
    {
        /// <summary>
        /// Binds each recorded value of the control to its path on the control's data context. A
        /// text's record is "path,format" (the first comma outside brackets ends the path).
        /// </summary>
        internal static void Apply(FrameworkElement control, Dictionary<EnumCtrlProperty, string> record, Func<EnumCtrlProperty, DependencyProperty> target)
        {
            foreach (KeyValuePair<EnumCtrlProperty, string> item in record)
            {
                DependencyProperty property = target(item.Key);
                if (property == null || string.IsNullOrEmpty(item.Value))
                {
                    continue;
                }
                int comma = PathEnd(item.Value);
                string format = comma < item.Value.Length ? item.Value.Substring(comma + 1).Trim() : string.Empty;
                Binding binding = new Binding(item.Value.Substring(0, comma).Trim());
                if (format.Length > 0)
                {
                    binding.StringFormat = format;
                }
                control.SetBinding(property, binding);
            }
        }

        private static int PathEnd(string record)
        {
            int depth = 0;
            for (int i = 0; i < record.Length; i++)
            {
                if (record[i] == '[')
                {
                    depth++;
                }
                else if (record[i] == ']')
                {
                    depth--;
                }
                else if (record[i] == ',' && depth == 0)
                {
                    return i;
                }
            }
            return record.Length;
        }
    }
}
