/*
 * A list of preset numbers with a type converter, so that a property grid can show and edit it as
 * comma-separated text. ConvertFrom parses text into a new PresetInfo and ConvertTo joins the
 * numbers back, both using the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 场景列表: the preset (scene) numbers a preset list offers, from 0. In the property grid it is
    /// written "0,1,2".
    /// </summary>
    [JsonObject]
    [TypeConverter(typeof(PresetInfoConverter))]
    public class PresetInfo
    {
        public List<int> Presets { get; set; } = new List<int>();
    }

    /// <summary>
    /// Reads and writes a PresetInfo as its numbers separated by commas.
    /// </summary>
    public class PresetInfoConverter : TypeConverter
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
            // Empty pieces are dropped and spaces trimmed, so " 0, 1,,2" gives [0, 1, 2] and an
            // empty string gives an empty list. A piece that is not an integer makes int.Parse
            // throw.
            return new PresetInfo
            {
                Presets = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => int.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToList()
            };
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            PresetInfo info = value as PresetInfo;
            // Only string output for a non-null PresetInfo is handled here; everything else goes
            // to the base converter.
            if (destinationType == typeof(string) && info != null)
            {
                return string.Join(",", info.Presets.Select(p => p.ToString(CultureInfo.InvariantCulture)));
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
