/*
 * Links existing media to a person through the Find Media dialog opened from the person's media
 * tab. The dialog handler waits for the dialog's own list to load, picks two media by ID, and
 * accepts. The test then checks both the tab's list and the saved tree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using Xunit;

namespace FTM.Media.Tests
{
    public class LinkMediaTests
    {
        /// <summary>
        /// Every control under the parent, depth first, at any nesting level.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void LinkToExisting_TwoPickedInFindDialog_AreLinkedToThePerson()
        {
            using (var tree = new TestTree())
            {
                var tab = tree.ShowTab(tree.Person("Mary Jones"));
                tab.GetAllMedia = true;
                var list = TestTree.ListOf(tab);
                TestTree.OnDialog(f => All(f).OfType<FindMediaDialog>().Any(), f =>
                {
                    var found = All(f).OfType<MediaListView>().First();
                    // Waits until all four media are loaded and a default selection exists, so
                    // that picking rows does not race the loading.
                    TestTree.Pump(() => found.MediaCollection?.Count == 4 && found.SelectedItems.Count > 0);
                    found.SelectMediaItems(Enumerable.Range(0, 4).Select(i => found.MediaCollection[i]).Where(m => m.ID == 2 || m.ID == 3).ToList());
                    ((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
                });

                list.LinkMedia();

                TestTree.Pump(() => list.MediaCollection.Count == 3);
                // The tab lists IDs 1, 2 and 3 after linking. The reopened person holds IDs 2 and
                // 3.
                Assert.Equal(new[] { 1, 2, 3 }, Enumerable.Range(0, list.MediaCollection.Count).Select(i => (int)list.MediaCollection[i].ID).OrderBy(i => i));
                // Saved explicitly before Reopen, so the reopened tree sees the new links.
                tree.Data.Save();
                var mary = tree.Reopen().People.GetAll().First(p => p.Name.ToString() == "Mary Jones");
                Assert.Equal(new[] { 2, 3 }, mary.Media.GetAll().Select(m => (int)m.ID).OrderBy(i => i));
            }
        }
    }
}
