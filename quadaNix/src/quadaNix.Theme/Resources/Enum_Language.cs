namespace quadaNix.Theme.Resources
{
    /// <summary>
    /// The languages the programs show: their strings are the Theme's dictionaries "zh" and "en".
    /// </summary>
    public enum Enum_Language
    {
        Chinese,
        English
    }
}
