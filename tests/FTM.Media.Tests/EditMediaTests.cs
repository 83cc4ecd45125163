/*
 * Drives two media edit commands through the media list of a test tree and checks both the
 * in-memory media and the tree after reopening. Each test picks rows with Select, copies the
 * list's selection into the host's "SelectedMedia" state, and then runs a root command by name, so
 * the state must be set before Execute.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views.Internal;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Media.Tests
{
    public class EditMediaTests
    {
        // Selects the media with these captions in the grid, as a user's clicks would.
        private static IMedia[] Select(Views.MediaListView list, params string[] captions)
        {
            // Reaches the list's private "_mediaControl" grid by reflection, since selection is
            // made on its cells. A row is picked when any of its cells is selected.
            var grid = (MediaListViewCore)typeof(Views.MediaListView).GetField("_mediaControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
            grid.ClearSelection();
            foreach (var cell in grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()))
            {
                // Cells whose value is not a MediaItem, or whose media is null, are deselected.
                cell.Selected = cell.Value is MediaItem item && captions.Contains(item.Media?.Caption);
            }
            return list.SelectedItems.ToArray();
        }

        [Fact]
        public void RenameFile_MovesTheFile_AndTheTreeKeepsTheNewName()
        {
            using (var tree = new TestTree())
            {
                var list = TestTree.ListOf(tree.ShowTab(tree.Data));
                var portrait = Select(list, "Emily, school portrait").Single();
                var oldName = portrait.Filename;
                // The handler is registered before the command runs. It types the new base name
                // into the dialog's only TextBox and accepts.
                TestTree.OnDialog<RenameFileDialog>(dialog =>
                {
                    dialog.Controls.OfType<TextBox>().Single().Text = "emily-school";
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                tree.Host.State["SelectedMedia"] = list.SelectedItems;
                tree.Root.Commands["MediaRenameFile"].Execute();

                // The expected path keeps the old folder and adds ".jpg" to the typed name.
                var newName = Path.Combine(Path.GetDirectoryName(oldName), "emily-school.jpg");
                Assert.Equal(newName, portrait.Filename);
                Assert.True(File.Exists(newName) && !File.Exists(oldName));
                Assert.Equal(newName, tree.Reopen().Media.GetAll().Single(m => m.Caption == "Emily, school portrait").Filename);
            }
        }

        [Fact]
        public void MarkPrivate_MakesAllPrivateUnlessAllAre_AndTheTreeKeepsIt()
        {
            using (var tree = new TestTree())
            {
                var list = TestTree.ListOf(tree.ShowTab(tree.Data));
                var both = Select(list, "Emily, school portrait", "Birth record of Emily Smith");
                // Marking only the first item private leaves the selection mixed, which is the
                // case where the command makes every item private.
                both[0].IsPrivate = true;

                tree.Host.State["SelectedMedia"] = list.SelectedItems;
                tree.Root.Commands["MediaPrivatizeMedia"].Execute();
                // Counting across the whole reopened tree expects these two to be its only private
                // media.
                Assert.Equal(2, tree.Reopen().Media.GetAll().Count(m => m.IsPrivate));

                // With both items now private, the same command clears the flag on both.
                tree.Root.Commands["MediaPrivatizeMedia"].Execute();
                Assert.DoesNotContain(both, m => m.IsPrivate);
            }
        }
    }
}
