using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FTM.Media.Tests
{
    public class BrowseMediaTests
    {
        private static string[] Captions(Views.MediaListView list) =>
            Enumerable.Range(0, list.MediaCollection.Count).Select(i => list.MediaCollection[i].Caption).ToArray();

        [Fact]
        public void PersonTab_ListsTheirMediaDeep_AndKeepsAMoveAfterReopening()
        {
            using (var tree = new TestTree())
            {
                var tab = tree.ShowTab(tree.Person("Emily Smith"));
                var list = TestTree.ListOf(tab);
                Assert.Equal(new[] { "Birth record of Emily Smith", "Emily, school portrait" }, Captions(list));

                list.SelectedItems = new[] { list.MediaCollection[1] };
                ((ToolStrip)tab.Controls.Find("toolStrip", true)[0]).Items["forwardButton"].PerformClick();
                Assert.Equal(new[] { "Emily, school portrait", "Birth record of Emily Smith" }, Captions(list));

                var reopened = tree.Reopen();
                var emily = reopened.People.GetAll().First(p => p.Name.ToString() == "Emily Smith");
                var order = emily.Media.GetSortedAssociatedMedia(TaldaTor.Shared.Interfaces.MediaFileFilter.IncludeAll, true, true).Result;
                Assert.Equal("Emily, school portrait", order[0].Caption);
            }
        }
    }
}
