using System;
using System.Reflection;
using System.Windows;

namespace quadaNix.GFigure
{
    /// <summary>
    /// Small helpers the drawing code and the editor share.
    /// </summary>
    public static class FigureExtensions
    {
        /// <summary>
        /// The offset from b to a (a - b).
        /// </summary>
        public static Point Minus(this Point a, Point b)
        {
            return new Point(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// The attribute of type T on the property or on the property it overrides; null if none.
        /// </summary>
        public static T GetAttribute<T>(this PropertyInfo property) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(property, typeof(T), true);
        }
    }
}
