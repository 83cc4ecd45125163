/*
 * Runs the delete and unlink commands as the media tab does. The selection, the container and any
 * options go into Host.State inside a VolatileState scope, and a handler answers DeleteFileDialog
 * where one is expected. The command is then executed from Root.Commands. Each test pumps messages
 * until the tab's list shows the change, then checks records, links and files, some on a reopened
 * tree after Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Media.Tests
{
    public class DeleteUnlinkMediaTests
    {
        /// <summary>
        /// Sorted IDs, so the checks ignore list order.
        /// </summary>
        private static int[] Ids(IEnumerable<IMedia> media) => media.Select(m => (int)m.ID).OrderBy(i => i).ToArray();

        [Fact]
        public void Delete_TwoItemsWithTheirFiles_RemovesRecordsAndLinks_MovesFilesToTrash_AndTheListDropsThem()
        {
            using (var tree = new TestTree())
            {
                var emily = tree.Person("Emily Smith");
                var list = TestTree.ListOf(tree.ShowTab(emily));
                var media = Enumerable.Range(0, list.MediaCollection.Count).Select(i => list.MediaCollection[i]).ToList();
                var home = Path.Combine(tree.Folder, "home");
                // Sends trashed files to a folder inside the test tree; the finally block clears
                // the variable, so later tests get the default trash.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                try
                {
                    // Yes with DeleteFiles set: the records are removed and their files go to the
                    // trash.
                    TestTree.OnDialog<DeleteFileDialog>(d => { d.DeleteFiles = true; d.DialogResult = DialogResult.Yes; });
                    using (new VolatileState(tree.Host.State))
                    {
                        tree.Host.State["SelectedMedia"] = media;
                        tree.Host.State["SelectedMediaContainer"] = emily;
                        tree.Root.Commands["MediaDeleteMedia"].Execute();
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                }

                TestTree.Pump(() => list.MediaCollection.Count == 0);
                Assert.Equal(0, list.MediaCollection.Count);
                // Both of the person's files must be in the trash.
                Assert.Equal(new[] { "birth-record-page.jpg", "emily-portrait.jpg" }, Directory.GetFiles(Path.Combine(home, "Trash", "files")).Select(Path.GetFileName).OrderBy(f => f));
                tree.Data.Save();
                var reopened = tree.Reopen();
                // Only records 1 and 4 remain, and the first citation has lost its media link too.
                Assert.Equal(new[] { 1, 4 }, Ids(reopened.Media.GetAll()));
                Assert.Empty(reopened.Citations.GetAll().First().Media.GetAll());
            }
        }

        [Fact]
        public void Delete_AnsweredNo_RemovesOnlyTheItemWhoseFileIsMissing()
        {
            using (var tree = new TestTree())
            {
                var emily = tree.Person("Emily Smith");
                var list = TestTree.ListOf(tree.ShowTab(emily));
                var media = Enumerable.Range(0, list.MediaCollection.Count).Select(i => list.MediaCollection[i]).ToList();
                // The first item's file is removed beforehand.
                File.Delete(media[0].Filename);

                // Answering No keeps the item whose file exists; the one whose file was already
                // missing must still be removed.
                TestTree.OnDialog<DeleteFileDialog>(d => d.DialogResult = DialogResult.No);
                using (new VolatileState(tree.Host.State))
                {
                    tree.Host.State["SelectedMedia"] = media;
                    tree.Host.State["SelectedMediaContainer"] = emily;
                    tree.Root.Commands["MediaDeleteMedia"].Execute();
                }

                TestTree.Pump(() => list.MediaCollection.Count == 1);
                Assert.Equal(new[] { (int)media[1].ID }, Ids(Enumerable.Range(0, list.MediaCollection.Count).Select(i => list.MediaCollection[i])));
                Assert.Null(tree.Data.Media.Get(media[0].ID));
                Assert.NotNull(tree.Data.Media.Get(media[1].ID));
                Assert.True(File.Exists(media[1].Filename));
            }
        }

        [Fact]
        public void UnlinkAll_PersonAndFactLinks_LeavesTheRecordInTheTree()
        {
            using (var tree = new TestTree())
            {
                var john = tree.Person("John Smith");
                var list = TestTree.ListOf(tree.ShowTab(john));
                var wedding = list.MediaCollection[0];
                var marriage = tree.Data.Facts.Get((FactID)8);
                // Two links to the same picture: one from the person, one from the marriage fact,
                // fact 8, through relationship 1.
                var links = new MediaLinkCollection(2)
                {
                    new MediaLink { Owner = john, Media = wedding },
                    new MediaLink { Owner = tree.Data.Relationships.Get((RelationshipID)1), Fact = marriage, Media = wedding }
                };
                using (new VolatileState(tree.Host.State))
                {
                    tree.Host.State["SelectedMedia"] = new List<IMedia> { wedding };
                    tree.Host.State["MediaLinksCollection"] = links;
                    tree.Host.State["MediaDeleteItems"] = false;
                    tree.Root.Commands["MediaUnlinkAllMedia"].Execute();
                }

                TestTree.Pump(() => list.MediaCollection.Count == 0);
                Assert.Equal(0, list.MediaCollection.Count);
                tree.Data.Save();
                var reopened = tree.Reopen();
                // All four records remain, but neither the person nor fact 8 has media any more.
                Assert.Equal(new[] { 1, 2, 3, 4 }, Ids(reopened.Media.GetAll()));
                Assert.Empty(reopened.People.Get(john.ID).Media.GetAll());
                Assert.Empty(reopened.Facts.Get((FactID)8).Media.GetAll());
            }
        }

        [Fact]
        public void SilentUnlink_AsAfterADrag_RemovesOnlyThatLink()
        {
            using (var tree = new TestTree())
            {
                var emily = tree.Person("Emily Smith");
                var portrait = tree.Data.Media.Get((MediaID)2);
                using (new VolatileState(tree.Host.State))
                {
                    tree.Host.State["SelectedMediaContainer"] = emily;
                    tree.Host.State["SelectedMedia"] = new List<IMedia> { portrait };
                    // No dialog handler is registered here; the command runs with warnings
                    // suppressed.
                    tree.Host.State["MediaSupressWarnings"] = true;
                    tree.Root.Commands["MediaUnlinkMedia"].Execute();
                }

                // Only the portrait link goes: the deep list keeps record 3, and record 2 stays in
                // the tree.
                Assert.Equal(new[] { 3 }, Ids(emily.Media.GetAll(true)));
                Assert.NotNull(tree.Data.Media.Get((MediaID)2));
            }
        }

        [Fact]
        public void Delete_AShownPhotoWithAStory_UnderThePhotosFilter_TheListDropsThePhoto()
        {
            using (var tree = new TestTree())
            {
                var emily = tree.Person("Emily Smith");
                var tab = tree.ShowTab(emily);
                var list = TestTree.ListOf(tab);
                ((ToolStrip)tab.Controls.Find("toolStrip", true)[0]).Items["buttonPhotos"].PerformClick();
                // A condition that never holds pumps messages until the limit, so the Photos
                // filter has applied before the captions are checked.
                TestTree.Pump(() => false, 500);
                Assert.Equal(new[] { "Emily, school portrait" }, BrowseMediaTests.Captions(list));
                TestTree.OnDialog<DeleteFileDialog>(d => { d.DeleteFiles = false; d.DialogResult = DialogResult.Yes; });
                using (new VolatileState(tree.Host.State))
                {
                    // The selection holds the shown portrait and the story, which the Photos
                    // filter does not show.
                    tree.Host.State["SelectedMedia"] = new List<IMedia> { tree.Data.Media.Get((MediaID)2), tree.Data.Media.Get((MediaID)4) };
                    tree.Host.State["SelectedMediaContainer"] = emily;
                    tree.Root.Commands["MediaDeleteMedia"].Execute();
                }

                // The list must drop the portrait even though the selection also held an item it
                // was not showing.
                TestTree.Pump(() => !BrowseMediaTests.Captions(list).Contains("Emily, school portrait"));
                Assert.DoesNotContain("Emily, school portrait", BrowseMediaTests.Captions(list));
            }
        }

        [Fact]
        public void Delete_InTheWholeTreeTab_TheListDropsIt()
        {
            using (var tree = new TestTree())
            {
                // The tab for the whole tree; its first entry is deleted with the tree itself as
                // container.
                var list = TestTree.ListOf(tree.ShowTab(tree.Data));
                var before = list.MediaCollection.Count;
                TestTree.OnDialog<DeleteFileDialog>(d => { d.DeleteFiles = false; d.DialogResult = DialogResult.Yes; });
                using (new VolatileState(tree.Host.State))
                {
                    tree.Host.State["SelectedMedia"] = new List<IMedia> { list.MediaCollection[0] };
                    tree.Host.State["SelectedMediaContainer"] = tree.Data;
                    tree.Root.Commands["MediaDeleteMedia"].Execute();
                }

                TestTree.Pump(() => list.MediaCollection.Count == before - 1);
                Assert.Equal(before - 1, list.MediaCollection.Count);
            }
        }
    }
}
