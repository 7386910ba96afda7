/*
 * Draws each polyline in Lines as dashed red segments of width 1 that join consecutive points.
 * Setting Lines replaces the whole list and forces a redraw, so changing points inside a list that
 * is already set shows nothing until Lines is set again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace quadaNix.GFigure.CArrow
{
    /// <summary>
    /// 对齐线: the guide lines shown while figures are moved onto each other's edges; each entry is
    /// a polyline in page coordinates.
    /// </summary>
    public class GuideLines : FrameworkElement
    {
        private static readonly Pen LinePen = CreatePen();
        private List<Point[]> lines;

        public GuideLines()
        {
            // Hit testing skips this element, so clicks reach the figures under the lines.
            IsHitTestVisible = false;
        }

        public List<Point[]> Lines
        {
            get { return lines; }
            set
            {
                lines = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (lines == null)
            {
                return;
            }
            foreach (Point[] line in lines)
            {
                // A null entry, or one with fewer than two points, draws nothing.
                for (int i = 1; line != null && i < line.Length; i++)
                {
                    drawingContext.DrawLine(LinePen, line[i - 1], line[i]);
                }
            }
        }

        private static Pen CreatePen()
        {
            Pen pen = new Pen(Brushes.Red, 1) { DashStyle = DashStyles.Dash };
            // A frozen pen can be shared by every instance through the static field.
            pen.Freeze();
            return pen;
        }
    }
}
