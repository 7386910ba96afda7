using System.Windows;
using quadaNix.GFigure.Controls;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 控件容器: puts a control that is not a ControlBase (Content) on a page. The container is 2
    /// larger than its content each way; its place, size and z-order are written through to a
    /// content that is an IUserBase, since the project file saves the content.
    /// </summary>
    public class UsCtrlContainer : ControlBase
    {
        private string moduleID;
        private string ipAddr;
        private Enum_DSPModuleType dspModuleType;

        public UsCtrlContainer()
        {
            Padding = new Thickness(1);
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        public Enum_UsType UsType { get; set; }

        /// <summary>
        /// 组件ID of a DSP content. With a DSP control (IDSPUserBase) in it, ModuleID, IPAddr and
        /// DSPModuleType are the control's own, the values the property grid edits and a paste
        /// gives the copy; a container without one keeps its own.
        /// </summary>
        public string ModuleID
        {
            get { return Dsp == null ? moduleID : Dsp.ModuelID; }
            set
            {
                moduleID = value;
                if (Dsp != null)
                {
                    Dsp.ModuelID = value;
                }
            }
        }

        public string IPAddr
        {
            get { return Dsp == null ? ipAddr : Dsp.IPAddr; }
            set
            {
                ipAddr = value;
                if (Dsp != null)
                {
                    Dsp.IPAddr = value;
                }
            }
        }

        public Enum_DSPModuleType DSPModuleType
        {
            get { return Dsp == null ? dspModuleType : Dsp.DSPModuleType; }
            set
            {
                dspModuleType = value;
                if (Dsp != null)
                {
                    Dsp.DSPModuleType = value;
                }
            }
        }

        private IDSPUserBase Dsp
        {
            get { return Content as IDSPUserBase; }
        }

        /// <summary>
        /// Only the container is copied; the caller puts the new content in.
        /// </summary>
        public override object Clone(Drawing drawing)
        {
            UsCtrlContainer copy = new UsCtrlContainer();
            copy.UsType = UsType;
            copy.ModuleID = ModuleID;
            copy.IPAddr = IPAddr;
            copy.DSPModuleType = DSPModuleType;
            copy.Alias = Alias;
            copy.SkipPageID = SkipPageID;
            copy.MoveTo(Pt_X, Pt_Y);
            copy.MWidth = MWidth;
            copy.MHeight = MHeight;
            copy.ZIndex = ZIndex;
            copy.Drawing = drawing;
            return copy;
        }

        /// <summary>
        /// Only the value that changed is written through: the others may not be set on the
        /// container yet (a new or loaded container takes them from its content one by one).
        /// </summary>
        protected override void OnPlacementChanged(string property)
        {
            IUserBase content = Content as IUserBase;
            if (content == null)
            {
                return;
            }
            switch (property)
            {
                case nameof(Pt_X):
                    content.Pt_X = Pt_X;
                    break;
                case nameof(Pt_Y):
                    content.Pt_Y = Pt_Y;
                    break;
                case nameof(MWidth):
                    content.MWidth = MWidth - 2;
                    break;
                case nameof(MHeight):
                    content.MHeight = MHeight - 2;
                    break;
                case nameof(ZIndex):
                    content.ZIndex = ZIndex;
                    break;
            }
        }
    }
}
