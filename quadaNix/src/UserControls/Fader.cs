/*
 * A vertical fader drawn entirely in OnRender: a thin groove and a thumb 16 high, whose top is
 * placed by where Value lies between Minimum and Maximum. Mouse input works the other way.
 * Pressing captures the mouse, each move while captured turns the pointer's Y into a Value through
 * MoveTo, and releasing frees the capture. Value binds two-way by default, so dragging updates a
 * bound source.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 推子: a vertical fader. Dragging or clicking sets Value between Minimum (bottom) and Maximum
    /// (top); the thumb is painted with ThumbBrush.
    /// </summary>
    internal class Fader : FrameworkElement
    {
        private const double ThumbHeight = 16;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Fader),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(Fader),
            new FrameworkPropertyMetadata(-72.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(Fader),
            new FrameworkPropertyMetadata(12.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ThumbBrushProperty = DependencyProperty.Register("ThumbBrush", typeof(Brush), typeof(Fader),
            new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public Brush ThumbBrush
        {
            get { return (Brush)GetValue(ThumbBrushProperty); }
            set { SetValue(ThumbBrushProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            double travel = Math.Max(0, ActualHeight - ThumbHeight);
            // share is Value's fraction of the range, clamped to 0..1. An empty or reversed range
            // gives 0 instead of dividing by zero. Example: height 116 gives travel 100; with a
            // range of -72..12 and Value -30, share is 0.5 and the thumb top sits at 50.
            double share = Maximum > Minimum ? Math.Max(0, Math.Min(1, (Value - Minimum) / (Maximum - Minimum))) : 0;
            // The transparent fill covers the whole element, so clicks anywhere on it are
            // hit-tested and not only those on the drawn shapes.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            // The groove starts at half a thumb height and runs for the travel length, so it spans
            // between the thumb's centre at each end.
            dc.DrawRectangle(Brushes.Black, null, new Rect(ActualWidth / 2 - 1, ThumbHeight / 2, 2, travel));
            dc.DrawRectangle(ThumbBrush, new Pen(Brushes.Black, 1), new Rect(0, travel * (1 - share), ActualWidth, ThumbHeight));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Capture keeps move events arriving after the pointer leaves the fader.
            CaptureMouse();
            MoveTo(e.GetPosition(this));
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                MoveTo(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }

        private void MoveTo(Point point)
        {
            double travel = ActualHeight - ThumbHeight;
            if (travel <= 0)
            {
                return;
            }
            // This is the inverse of OnRender: the pointer marks the thumb centre, so half a thumb
            // is taken off first. With travel 100, Y 58 gives share 0.5 and Value -30 on a -72..12
            // range.
            double share = Math.Max(0, Math.Min(1, 1 - (point.Y - ThumbHeight / 2) / travel));
            Value = Minimum + share * (Maximum - Minimum);
        }
    }
}
