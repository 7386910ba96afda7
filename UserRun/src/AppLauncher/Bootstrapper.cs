/*
 * Starts the WPF app by creating the App, replacing its merged resource dictionaries with nine
 * URIs fetched by number from StringLookup, and then running MainWindow with the first
 * command-line argument.
 */
using System;
using System.Windows;
using UserRun;
using StringTables;

namespace AppLauncher
{
    internal static class Bootstrapper
    {
        [STAThread]
        internal static void Main(string[] args)
        {
            App app = new App();
            // Clearing first leaves only the dictionaries added below, and later ones win on
            // duplicate keys.
            app.Resources.MergedDictionaries.Clear();
            string[] resourceDictionaries = new string[]
            {
                StringLookup.GetString(604),
                StringLookup.GetString(770),
                StringLookup.GetString(944),
                StringLookup.GetString(1138),
                StringLookup.GetString(1330),
                StringLookup.GetString(1484),
                StringLookup.GetString(1638),
                StringLookup.GetString(1818),
                StringLookup.GetString(1986)
            };
            foreach (string source in resourceDictionaries)
            {
                // Each looked-up string must be an absolute URI, or the Uri constructor throws.
                app.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri(source, UriKind.Absolute)
                });
            }
            string startArgument = string.Empty;
            // With null or empty args, MainWindow receives an empty string.
            if (args != null && args.Length != 0)
            {
                startArgument = args[0];
            }
            MainWindow mainWindow = new MainWindow(startArgument);
            // Run blocks until the application shuts down.
            app.Run(mainWindow);
        }
    }
}
