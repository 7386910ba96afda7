using System;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// Keeps a brush as an object with its brush text under "Color", the form the editor's project
    /// reader looks into (CheckedBackground.Color, ThumbBackGroud.Color); the run-time panel's
    /// files name the key "BG_Color", which is read too. Empty text is no brush.
    /// </summary>
    public class BrushObjectConverter : JsonConverter
    {
        private static readonly BrushConverter Converter = new BrushConverter();

        public override bool CanConvert(Type objectType)
        {
            return typeof(Brush).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            new JObject(new JProperty("Color", Converter.ConvertToInvariantString(value))).WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Object)
            {
                token = token["Color"] ?? token["BG_Color"];
            }
            string text = token == null || token.Type == JTokenType.Null ? null : token.ToString();
            return string.IsNullOrEmpty(text) ? null : Converter.ConvertFromInvariantString(text);
        }
    }
}
