using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quadaNix.GFigure.CtrlExtensions;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 控件基类: every control a page holds. Place, size and z-order are the Canvas values of the
    /// control on its page; members marked [JsonProperty] are what the project file keeps, and
    /// members marked [PropertyGridVisible(true)] are what the property grid edits.
    /// </summary>
    public class ControlBase : FigureBase, IFigure, IUserBase
    {
        /// <summary>
        /// 全类型名
        /// </summary>
        [JsonProperty]
        public string TypeName
        {
            get { return GetType().FullName; }
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public double Pt_X
        {
            get { return CanvasValue(Canvas.GetLeft(this)); }
            set
            {
                Canvas.SetLeft(this, value);
                OnPlacementChanged(nameof(Pt_X));
            }
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public double Pt_Y
        {
            get { return CanvasValue(Canvas.GetTop(this)); }
            set
            {
                Canvas.SetTop(this, value);
                OnPlacementChanged(nameof(Pt_Y));
            }
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public double MWidth
        {
            get { return Width; }
            set
            {
                Width = value;
                OnPlacementChanged(nameof(MWidth));
            }
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public double MHeight
        {
            get { return Height; }
            set
            {
                Height = value;
                OnPlacementChanged(nameof(MHeight));
            }
        }

        [JsonProperty]
        [PropertyGridVisible(true)]
        public int ZIndex
        {
            get { return Panel.GetZIndex(this); }
            set
            {
                Panel.SetZIndex(this, value);
                OnPlacementChanged(nameof(ZIndex));
            }
        }

        /// <summary>
        /// The area the control covers on its page: its set size, or its laid out size when it
        /// has none.
        /// </summary>
        public Rect Rect
        {
            get
            {
                double width = double.IsNaN(MWidth) ? ActualWidth : MWidth;
                double height = double.IsNaN(MHeight) ? ActualHeight : MHeight;
                return new Rect(Pt_X, Pt_Y, width, height);
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// 组合ID: controls with the same non-empty ID are selected and moved together.
        /// </summary>
        [JsonProperty]
        public string GroupID { get; set; }

        /// <summary>
        /// 所属切换页ID: the sub-page (skip page) the control shows and hides with.
        /// </summary>
        [JsonProperty]
        public string SkipPageID { get; set; }

        /// <summary>
        /// 别名: a link name; pasted copies of linked controls get one new name per paste.
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public string Alias { get; set; }

        /// <summary>
        /// 背景
        /// </summary>
        [JsonProperty]
        [PropertyGridVisible(true)]
        public Brush BgColor
        {
            get { return Background; }
            set { Background = value; }
        }

        /// <summary>
        /// The background under the name the run-time panel's project files give it.
        /// </summary>
        [JsonProperty]
        public Brush BG_Color
        {
            set { BgColor = value; }
        }

        /// <summary>
        /// 背景图片: when set, BgColor is the image's brush, and the file keeps the image here.
        /// </summary>
        [JsonProperty]
        public ImageContext BgImage { get; set; }

        public virtual ControlType ControlType
        {
            get { return ControlType.None; }
        }

        /// <summary>
        /// 所在画板
        /// </summary>
        public Drawing Drawing { get; set; }

        /// <summary>
        /// 样式保存开关: the PropertyGridVisible attribute on this property says whether "save
        /// style" is offered for the control's type; a type with styles overrides it marked
        /// visible.
        /// </summary>
        [PropertyGridVisible(false)]
        public virtual bool VisibleAttribute
        {
            get { return GetType().GetProperty(nameof(VisibleAttribute)).GetAttribute<PropertyGridVisibleAttribute>().Visible; }
        }

        /// <summary>
        /// The saved styles of the control's type, from the style library.
        /// </summary>
        public List<ControlStyle> StyleList
        {
            get { return ControlStyleSelecteManager.Instance.GetStyles(TypeName); }
        }

        /// <summary>
        /// 保存样式: keeps the control's current appearance (its grid-edited brushes, font and
        /// border values) in the style library under the name.
        /// </summary>
        public void SaveStyle(string styleName)
        {
            ControlStyle style = new ControlStyle { StyleName = styleName };
            foreach (PropertyInfo property in GetType().GetProperties().Where(IsStyleProperty))
            {
                style.Values[property.Name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.GetValue(this));
            }
            StyleList.Add(style);
        }

        public void MoveTo(double x, double y)
        {
            Pt_X = x;
            Pt_Y = y;
        }

        /// <summary>
        /// 复制: a new control of the same type with the same saved values, on the given drawing.
        /// Brushes are shared with the source; the copy belongs to no group.
        /// </summary>
        public virtual object Clone(Drawing drawing)
        {
            JObject json = JObject.FromObject(this);
            List<PropertyInfo> brushes = GetType().GetProperties()
                .Where(p => typeof(Brush).IsAssignableFrom(p.PropertyType) && json[p.Name] != null).ToList();
            foreach (PropertyInfo brush in brushes)
            {
                json.Remove(brush.Name);
            }
            ControlBase copy = (ControlBase)json.ToObject(GetType());
            foreach (PropertyInfo brush in brushes)
            {
                brush.SetValue(copy, brush.GetValue(this));
            }
            copy.GroupID = null;
            copy.Drawing = drawing;
            return copy;
        }

        /// <summary>
        /// Called after the place, size or z-order changed; property names which one.
        /// </summary>
        protected virtual void OnPlacementChanged(string property)
        {
        }

        private static double CanvasValue(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        private static bool IsStyleProperty(PropertyInfo property)
        {
            PropertyGridVisibleAttribute visible = property.GetAttribute<PropertyGridVisibleAttribute>();
            return visible != null && visible.Visible && property.CanWrite
                && (typeof(Brush).IsAssignableFrom(property.PropertyType) || property.PropertyType == typeof(FontFamily)
                    || property.PropertyType == typeof(FontWeight) || property.PropertyType == typeof(Thickness) || property.Name == "FontSize");
        }
    }
}
