using System.Windows;
using System.Windows.Input;

namespace quadaNix.Theme
{
    /// <summary>
    /// The window of the programs and their dialogs: the theme's chrome (Themes/Generic.xaml), a
    /// title bar with the icon, the title and the minimize, maximize/restore and close buttons.
    /// </summary>
    public class QuadaNixWindow : Window
    {
        static QuadaNixWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuadaNixWindow), new FrameworkPropertyMetadata(typeof(QuadaNixWindow)));
        }

        public QuadaNixWindow()
        {
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) => SystemCommands.MaximizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, (s, e) => SystemCommands.RestoreWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
        }
    }
}
