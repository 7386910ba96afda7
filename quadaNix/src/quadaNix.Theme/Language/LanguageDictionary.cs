using System;
using System.Collections;
using System.Reflection;
using System.Windows;

namespace quadaNix.Theme.Language
{
    /// <summary>
    /// The Theme's resources in one language: the strings of the language Lang names ("zh" or
    /// "en", Language/zh.xaml and Language/en.xaml) and the brushes and styles of
    /// Themes/Theme.xaml, all held by the dictionary itself rather than merged into it. Its Source
    /// then reads as the bare language name, the mark UserEdit looks for when it puts the chosen
    /// language in front.
    /// </summary>
    public class LanguageDictionary : ResourceDictionary
    {
        /// <summary>
        /// The field behind ResourceDictionary.Source. A relative Source such as "zh" cannot be
        /// loaded itself (a pack part without a file type has no content type), so the dictionary is
        /// loaded from its full address and the field then given the bare name.
        /// </summary>
        private static readonly FieldInfo SourceField = typeof(ResourceDictionary).GetField("_source", BindingFlags.Instance | BindingFlags.NonPublic);

        private string _lang;

        public string Lang
        {
            get { return _lang; }
            set
            {
                _lang = value;
                Source = new Uri("pack://application:,,,/quadaNix.Theme;component/Language/" + value + ".xaml", UriKind.Absolute);
                SourceField.SetValue(this, new Uri(value, UriKind.Relative));
                ResourceDictionary theme = new ResourceDictionary();
                theme.Source = new Uri("pack://application:,,,/quadaNix.Theme;component/Themes/Theme.xaml", UriKind.Absolute);
                foreach (DictionaryEntry entry in theme)
                {
                    this[entry.Key] = entry.Value;
                }
            }
        }
    }
}
