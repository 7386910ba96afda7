using System;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 属性窗口可见: marks a public property the property grid shows and edits (Visible true) or
    /// leaves out (false).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyGridVisibleAttribute : Attribute
    {
        public PropertyGridVisibleAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }
}
