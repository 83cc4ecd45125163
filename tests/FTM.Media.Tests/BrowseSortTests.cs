using System.Windows.Forms;
using Xunit;

namespace FTM.Media.Tests
{
    public class BrowseSortTests
    {
        [Fact]
        public void Sort_OnAPersonListedDeep_KeepsTheirDeepMedia()
        {
            using (var tree = new TestTree())
            {
                var tab = tree.ShowTab(tree.Person("Emily Smith"));
                tab.GetAllMedia = true;
                var list = TestTree.ListOf(tab);
                list.SelectedItems = new[] { list.MediaCollection[1] };
                ((ToolStrip)tab.Controls.Find("toolStrip", true)[0]).Items["sortButton"].PerformClick();
                TestTree.Pump(() => list.MediaCollection.Count != 2, 1500);

                Assert.Equal(2, list.MediaCollection.Count);
            }
        }
    }
}
