/*
 * Keeps a TabControl matched to one LayoutDocumentPane in both directions. When the pane's
 * children are added, removed or reordered, or its active document changes, the control rebuilds
 * or reselects tabs; when the user picks a tab, the control marks that document active. Each tab
 * carries its LayoutContent in Tag, which is how tabs are matched to children, and its content is
 * bound to that object's Content. The _syncing flag keeps selection changes caused by Sync's own
 * edits from being sent back as activations.
 */
using quadaNix.Theme.CDock.Layout;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace quadaNix.Theme.CDock
{
    /// <summary>
    /// The tabs of one LayoutDocumentPane: one tab per child in the pane's order, the active
    /// document's tab selected. Selecting a tab activates its document; a tab's close button closes
    /// it, asking first when the document wants a confirmation.
    /// </summary>
    internal class DocumentPaneControl : TabControl
    {
        private readonly LayoutDocumentPane _pane;
        private bool _syncing;

        public DocumentPaneControl(LayoutDocumentPane pane)
        {
            _pane = pane;
            _pane.ChildrenCollectionChanged += (s, e) => Sync();
            _pane.ActiveDocumentChanged += (s, e) => SelectActive();
            SelectionChanged += DocumentPaneControl_SelectionChanged;
            Sync();
        }

        /// <summary>
        /// Brings the tabs in line with the pane's children, then selects the active document.
        /// </summary>
        private void Sync()
        {
            _syncing = true;
            // Walks backwards so that RemoveAt does not shift the indexes still to be visited.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                TabItem tab = (TabItem)Items[i];
                if (!_pane.Children.Contains((LayoutContent)tab.Tag))
                {
                    // Frees the page element, so it can be shown again elsewhere.
                    BindingOperations.ClearBinding(tab, TabItem.ContentProperty);
                    Items.RemoveAt(i);
                }
            }
            // Moves each child's tab to the child's index, reusing an existing tab or creating
            // one. For example, with children [A, B] and tabs [B, A], A's tab at index 1 is
            // removed and reinserted at 0, after which B's tab is already at 1.
            for (int i = 0; i < _pane.Children.Count; i++)
            {
                LayoutContent content = _pane.Children[i];
                TabItem tab = FindTab(content) ?? CreateTab(content);
                int at = Items.IndexOf(tab);
                if (at != i)
                {
                    if (at >= 0)
                    {
                        Items.RemoveAt(at);
                    }
                    Items.Insert(i, tab);
                }
            }
            _syncing = false;
            // Removing and reinserting tabs can change or clear the selection, so the active
            // document is reselected once the edits are done.
            SelectActive();
        }

        private void SelectActive()
        {
            // When no child is active, or the active one has no tab, the current selection is left
            // unchanged.
            LayoutDocument active = _pane.Children.OfType<LayoutDocument>().FirstOrDefault(d => d.IsActive);
            TabItem tab = active == null ? null : FindTab(active);
            if (tab != null)
            {
                SelectedItem = tab;
            }
        }

        private TabItem FindTab(LayoutContent content)
        {
            // Tag is typed object, so == compares the tag and the content by reference.
            return Items.Cast<TabItem>().FirstOrDefault(t => t.Tag == content);
        }

        private TabItem CreateTab(LayoutContent content)
        {
            TextBlock title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = content });
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(title);
            LayoutDocument document = content as LayoutDocument;
            // Only documents that allow closing get a close button; any other content gets a title
            // alone.
            if (document != null && document.CanClose)
            {
                Button close = new Button { Content = "\u2715", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0) };
                close.SetResourceReference(StyleProperty, ToolBar.ButtonStyleKey);
                close.Click += (s, e) => CloseDocument(document);
                header.Children.Add(close);
            }
            TabItem tab = new TabItem { Header = header, Tag = content };
            tab.SetBinding(TabItem.ContentProperty, new Binding("Content") { Source = content });
            return tab;
        }

        private void CloseDocument(LayoutDocument document)
        {
            if (document.IsCloseConfirm)
            {
                PopupWindow popup = new PopupWindow();
                popup.Owner = Window.GetWindow(this);
                // Requires the Theme_CloseDocumentConfirm resource, a format string whose {0}
                // receives the document title; TryFindResource gives null when the resource is
                // missing.
                string message = string.Format(TryFindResource("Theme_CloseDocumentConfirm").ToString(), document.Title);
                // Any answer but Yes cancels, and the document stays open.
                if (popup.ShowMessage(message, EnumButtonStyle.YESORNO, EnumWndMessageType.QUESTION) != EnumDialogResult.YES)
                {
                    return;
                }
            }
            document.Close();
        }

        private void DocumentPaneControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes bubbling up from controls on a page are not the tabs'.
            if (_syncing || e.OriginalSource != this)
            {
                return;
            }
            TabItem tab = SelectedItem as TabItem;
            // A tab whose Tag is not a LayoutDocument can be selected without activating anything.
            LayoutDocument document = tab == null ? null : tab.Tag as LayoutDocument;
            if (document != null)
            {
                document.IsActive = true;
            }
        }
    }
}
