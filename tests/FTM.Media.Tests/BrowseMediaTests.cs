/*
 * Exercises browsing in the media tab: a person's list order and a move that must survive
 * reopening, the program-wide selection after a simulated tile click, and the Find Media dialog
 * selecting the saved list entry. Window-system events are raised by calling the forms' non-public
 * handlers through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Media.Views;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Media.Tests
{
    public class BrowseMediaTests
    {
        /// <summary>
        /// Reads captions by index in the list's current order; the sort and delete tests use it
        /// too.
        /// </summary>
        internal static string[] Captions(Views.MediaListView list) =>
            Enumerable.Range(0, list.MediaCollection.Count).Select(i => list.MediaCollection[i].Caption).ToArray();

        [Fact]
        public void PersonTab_ListsTheirMediaDeep_AndKeepsAMoveAfterReopening()
        {
            using (var tree = new TestTree())
            {
                var tab = tree.ShowTab(tree.Person("Emily Smith"));
                var list = TestTree.ListOf(tab);
                Assert.Equal(new[] { "Birth record of Emily Smith", "Emily, school portrait" }, Captions(list));

                // Selecting the second entry and pressing forward is expected to swap the two.
                list.SelectedItems = new[] { list.MediaCollection[1] };
                ((ToolStrip)tab.Controls.Find("toolStrip", true)[0]).Items["forwardButton"].PerformClick();
                Assert.Equal(new[] { "Emily, school portrait", "Birth record of Emily Smith" }, Captions(list));

                var reopened = tree.Reopen();
                var emily = reopened.People.GetAll().First(p => p.Name.ToString() == "Emily Smith");
                // The order is read from a reopened tree, so the move must have been stored, not
                // only shown.
                var order = emily.Media.GetSortedAssociatedMedia(TaldaTor.Shared.Interfaces.MediaFileFilter.IncludeAll, true, true).Result;
                Assert.Equal("Emily, school portrait", order[0].Caption);
            }
        }

        // What the window system does on activation and a click.
        private static void Invoke(object target, Type type, string method, EventArgs args) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { args });

        [Fact]
        public void ChoosingATile_AfterADialogWasClosed_IsTheProgramsSelectedMedia()
        {
            using (var tree = new TestTree())
            {
                var shell = tree.Root.Items.AddNew<ShellForm>();
                shell.Show();
                var list = TestTree.ListOf(shell.Controls.OfType<Views.MediaTabView>().Single());
                // Waits until the tab has loaded media, so the tile clicked later exists.
                TestTree.Pump(() => list.MediaCollection?.Count > 0);
                // From here on, any form other than the shell is closed as soon as it opens.
                TestTree.OnDialog(f => f != shell, f => f.Close());
                list.LinkMedia();
                Invoke(shell, typeof(Form), "OnActivated", EventArgs.Empty);

                // A click on the second tile.
                var grid = (Control)typeof(Views.MediaListView).GetField("_mediaControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                grid.Focus();
                // Column 1 of row 0 is the second tile, as the grid lays tiles out along a row;
                // the click lands five pixels inside its corner.
                var cell = ((DataGridView)grid).GetCellDisplayRectangle(1, 0, false);
                Invoke(grid, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0));
                // The click must leave exactly that tile's media in Root.State["SelectedMedia"],
                // even after another form was closed and the shell activated again.
                Assert.Equal(new[] { list.MediaCollection[1] }, (IList<IMedia>)tree.Root.State["SelectedMedia"]);
            }
        }

        [Fact]
        public void FindMedia_Reopened_SelectsTheSavedListEntry()
        {
            using (var tree = new TestTree())
            {
                tree.ShowTab(tree.Data);
                tree.Root.State["MediaViewByObject"] = (int)MediaListFilterType.MediaCategory;
                tree.Root.State["SelectedCategories"] = 2;
                // Stays null if the dialog never appears, which makes the assertion fail.
                int[] selected = null;
                TestTree.OnDialog(f => f.Controls.OfType<FindMediaDialog>().Any(), f =>
                {
                    var list = (ListView)f.Controls.Find("lstLists", true)[0];
                    // The condition is never true, so messages are pumped until the limit given,
                    // letting the list fill and select before its indices are read.
                    TestTree.Pump(() => false, 1500);
                    selected = list.SelectedIndices.Cast<int>().ToArray();
                    f.Close();
                });
                tree.Root.Commands["MediaFindMedia"].Execute();
                // Index 2 matches the SelectedCategories value put in state before the command.
                Assert.Equal(new[] { 2 }, selected);
            }
        }
    }
}
