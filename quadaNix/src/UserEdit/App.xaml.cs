using quadaNix.GFigure;
using System.Reflection;
using System.Windows;

namespace UserEdit
{
    /// <summary>
    /// The start of the editor: the language dictionaries, then MainWindow.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // A dropped tool and an opened project name their page controls by type, looked up in
            // the loaded assemblies, so the page control library is loaded before either.
            Assembly.Load("UserEdit.Controls.UserControls");
            // Ctrl+V on a page pastes through the editor's PreviewPaste.
            UserEditDragger.PasteRequested += CommonData.SetPreviewPasteBehavior;
        }
    }
}
