/*
 * Calls the media business rules, aliased Rules, and the media manager directly, without dialogs.
 * The tests cover looking up a file already in the tree, linking and unlinking, deleting with or
 * without trashing the file, renaming, and category filtering and list order. Changes that must
 * last are checked on a reopened tree after Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TaldaTor.Shared.Interfaces;
using Xunit;
using Rules = FTM.Data.BusinessRules.Media;

namespace FTM.Media.Tests
{
    public class DataLayerTests
    {
        /// <summary>
        /// File names only, sorted, so the assertions do not depend on link order.
        /// </summary>
        private static string[] Files(IEnumerable<IMedia> media) => media.Select(m => Path.GetFileName(m.Filename)).OrderBy(f => f).ToArray();

        /// <summary>
        /// The flag makes the lookup match on file name alone, as the duplicate test shows, so a
        /// bare name is enough.
        /// </summary>
        private static IMedia ByFile(TestTree tree, string name) => tree.Data.Media.GetMediaByFileName(name, true);

        [Fact]
        public void DuplicateDetection_ByFullPathOrByNameOnly_InTheTreeOrOneContainer()
        {
            using (var tree = new TestTree())
            {
                var portrait = Path.Combine(tree.Folder, "media", "emily-portrait.jpg");
                var elsewhere = Path.Combine(tree.Folder, "other", "EMILY-PORTRAIT.JPG");
                // A path that goes through .. still finds the portrait, record 2.
                Assert.Equal(2, (int)tree.Data.Media.GetMediaByFileName(Path.Combine(tree.Folder, "media", "..", "media", "emily-portrait.jpg")).ID);
                // The same name in another folder and in capitals: no match by full path, but with
                // the flag it matches by name, ignoring case.
                Assert.Null(tree.Data.Media.GetMediaByFileName(elsewhere));
                Assert.Equal(2, (int)tree.Data.Media.GetMediaByFileName(elsewhere, true).ID);
                Assert.Single(((FTM.Data.IFtmMediaManager)tree.Data.Media).FindMediaByName("Emily-Portrait.jpg"));
                // A container's lookup sees only its own media: the portrait belongs to one person
                // and not the other.
                Assert.NotNull(tree.Person("Emily Smith").Media.GetMediaByFileName(portrait));
                Assert.Null(tree.Person("Mary Jones").Media.GetMediaByFileName(portrait));
            }
        }

        [Fact]
        public void LinkAndUnlink_ChangeOnlyThatContainer_AndPersistOnSave()
        {
            using (var tree = new TestTree())
            {
                var mary = tree.Person("Mary Jones");
                var emily = tree.Person("Emily Smith");
                var birth = emily.Birth;
                var source = tree.Data.MasterSources.GetAll().Single();
                var story = ByFile(tree, "emily-story.txt");
                var portrait = ByFile(tree, "emily-portrait.jpg");
                // One person appears twice, yet their list below has a single entry, so a repeated
                // link adds nothing.
                foreach (var container in new IMediaContainer[] { mary, birth, source, mary })
                {
                    Rules.Link(container, new[] { story });
                }

                Assert.Equal(new[] { "emily-story.txt" }, Files(mary.Media.GetAll()));
                Assert.Equal(new[] { "emily-story.txt" }, Files(birth.Media.GetAll()));
                // With true, the source also lists the page it already had, and the person's list
                // takes in media reached through her birth fact or the source; that is how the
                // story appears for her.
                Assert.Equal(new[] { "birth-record-page.jpg", "emily-story.txt" }, Files(source.Media.GetAll(true)));
                Assert.Equal(new[] { "birth-record-page.jpg", "emily-portrait.jpg", "emily-story.txt" }, Files(emily.Media.GetAll(true)));
                Assert.Equal(3, emily.Media.GetSortedAssociatedMedia(MediaFileFilter.IncludeAll, true, false).Result.Count);
                // Three references: person, birth fact and source; the repeated link is counted
                // once.
                Assert.Equal(3, tree.Data.Media.GetReferences(story).Count);

                Rules.Unlink(mary, new[] { story });
                // The portrait was the person's photo, so unlinking it also clears Photo.
                Rules.Unlink(emily, new[] { portrait });
                Assert.Empty(mary.Media.GetAll());
                Assert.Single(birth.Media.GetAll());
                Assert.Null(emily.Photo);
                // Unlinking keeps every record; the tree still has four.
                Assert.Equal(4, tree.Data.Media.Count);

                tree.Data.Save();
                var reopened = tree.Reopen();
                var emilyAgain = reopened.People.GetAll().First(p => p.Name.ToString() == "Emily Smith");
                Assert.Equal(new[] { "emily-story.txt" }, Files(emilyAgain.Birth.Media.GetAll()));
                // Without the deep flag the person's own list is empty; the story stays only on
                // her birth fact.
                Assert.Empty(emilyAgain.Media.GetAll());
                Assert.Null(emilyAgain.Photo);
            }
        }

        [Fact]
        public void Delete_RemovesRecordAndEveryLink_AndTrashesTheFileOnlyWhenAsked()
        {
            using (var tree = new TestTree())
            {
                var trash = Path.Combine(tree.Folder, "trash");
                // Points the freedesktop trash at a folder in the test tree, so a trashed file
                // lands under Trash/files there.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", trash);
                var wedding = ByFile(tree, "john-and-mary-wedding.jpg");
                var portrait = ByFile(tree, "emily-portrait.jpg");
                var john = tree.Person("John Smith");
                var marriage = john.Marriage;

                // With the person as container and false for the file, the record and its links to
                // the person and the marriage go, while the file stays on disk.
                var deleted = Rules.Delete(tree.Data, john, new[] { wedding }, null, false, CancellationToken.None, null);
                Assert.Equal(new[] { wedding }, deleted);
                Assert.Empty(john.Media.GetAll(true));
                Assert.Empty(marriage.Media.GetAll());
                Assert.Null(tree.Data.Media.Get(wedding.ID));
                Assert.True(File.Exists(wedding.Filename));

                var steps = new List<string>();
                // With the whole tree as container and true for the file, progress is reported per
                // item as index, count and file name, counting from 1.
                Rules.Delete(tree.Data, tree.Data, new[] { portrait }, null, true, CancellationToken.None, (i, n, name) => steps.Add(i + "/" + n + " " + name));
                Assert.Equal(new[] { "1/1 emily-portrait.jpg" }, steps);
                Assert.False(File.Exists(portrait.Filename));
                Assert.True(File.Exists(Path.Combine(trash, "Trash", "files", "emily-portrait.jpg")));
                // Deleting the portrait also clears the photo of the person who had it.
                Assert.Null(tree.Person("Emily Smith").Photo);
                Assert.Equal(new[] { "birth-record-page.jpg", "emily-story.txt" }, Files(tree.Data.Media.GetAll()));
            }
        }

        [Fact]
        public void Rename_MovesTheFile_OrRepointsToAnExistingOne_AndFailsWhenNothingIsThere()
        {
            using (var tree = new TestTree())
            {
                var story = ByFile(tree, "emily-story.txt");
                var old = story.Filename;
                var moved = Path.Combine(tree.Folder, "stories", "lake.txt");
                // A new path: the file is moved there and the record follows it.
                Assert.True(Rules.Rename(story, moved));
                Assert.Equal(moved, story.Filename);
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(moved));

                var portrait = ByFile(tree, "emily-portrait.jpg");
                var existing = Path.Combine(tree.Folder, "media", "birth-record-page.jpg");
                // The target already exists, so the record is repointed to it and the portrait
                // file stays where it was.
                Assert.True(Rules.Rename(portrait, existing));
                Assert.Equal(existing, portrait.Filename);
                Assert.True(File.Exists(Path.Combine(tree.Folder, "media", "emily-portrait.jpg")));

                File.Delete(moved);
                // With its file gone and nothing at the target, Rename returns false and the
                // record keeps its path.
                Assert.False(Rules.Rename(story, Path.Combine(tree.Folder, "nowhere.txt")));
                Assert.Equal(moved, story.Filename);
            }
        }

        [Fact]
        public void CategoryFilter_IgnoresCase_AndListsKeepCustomOrderThenName()
        {
            using (var tree = new TestTree())
            {
                var manager = (FTM.Data.IFtmMediaManager)tree.Data.Media;
                // The filter returns a predicate; lower-case portraits still matches the portrait,
                // and the story does not carry that category.
                Assert.True(tree.Data.FilterMedia_ByCategory("portraits")(ByFile(tree, "emily-portrait.jpg")));
                Assert.False(tree.Data.FilterMedia_ByCategory("Portraits")(ByFile(tree, "emily-story.txt")));
                Assert.True(tree.Data.IsCategoryUsed(CategoryType.Media, "EVENTS"));
                Assert.Equal(new[] { "emily-portrait.jpg" }, Files(manager.GetSortedAssociatedMediaFilteredByCategory("portraits", MediaFileFilter.IncludeAll).Result.ToEnumerable()));

                // Adding with a new category puts Letters in its alphabetical place, and
                // afterwards no media is left uncategorized.
                var added = Rules.Add(tree.Person("Mary Jones"), new[] { Path.Combine(tree.Folder, "media", "emily-story.txt") }, new[] { "Letters" });
                Assert.Equal(new[] { "Documents", "Events", "Letters", "Portraits", "Stories" }, tree.Data.GetCategories(CategoryType.Media).ToArray());
                Assert.Empty(manager.GetSortedUncategorizedMedia(MediaFileFilter.IncludeAll).Result.ToEnumerable());
                Assert.Equal(added, tree.Person("Mary Jones").Media.GetAll());

                var all = tree.Data.Media.GetSortedAssociatedMedia(MediaFileFilter.IncludeAll, false, true).Result;
                // Ordered by custom order, then by name.
                Assert.Equal(new[] { 3, 2, 4, (int)added[0].ID, 1 }, all.GetOrderedIDs().ToArray());
                ((IOrdered)tree.Data.Media.Get((MediaID)3)).Order = 1;
                // After record 3 gets Order 1 and the list updates, the enumeration puts it behind
                // the other four, while GetOrderedIDs still gives the earlier sequence.
                all.Update().Wait();
                Assert.Equal(new[] { 2, 4, (int)added[0].ID, 1, 3 }, all.ToEnumerable().Select(m => (int)m.ID).ToArray());
                Assert.Equal(new[] { 3, 2, 4, (int)added[0].ID, 1 }, all.GetOrderedIDs().ToArray());
            }
        }
    }
}
