using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// The small parts the page controls build their looks from.
    /// </summary>
    internal static class Looks
    {
        /// <summary>
        /// A centred text showing the control's Title.
        /// </summary>
        internal static TextBlock Caption(FigureBase owner)
        {
            TextBlock caption = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            caption.SetBinding(TextBlock.TextProperty, new Binding(nameof(FigureBase.Title)) { Source = owner });
            return caption;
        }

        /// <summary>
        /// A round lamp, dark until it is given a colour.
        /// </summary>
        internal static Ellipse Lamp()
        {
            return new Ellipse { Width = 14, Height = 14, Margin = new Thickness(3), Fill = Brushes.DimGray, Stroke = Brushes.Black };
        }

        /// <summary>
        /// A level bar: a vertical bar bound to the Level of the data context, in hundredths of a
        /// dB from -72 dB (empty) to +12 dB (full).
        /// </summary>
        internal static ProgressBar LevelBar()
        {
            ProgressBar bar = new ProgressBar { Orientation = Orientation.Vertical, Minimum = -7200, Maximum = 1200, Width = 8, Value = -7200 };
            bar.SetBinding(RangeBase.ValueProperty, new Binding("Level") { Mode = BindingMode.OneWay });
            return bar;
        }
    }
}
