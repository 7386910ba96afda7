/*
 * Turns a LayoutRoot tree into plain WPF elements once, when Layout is set. CreateView dispatches
 * on each node's type and recurses: panels become Grids, pane groups become UniformGrids, document
 * panes become DocumentPaneControls, and anchorable panes become fixed-width stacks of headed
 * views. The panel and group structure is read only at that moment. Later changes reach the view
 * only through bindings, the anchorables' PropertyChanged handlers and each DocumentPaneControl's
 * own syncing.
 */
using quadaNix.Theme.CDock.Layout;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace quadaNix.Theme.CDock
{
    /// <summary>
    /// Shows a LayoutRoot: the panes of its panel side by side, each document pane as closable
    /// tabs, and each anchorable under a header whose button hides it.
    /// </summary>
    [ContentProperty("Layout")]
    public class DockingManager : ContentControl
    {
        /// <summary>
        /// The width of a side pane.
        /// </summary>
        private const double AnchorablePaneWidth = 260;

        private LayoutRoot _layout;

        /// <summary>
        /// The layout shown; setting it builds the view.
        /// </summary>
        public LayoutRoot Layout
        {
            get { return _layout; }
            set
            {
                _layout = value;
                // A null layout, or one without a RootPanel, leaves the control empty. Assigning a
                // new layout replaces the whole view with a freshly built one.
                Content = value == null || value.RootPanel == null ? null : CreateView(value.RootPanel);
            }
        }

        /// <summary>
        /// Any node that none of the checks below matches is cast to LayoutAnchorablePane, so a
        /// node of another type throws InvalidCastException.
        /// </summary>
        private FrameworkElement CreateView(object element)
        {
            LayoutPanel panel = element as LayoutPanel;
            if (panel != null)
            {
                return CreatePanelView(panel);
            }
            LayoutDocumentPaneGroup documentGroup = element as LayoutDocumentPaneGroup;
            if (documentGroup != null)
            {
                // With Rows 1 and Columns 0, UniformGrid puts the document panes side by side in
                // one row and works out the column count from the number of children. An
                // anchorable group below uses Rows 0 and Columns 1, so its panes stack in one
                // column instead.
                return CreateGroupView(documentGroup.Children, 1, 0);
            }
            LayoutAnchorablePaneGroup anchorableGroup = element as LayoutAnchorablePaneGroup;
            if (anchorableGroup != null)
            {
                return CreateGroupView(anchorableGroup.Children, 0, 1);
            }
            LayoutDocumentPane documentPane = element as LayoutDocumentPane;
            if (documentPane != null)
            {
                return new DocumentPaneControl(documentPane);
            }
            return CreateAnchorablePaneView((LayoutAnchorablePane)element);
        }

        /// <summary>
        /// A row (or column) in which document panes share the room the side panes leave.
        /// </summary>
        private FrameworkElement CreatePanelView(LayoutPanel panel)
        {
            Grid grid = new Grid();
            bool horizontal = panel.Orientation == Orientation.Horizontal;
            foreach (object child in panel.Children)
            {
                // Document panes, document groups and nested panels get star sizing and split
                // whatever room is left, 1* each, so two of them get half each. Anchorable panes
                // and groups size to their content, which in a horizontal panel is an anchorable
                // pane's fixed 260 width.
                bool holdsDocuments = child is LayoutDocumentPane || child is LayoutDocumentPaneGroup || child is LayoutPanel;
                GridLength length = holdsDocuments ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
                FrameworkElement view = CreateView(child);
                if (horizontal)
                {
                    // The index is read before the definition is added, so each view lands in the
                    // column or row created for it: the third child gets index 2.
                    Grid.SetColumn(view, grid.ColumnDefinitions.Count);
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
                }
                else
                {
                    Grid.SetRow(view, grid.RowDefinitions.Count);
                    grid.RowDefinitions.Add(new RowDefinition { Height = length });
                }
                grid.Children.Add(view);
            }
            return grid;
        }

        /// <summary>
        /// Panes sharing the group evenly; a folded pane gives its room to the others.
        /// </summary>
        private FrameworkElement CreateGroupView(System.Collections.IEnumerable panes, int rows, int columns)
        {
            UniformGrid grid = new UniformGrid { Rows = rows, Columns = columns };
            foreach (object pane in panes)
            {
                grid.Children.Add(CreateView(pane));
            }
            return grid;
        }

        private FrameworkElement CreateAnchorablePaneView(LayoutAnchorablePane pane)
        {
            // Columns 1 stacks the anchorables in equal rows. UniformGrid leaves collapsed
            // children out, so the visible anchorables share the whole height.
            UniformGrid grid = new UniformGrid { Columns = 1, Width = AnchorablePaneWidth };
            foreach (LayoutAnchorable anchorable in pane.Children)
            {
                grid.Children.Add(CreateAnchorableView(anchorable));
                // Any property change on an anchorable, not only IsVisible, re-evaluates whether
                // the whole pane is shown.
                anchorable.PropertyChanged += (s, e) => UpdatePaneVisibility(grid, pane);
            }
            // Evaluated once up front, so a pane whose anchorables all start hidden is collapsed
            // from the beginning.
            UpdatePaneVisibility(grid, pane);
            return grid;
        }

        private static void UpdatePaneVisibility(UIElement view, LayoutAnchorablePane pane)
        {
            // A pane with no children has no visible child either, so it collapses too.
            view.Visibility = pane.Children.Any(c => c.IsVisible) ? Visibility.Visible : Visibility.Collapsed;
        }

        private FrameworkElement CreateAnchorableView(LayoutAnchorable anchorable)
        {
            TextBlock title = new TextBlock { Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.White };
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = anchorable });
            Button hide = new Button { Content = "\u2715", Foreground = Brushes.White, Padding = new Thickness(6, 0, 6, 0) };
            hide.SetResourceReference(StyleProperty, ToolBar.ButtonStyleKey);
            // Only the layout object is told to hide. The view follows through the IsVisible
            // binding below and the pane's PropertyChanged handler.
            hide.Click += (s, e) => anchorable.Hide(true);
            DockPanel.SetDock(hide, Dock.Right);
            DockPanel header = new DockPanel { Height = 26 };
            header.SetResourceReference(Panel.BackgroundProperty, "PrimaryBrush");
            // The button is added before the title so that it docks right, while the title, as the
            // last child, fills the rest of the header under DockPanel's LastChildFill.
            header.Children.Add(hide);
            header.Children.Add(title);

            ContentControl content = new ContentControl();
            content.SetBinding(ContentProperty, new Binding("Content") { Source = anchorable });
            DockPanel.SetDock(header, Dock.Top);
            DockPanel view = new DockPanel();
            // The header docks at the top and goes in first, so the content, as the last child,
            // fills the remaining space.
            view.Children.Add(header);
            view.Children.Add(content);
            // BooleanToVisibilityConverter turns false into Collapsed, so a hidden anchorable also
            // gives up its row in the pane's UniformGrid.
            view.SetBinding(VisibilityProperty, new Binding("IsVisible") { Source = anchorable, Converter = new BooleanToVisibilityConverter() });
            return view;
        }
    }
}
