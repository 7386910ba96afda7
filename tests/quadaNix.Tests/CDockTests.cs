/*
 * Checks that a LayoutDocumentPane keeps one current page. Adding a page makes it active, and
 * selecting another page moves activity to it. Removing or clearing pages either passes activity
 * on or leaves no page active.
 */
using quadaNix.Theme.CDock.Layout;
using System.Collections.Generic;
using Xunit;

namespace quadaNix.Tests
{
    public class CDockTests
    {
        [Fact]
        public void AddedPageBecomesCurrentAndSelectingAnotherSwitchesBack()
        {
            var pane = new LayoutDocumentPane();
            var first = new LayoutDocument { Title = "1" };
            var second = new LayoutDocument { Title = "2" };
            var events = new List<string>();
            first.IsActiveChanged += (s, e) => events.Add("1:" + first.IsActive);
            second.IsActiveChanged += (s, e) => events.Add("2:" + second.IsActive);
            object changedBy = null;
            pane.ChildrenCollectionChanged += (s, e) => changedBy = s;

            pane.Children.Add(first);
            pane.Children.Add(second);
            // The second add deactivates the current page before it activates the new one, so the
            // events come in this order. The collection-changed event is raised with the pane as
            // its sender.
            Assert.Equal(new[] { "1:True", "1:False", "2:True" }, events);
            Assert.Same(pane, changedBy);

            // Selecting a page makes it active, which also makes the page that was current
            // inactive.
            first.IsSelected = true;
            Assert.True(first.IsActive);
            Assert.False(second.IsActive);
        }

        [Fact]
        public void RemovingTheCurrentPageActivatesTheOneAtItsPlaceAndClearLeavesNone()
        {
            var pane = new LayoutDocumentPane();
            var a = new LayoutDocument();
            var b = new LayoutDocument();
            var c = new LayoutDocument();
            pane.Children.Add(a);
            pane.Children.Add(b);
            pane.Children.Add(c);
            b.IsActive = true;

            // b was at index 1. After it is removed, c takes that index and becomes active, while
            // a, which is before it, stays inactive.
            pane.Children.Remove(b);
            Assert.False(b.IsActive);
            Assert.False(b.IsVisible);
            Assert.True(c.IsActive);
            Assert.False(a.IsActive);

            // Clearing the pane deactivates the last current page and hides every page.
            pane.Children.Clear();
            Assert.False(c.IsActive);
            Assert.False(a.IsVisible);
        }
    }
}
