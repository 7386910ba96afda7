using System;
using Newtonsoft.Json;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 组件控件基类: a control placed directly on a page (not inside a UsCtrlContainer), with its
    /// own ID and the component menu it was made from.
    /// </summary>
    public class ModuleControlBase : ControlBase
    {
        /// <summary>
        /// 组件ID
        /// </summary>
        [JsonProperty]
        public string ID { get; private set; }

        /// <summary>
        /// Text shown after the title in the module's settings window.
        /// </summary>
        public string ExtendTitle { get; set; }

        /// <summary>
        /// 组件菜单: how the control was made (set when it is put on a drawing).
        /// </summary>
        public ComponentMenu MComponentMenu { get; set; }

        /// <summary>
        /// The DSP module kind the control stands for.
        /// </summary>
        public Enum_DSPModuleType ModuleType { get; protected set; }

        /// <summary>
        /// Puts the control on a drawing; a control without an ID gets a new one.
        /// </summary>
        public void InitData(Drawing drawing)
        {
            Drawing = drawing;
            if (string.IsNullOrEmpty(ID))
            {
                ID = NewID();
            }
        }

        /// <summary>
        /// A copy is a new module, so it gets its own ID.
        /// </summary>
        public override object Clone(Drawing drawing)
        {
            ModuleControlBase copy = (ModuleControlBase)base.Clone(drawing);
            copy.ID = NewID();
            copy.MComponentMenu = MComponentMenu;
            return copy;
        }

        private static string NewID()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
