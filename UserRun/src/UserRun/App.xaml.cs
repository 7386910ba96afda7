using System.Windows;

namespace UserRun
{
    /// <summary>
    /// The run-time panel's application; AppLauncher's Bootstrapper makes and runs it.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
