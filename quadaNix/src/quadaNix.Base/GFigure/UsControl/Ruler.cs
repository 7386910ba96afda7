using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace quadaNix.GFigure.UsControl
{
    /// <summary>
    /// 标尺: marks page units along its width; the page length (InitWidth for a horizontal ruler,
    /// InitHeight for a vertical one, which is a horizontal ruler turned by 90°) is spread over
    /// the ruler's width, so a zoomed page keeps its numbers.
    /// </summary>
    public class Ruler : FrameworkElement
    {
        private static readonly Pen TickPen = CreatePen();
        private readonly bool vertical;
        private int initWidth;
        private int initHeight;

        public Ruler(bool vertical)
        {
            this.vertical = vertical;
            Height = 20;
            if (vertical)
            {
                LayoutTransform = new RotateTransform(90);
            }
        }

        /// <summary>
        /// 页面宽度 (horizontal ruler).
        /// </summary>
        public int InitWidth
        {
            get { return initWidth; }
            set
            {
                initWidth = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// 页面高度 (vertical ruler).
        /// </summary>
        public int InitHeight
        {
            get { return initHeight; }
            set
            {
                initHeight = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.WhiteSmoke, null, new Rect(RenderSize));
            int length = vertical ? initHeight : initWidth;
            if (length <= 0 || ActualWidth <= 0)
            {
                return;
            }
            double scale = ActualWidth / length;
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            for (int unit = 0; unit <= length; unit += 10)
            {
                double x = unit * scale;
                double tick = unit % 100 == 0 ? ActualHeight : unit % 50 == 0 ? ActualHeight / 2 : ActualHeight / 4;
                drawingContext.DrawLine(TickPen, new Point(x, ActualHeight - tick), new Point(x, ActualHeight));
                if (unit % 100 == 0)
                {
                    FormattedText text = new FormattedText(unit.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight, new Typeface("Segoe UI"), 9, Brushes.DimGray, pixelsPerDip);
                    drawingContext.DrawText(text, new Point(x + 2, 0));
                }
            }
        }

        private static Pen CreatePen()
        {
            Pen pen = new Pen(Brushes.DimGray, 1);
            pen.Freeze();
            return pen;
        }
    }
}
