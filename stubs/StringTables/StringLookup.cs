// Stand-in for the obfuscator's string table (StringTables.StringLookup). It decodes nothing and
// holds none of the hidden strings: every id gives the pack URI of the one blank resource
// dictionary shipped here, so Bootstrapper's merge loop runs and the program's own resources
// (UserRun.App) answer every lookup.
namespace StringTables
{
    public static class StringLookup
    {
        public static string GetString(int id)
        {
            return "pack://application:,,,/StringTables;component/Blank.xaml";
        }
    }
}
