/*
 * Checks two toolbar actions on a person tab set to list media deep. After a move, the sort button
 * must restore the automatic order and store it; switching from Photos back to All Media must list
 * both items again.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FTM.Media.Tests
{
    public class BrowseSortTests
    {
        [Fact]
        public void SortAfterAMove_OnAPersonListedDeep_PutsTheirDeepMediaBackInTheAutomaticOrder()
        {
            using (var tree = new TestTree())
            {
                var tab = tree.ShowTab(tree.Person("Emily Smith"));
                tab.GetAllMedia = true;
                var list = TestTree.ListOf(tab);
                var toolStrip = (ToolStrip)tab.Controls.Find("toolStrip", true)[0];
                list.SelectedItems = new[] { list.MediaCollection[1] };
                toolStrip.Items["forwardButton"].PerformClick();
                Assert.Equal(new[] { "Emily, school portrait", "Birth record of Emily Smith" }, BrowseMediaTests.Captions(list));

                toolStrip.Items["sortButton"].PerformClick();
                // Waits, up to the limit given, for two entries with the birth record first.
                TestTree.Pump(() => list.MediaCollection.Count == 2 && list.MediaCollection[0].Caption.StartsWith("Birth"), 1500);

                Assert.Equal(new[] { "Birth record of Emily Smith", "Emily, school portrait" }, BrowseMediaTests.Captions(list));
                // The reopened tree must hold the sorted order as well, so sorting replaces the
                // stored move.
                var emily = tree.Reopen().People.GetAll().First(p => p.Name.ToString() == "Emily Smith");
                var order = emily.Media.GetSortedAssociatedMedia(TaldaTor.Shared.Interfaces.MediaFileFilter.IncludeAll, true, true).Result;
                Assert.Equal("Birth record of Emily Smith", order[0].Caption);
            }
        }

        [Fact]
        public void AllMediaAfterPhotos_OnAPersonListedDeep_ListsTheirDeepMediaAgain()
        {
            using (var tree = new TestTree())
            {
                var tab = tree.ShowTab(tree.Person("Emily Smith"));
                tab.GetAllMedia = true;
                var list = TestTree.ListOf(tab);
                var toolStrip = (ToolStrip)tab.Controls.Find("toolStrip", true)[0];
                toolStrip.Items["buttonPhotos"].PerformClick();
                toolStrip.Items["buttonAllMedia"].PerformClick();
                // Both entries must come back after the Photos filter narrowed the list.
                TestTree.Pump(() => list.MediaCollection.Count == 2, 1500);

                Assert.Equal(2, list.MediaCollection.Count);
            }
        }
    }
}
