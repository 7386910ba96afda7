using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 图形基类: a page element with a title. Only members marked [JsonProperty] are saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FigureBase : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(FigureBase), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
