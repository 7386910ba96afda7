namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 组件菜单: what a toolbox tool carries when it is dragged onto a page, and what a module
    /// control keeps about how it was made.
    /// </summary>
    public class ComponentMenu
    {
        /// <summary>
        /// Full type name of the control the tool creates.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// The kind of page the control belongs on.
        /// </summary>
        public Enum_ComponentType USType { get; set; }

        /// <summary>
        /// Type name of the settings view of the module.
        /// </summary>
        public string TargetSource { get; set; }

        /// <summary>
        /// Comma separated constructor arguments of that view.
        /// </summary>
        public string TParams { get; set; }
    }
}
