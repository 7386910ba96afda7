using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 跳转页信息: the page a jump button opens, by its place among the pages (from 0) and its title.
    /// In the property grid it is written "index,title".
    /// </summary>
    [JsonObject]
    [TypeConverter(typeof(JumpPageInfoConverter))]
    public class JumpPageInfo
    {
        public int PageIndex { get; set; }

        public string PageName { get; set; }
    }

    /// <summary>
    /// Reads and writes a JumpPageInfo as "index,title".
    /// </summary>
    public class JumpPageInfoConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            string[] parts = text.Split(new[] { ',' }, 2);
            return new JumpPageInfo { PageIndex = int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), PageName = parts.Length > 1 ? parts[1].Trim() : string.Empty };
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            JumpPageInfo info = value as JumpPageInfo;
            if (destinationType == typeof(string) && info != null)
            {
                return info.PageIndex.ToString(CultureInfo.InvariantCulture) + "," + info.PageName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
