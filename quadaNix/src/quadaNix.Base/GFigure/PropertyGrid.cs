/*
 * Show drops the subscription to the previous ActionManager, stores the non-null objects,
 * subscribes to the new manager and calls Build. Build rebuilds every row from scratch: it walks
 * the first object's editable properties, keeps those all objects share, and AddRow reads the
 * values and creates a label and an editor. Each editor calls Commit, which records one
 * SetPropertyAction for the whole selection. Every CollectionChanged rebuilds the grid, which also
 * replaces all editors, so an editor lives only until the next change. Show must run before any
 * edit, since Commit uses the stored manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace quadaNix.GFigure
{
    /// <summary>
    /// 属性窗口: shows the writable public properties marked [PropertyGridVisible(true)] that every
    /// selected object has (by name and type), one row each, labelled by DisplayName or the
    /// property name. A value shared by all is shown; editing sets it on all of them as one
    /// undoable action of the given ActionManager. The rows are read again after every change
    /// in that ActionManager.
    /// </summary>
    public class PropertyGrid : UserControl
    {
        private readonly Grid rows = new Grid();
        /// <summary>
        /// Objects being edited, never containing null; while empty, Build shows no rows.
        /// </summary>
        private List<object> selection = new List<object>();
        /// <summary>
        /// Kept so the next Show can unsubscribe from it and stop rebuilding on another manager's
        /// changes.
        /// </summary>
        private ActionManager actionManager;

        public PropertyGrid()
        {
            rows.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rows.ColumnDefinitions.Add(new ColumnDefinition());
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = rows };
        }

        public void Show(object selection, ActionManager actionManager)
        {
            Show(new[] { selection }, actionManager);
        }

        public void Show(IEnumerable<object> selection, ActionManager actionManager)
        {
            // Null only before the first Show.
            if (this.actionManager != null)
            {
                this.actionManager.CollectionChanged -= ActionManager_CollectionChanged;
            }
            // Nulls are dropped, so calling Show with a single null object gives an empty grid.
            this.selection = selection.Where(s => s != null).ToList();
            this.actionManager = actionManager;
            actionManager.CollectionChanged += ActionManager_CollectionChanged;
            Build();
        }

        private void ActionManager_CollectionChanged(object sender, EventArgs e)
        {
            Build();
        }

        private void Build()
        {
            // Rows and children are cleared together, so row indices start from 0 again.
            rows.Children.Clear();
            rows.RowDefinitions.Clear();
            if (selection.Count == 0)
            {
                return;
            }
            // The first object's property order sets the row order, and properties the others lack
            // are dropped: selecting one object with Text and Color and another with only Color
            // shows just the Color row.
            foreach (PropertyInfo property in Editable(selection[0].GetType()))
            {
                if (selection.All(s => Editable(s.GetType()).Any(p => p.Name == property.Name && p.PropertyType == property.PropertyType)))
                {
                    AddRow(property);
                }
            }
        }

        private static IEnumerable<PropertyInfo> Editable(Type type)
        {
            // Only a public setter counts, so a property with a non-public setter is left out even
            // when its attribute says Visible.
            return type.GetProperties().Where(p => p.GetSetMethod() != null
                && p.GetAttribute<PropertyGridVisibleAttribute>() != null && p.GetAttribute<PropertyGridVisibleAttribute>().Visible);
        }

        private void AddRow(PropertyInfo property)
        {
            // Each value is read through its own type's property of that name, because the
            // PropertyInfo belongs to the first object's type.
            List<object> values = selection.Select(s => s.GetType().GetProperty(property.Name).GetValue(s)).ToList();
            // Differing values start the editor blank: widths 10 and 20 give null and an empty
            // box. Equals compares by value where the type overrides it.
            object value = values.All(v => Equals(v, values[0])) ? values[0] : null;
            DisplayNameAttribute displayName = property.GetAttribute<DisplayNameAttribute>();
            TextBlock label = new TextBlock { Text = displayName == null ? property.Name : displayName.DisplayName, Margin = new Thickness(2, 4, 8, 4) };
            FrameworkElement editor = CreateEditor(property, value);
            editor.Margin = new Thickness(2);
            rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The row just added is the last one, so its index is Count - 1; the label stays in
            // column 0.
            Grid.SetRow(label, rows.RowDefinitions.Count - 1);
            Grid.SetRow(editor, rows.RowDefinitions.Count - 1);
            Grid.SetColumn(editor, 1);
            rows.Children.Add(label);
            rows.Children.Add(editor);
        }

        /// <summary>
        /// A check box for bool, a list for an enum, a colour picker button for a brush and a text
        /// box for anything its type converter reads from text (read only otherwise).
        /// </summary>
        private FrameworkElement CreateEditor(PropertyInfo property, object value)
        {
            Type type = property.PropertyType;
            if (type == typeof(bool))
            {
                // A mixed value is null, which leaves the box indeterminate; a click commits true
                // only when IsChecked ends up true.
                CheckBox check = new CheckBox { IsChecked = value as bool? };
                check.Click += (s, e) => Commit(property.Name, check.IsChecked == true);
                return check;
            }
            if (type.IsEnum)
            {
                // SelectedItem is set before the handler is attached, so building the row does not
                // commit anything; a mixed value selects no item.
                ComboBox list = new ComboBox { ItemsSource = Enum.GetValues(type), SelectedItem = value };
                list.SelectionChanged += (s, e) => Commit(property.Name, list.SelectedItem);
                return list;
            }
            if (typeof(Brush).IsAssignableFrom(type))
            {
                // A mixed value leaves Background null.
                Button swatch = new Button { Height = 20, Background = value as Brush };
                // PointToScreen gives device pixels; the picker's Left and Top are device-independent units.
                swatch.Click += (s, e) => CommonData.WndColorPicker.Pick(value as Brush,
                    PresentationSource.FromVisual(swatch).CompositionTarget.TransformFromDevice.Transform(swatch.PointToScreen(new Point(0, swatch.ActualHeight))),
                    brush => Commit(property.Name, brush));
                return swatch;
            }
            // Any other type goes through its TypeConverter with the invariant culture, so text
            // such as 1.5 reads the same under every regional setting.
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            string shown = value == null ? string.Empty : converter.ConvertToInvariantString(value);
            // A type whose converter cannot read strings gets a read-only box that never commits.
            TextBox text = new TextBox { Text = shown, IsReadOnly = !converter.CanConvertFrom(typeof(string)) };
            Action commitText = () =>
            {
                // shown holds the last text displayed or committed, so an unchanged box, or Enter
                // followed by losing focus, records no second action.
                if (text.IsReadOnly || text.Text == shown)
                {
                    return;
                }
                object newValue;
                try
                {
                    newValue = converter.ConvertFromInvariantString(text.Text);
                }
                catch (Exception)
                {
                    // Text the converter rejects brings back the previous text and records
                    // nothing.
                    text.Text = shown;
                    return;
                }
                shown = text.Text;
                Commit(property.Name, newValue);
            };
            // Losing focus and pressing Enter both commit.
            text.LostKeyboardFocus += (s, e) => commitText();
            text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    commitText();
                }
            };
            return text;
        }

        private void Commit(string propertyName, object value)
        {
            // Every editor is created only after Show, so actionManager is set whenever this runs.
            actionManager.RecordAction(new SetPropertyAction(selection, propertyName, value));
        }
    }
}
