using System.Windows.Controls;

namespace quadaNix.Theme.Controls
{
    /// <summary>
    /// A toolbox button dragged onto a page; DragToolSource names what the drop creates.
    /// </summary>
    public class DragToolButton : Button
    {
        /// <summary>
        /// What the drag carries as the ComponentMenu's Source.
        /// </summary>
        public string DragToolSource { get; set; }
    }
}
