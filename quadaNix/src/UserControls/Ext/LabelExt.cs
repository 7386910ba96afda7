/*
 * A WPF label that shows a channel's text and takes part in JSON layout saving. Text maps onto
 * Content. Position, size, z-order and the type name are exposed as serialised properties, and
 * MWidth and MHeight write through to Width and Height.
 */
using System.Windows.Controls;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 通道标签: the text of a channel of a module (InIndex or OutIndex), renamed when its route
    /// page changes.
    /// </summary>
    public class LabelExt : Label, IUserBase
    {
        public LabelExt()
        {
            // Default size until a saved layout sets MWidth and MHeight.
            Width = 60;
            Height = 24;
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string Text
        {
            // Content that is not a string reads back as null here.
            get { return Content as string; }
            set { Content = value; }
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public string ModuelID { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public int InIndex { get; set; }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public int OutIndex { get; set; }

        [JsonProperty]
        public string TypeName
        {
            // The property has no setter, so it is written when saving but cannot be assigned when
            // reading.
            get { return GetType().FullName; }
        }

        [JsonProperty]
        public double Pt_X { get; set; }

        [JsonProperty]
        public double Pt_Y { get; set; }

        [JsonProperty]
        public double MWidth
        {
            // Width and Height are stored under these names and applied directly to the control's
            // size.
            get { return Width; }
            set { Width = value; }
        }

        [JsonProperty]
        public double MHeight
        {
            get { return Height; }
            set { Height = value; }
        }

        [JsonProperty]
        public int ZIndex { get; set; }
    }
}
