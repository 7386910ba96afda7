/*
 * A text control whose content is a borderless, wrapping TextBox bound two-way to its own Title,
 * so typing edits Title and setting Title updates the text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace quadaNix.GFigure.Controls
{
    /// <summary>
    /// 文本: a text (its Title) on a page; the run-time panel makes it read only.
    /// </summary>
    public class UserEditLabel : ModuleControlBase
    {
        private readonly TextBox box = new TextBox
        {
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            TextWrapping = TextWrapping.Wrap,
            VerticalContentAlignment = VerticalAlignment.Center
        };

        public UserEditLabel()
        {
            Width = 100;
            Height = 30;
            // The source is this control itself rather than the data context, so the binding works
            // whatever model is set.
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Title)) { Source = this, Mode = BindingMode.TwoWay });
            Content = box;
        }

        [PropertyGridVisible(true)]
        public override bool VisibleAttribute
        {
            get { return base.VisibleAttribute; }
        }

        /// <summary>
        /// 只读
        /// </summary>
        public bool IsReadOnly
        {
            // The read-only state lives only on the inner TextBox; no separate field holds it.
            get { return box.IsReadOnly; }
            set { box.IsReadOnly = value; }
        }
    }
}
