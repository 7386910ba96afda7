using System.Windows;

namespace UserEdit
{
    /// <summary>
    /// The start of the editor.
    /// </summary>
    public partial class App : Application
    {
    }
}
