using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// Helpers of the editing behaviours.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// How near (page units) an edge must come to another figure's edge to snap onto it.
        /// </summary>
        private const double AlignDistance = 5;

        /// <summary>
        /// 检查对齐线: compares the left, centre and right (and top, middle and bottom) of the
        /// moving elements' bounds with those of the drawing's other shown figures. Returns the
        /// offset that puts the nearest one within AlignDistance exactly on its match (0 on an
        /// axis without one) and fills align[0] with the vertical and align[1] with the horizontal
        /// guide line through the match (null when there is none).
        /// </summary>
        public static Point CheckAlignLine(IEnumerable<FrameworkElement> moving, Drawing drawing, ref Point[][] align)
        {
            List<FrameworkElement> items = moving.ToList();
            align = new Point[2][];
            if (items.Count == 0)
            {
                return new Point();
            }
            Rect box = Bounds(items[0]);
            items.ForEach(i => box.Union(Bounds(i)));
            List<Rect> others = drawing.Figures.OfType<ControlBase>()
                .Where(f => !items.Contains(f) && f.IsVisible)
                .Select(f => f.Rect).ToList();

            double bestX = AlignDistance + 1;
            double bestY = AlignDistance + 1;
            foreach (Rect other in others)
            {
                foreach (double edge in new[] { box.Left, box.Left + box.Width / 2, box.Right })
                {
                    foreach (double target in new[] { other.Left, other.Left + other.Width / 2, other.Right })
                    {
                        if (Math.Abs(target - edge) < Math.Abs(bestX) && Math.Abs(target - edge) <= AlignDistance)
                        {
                            bestX = target - edge;
                            align[0] = new[] { new Point(target, Math.Min(box.Top, other.Top)), new Point(target, Math.Max(box.Bottom, other.Bottom)) };
                        }
                    }
                }
                foreach (double edge in new[] { box.Top, box.Top + box.Height / 2, box.Bottom })
                {
                    foreach (double target in new[] { other.Top, other.Top + other.Height / 2, other.Bottom })
                    {
                        if (Math.Abs(target - edge) < Math.Abs(bestY) && Math.Abs(target - edge) <= AlignDistance)
                        {
                            bestY = target - edge;
                            align[1] = new[] { new Point(Math.Min(box.Left, other.Left), target), new Point(Math.Max(box.Right, other.Right), target) };
                        }
                    }
                }
            }
            return new Point(align[0] == null ? 0 : bestX, align[1] == null ? 0 : bestY);
        }

        /// <summary>
        /// 更新选择框 of the drawing.
        /// </summary>
        public static void UpdateResizeBox(Drawing drawing)
        {
            drawing.UpdateResizeBox();
        }

        private static Rect Bounds(FrameworkElement element)
        {
            ControlBase figure = element as ControlBase;
            if (figure != null)
            {
                return figure.Rect;
            }
            double left = Canvas.GetLeft(element);
            double top = Canvas.GetTop(element);
            return new Rect(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top,
                double.IsNaN(element.Width) ? element.ActualWidth : element.Width,
                double.IsNaN(element.Height) ? element.ActualHeight : element.Height);
        }
    }
}
