using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 控件样式: a named set of appearance values of one control, property name to invariant
    /// text.
    /// </summary>
    public class ControlStyle
    {
        public string StyleName { get; set; }

        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// 样式库: the saved styles of every control type, keyed by the type's full name, read from and
    /// written to a JSON file (ControlStyleSet.json).
    /// </summary>
    public class ControlStyleSelecteManager
    {
        private static readonly ControlStyleSelecteManager instance = new ControlStyleSelecteManager();

        private readonly Dictionary<string, List<ControlStyle>> styles = new Dictionary<string, List<ControlStyle>>();

        private ControlStyleSelecteManager()
        {
        }

        public static ControlStyleSelecteManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The style list of a control type; an unknown type gets a new empty list, kept in the
        /// library, so styles added to it are saved.
        /// </summary>
        public List<ControlStyle> GetStyles(string typeName)
        {
            List<ControlStyle> list;
            if (!styles.TryGetValue(typeName, out list))
            {
                list = new List<ControlStyle>();
                styles.Add(typeName, list);
            }
            return list;
        }

        /// <summary>
        /// Writes the whole library; types without styles are left out.
        /// </summary>
        public void SaveStyleFile(string path)
        {
            var saved = styles.Where(s => s.Value.Count > 0).ToDictionary(s => s.Key, s => s.Value);
            File.WriteAllText(path, JsonConvert.SerializeObject(saved, Formatting.Indented));
        }

        /// <summary>
        /// 私有样式覆盖公共样式: reads a library file over the styles already known. A style of the
        /// same type and name is replaced, others are added. A missing file changes nothing.
        /// </summary>
        public void openJsonFile(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            var read = JsonConvert.DeserializeObject<Dictionary<string, List<ControlStyle>>>(File.ReadAllText(path));
            foreach (var type in read)
            {
                List<ControlStyle> list = GetStyles(type.Key);
                foreach (ControlStyle style in type.Value)
                {
                    list.RemoveAll(s => s.StyleName == style.StyleName);
                    list.Add(style);
                }
            }
        }
    }
}
