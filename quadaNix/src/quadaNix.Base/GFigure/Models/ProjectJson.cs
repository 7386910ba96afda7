using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using quadaNix.Common;

namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 工程文件: the pages of a project as the editor saves them.
    /// </summary>
    public class ProjectJson
    {
        public List<DrawingControlsData> ListDocs { get; } = new List<DrawingControlsData>();
    }

    /// <summary>
    /// 页面数据: one saved page, its size, look and controls.
    /// </summary>
    public class DrawingControlsData
    {
        public string PageTitle { get; set; }

        public int DocIndex { get; set; }

        public Brush Background { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public Enum_ScreenScale ScreenScale { get; set; }

        public int DeviceIdom { get; set; }

        public List<Control> ListControls { get; } = new List<Control>();
    }
}
