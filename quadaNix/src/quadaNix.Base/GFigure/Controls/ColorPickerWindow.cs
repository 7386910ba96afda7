using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 颜色选择窗口: a small window of the named colours and a text box for a colour code
    /// (#AARRGGBB); choosing one hands a brush back and hides the window, as does clicking
    /// elsewhere.
    /// </summary>
    public class ColorPickerWindow : Window
    {
        private readonly TextBox code = new TextBox { Margin = new Thickness(0, 4, 0, 0) };
        private Action<Brush> picked;

        public ColorPickerWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            UniformGrid palette = new UniformGrid { Columns = 12 };
            foreach (PropertyInfo named in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)named.GetValue(null);
                Button swatch = new Button { Width = 16, Height = 16, Background = new SolidColorBrush(color), ToolTip = named.Name };
                swatch.Click += (s, e) => Choose(color);
                palette.Children.Add(swatch);
            }
            code.KeyDown += Code_KeyDown;
            StackPanel panel = new StackPanel { Margin = new Thickness(4) };
            panel.Children.Add(palette);
            panel.Children.Add(code);
            Content = panel;
            Deactivated += (s, e) => Hide();
        }

        /// <summary>
        /// Shows the window at the screen point, starting from the current brush; the chosen
        /// brush goes to picked.
        /// </summary>
        public void Pick(Brush current, Point screenPoint, Action<Brush> picked)
        {
            this.picked = picked;
            code.Text = current == null ? string.Empty : current.ToString();
            Left = screenPoint.X;
            Top = screenPoint.Y;
            Show();
            Activate();
        }

        private void Code_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            try
            {
                Choose((Color)ColorConverter.ConvertFromString(code.Text));
            }
            catch (FormatException)
            {
                code.SelectAll();
            }
        }

        private void Choose(Color color)
        {
            Hide();
            picked?.Invoke(new SolidColorBrush(color));
        }
    }
}
