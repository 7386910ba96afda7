/*
 * Draws a level as a bar rising from the bottom of the control over a black background. The bar is
 * recomputed on every render from the Value dependency property, and AffectsRender makes any
 * change to Value trigger a redraw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace quadaNix.UI.UserControls
{
    /// <summary>
    /// 电平表: a vertical bar showing a level in dB, from -72 dB (empty) to 0 dB (full).
    /// </summary>
    public class Meter : UserControl
    {
        private const double Floor = -72;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Meter),
                new FrameworkPropertyMetadata(Floor, FrameworkPropertyMetadataOptions.AffectsRender));

        public Meter()
        {
            Background = Brushes.Black;
        }

        /// <summary>
        /// 电平 (dB)
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Maps Floor..0 dB linearly onto 0..1 and clamps anything outside: -36 dB gives (-36 +
            // 72) / 72 = 0.5, +3 dB gives 1, -80 dB gives 0.
            double share = Math.Max(0, Math.Min(1, (Value - Floor) / -Floor));
            double height = ActualHeight * share;
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
            // Levels above -6 dB draw red and others green, with -6 itself green. The top edge
            // sits at ActualHeight - height, so the bar grows upward from the bottom.
            drawingContext.DrawRectangle(Value > -6 ? Brushes.Red : Brushes.LimeGreen, null, new Rect(0, ActualHeight - height, ActualWidth, height));
        }
    }
}
