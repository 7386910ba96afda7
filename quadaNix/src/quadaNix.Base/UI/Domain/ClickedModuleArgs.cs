using System;
using quadaNix.GFigure;

namespace quadaNix.UI.Domain
{
    /// <summary>
    /// 组件点击参数: a module control opened from a page, for its settings window.
    /// </summary>
    public class ClickedModuleArgs : EventArgs
    {
        public ClickedModuleArgs(string docID, ModuleControlBase controlBase)
        {
            DocID = docID;
            this.controlBase = controlBase;
        }

        /// <summary>
        /// 文档ID of the page.
        /// </summary>
        public string DocID { get; }

        public ModuleControlBase controlBase { get; }
    }
}
