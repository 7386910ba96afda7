namespace quadaNix.Theme.Resources
{
    /// <summary>
    /// Holds the language the program shows, as chosen at start-up.
    /// </summary>
    public class LanguageManager
    {
        private static readonly LanguageManager _instance = new LanguageManager();

        private LanguageManager()
        {
        }

        public static LanguageManager Instance
        {
            get { return _instance; }
        }

        public Enum_Language CurrentLanguage { get; set; }
    }
}
