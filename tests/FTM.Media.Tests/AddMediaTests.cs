/*
 * Runs the MediaNewMedia command with the chosen file paths in Root.State and the target person in
 * Host.State. A handler registered beforehand fills in the CopyAndCategorizeView dialog. The test
 * then pumps messages until the person's list reaches the expected size, and checks the tree and a
 * reopened copy. One test adds new files together with one already in the tree; the other adds zip
 * albums.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace FTM.Media.Tests
{
    public class AddMediaTests
    {
        /// <summary>
        /// Lists every descendant control depth first, each one before its own children; the parent
        /// itself is not included.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void DroppedFiles_AreAddedToThePerson_TheDuplicateOnlyLinked_CategoriesKept()
        {
            // Kept so the setting can be put back once the command has run.
            var copyDefault = FTM.Shared.Settings.Default.CopyMediaFilesDefault;
            using (var tree = new TestTree())
            {
                var john = tree.Person("John Smith");
                var list = TestTree.ListOf(tree.ShowTab(john));
                // A folder outside the tree's media folder; the category check later picks out the
                // two new files by this path prefix.
                var outside = Directory.CreateDirectory(Path.Combine(tree.Folder, "camera")).FullName;
                var beach = Path.Combine(outside, "beach.jpg");
                using (var bitmap = new Bitmap(8, 8))
                {
                    // Saves an 8 by 8 bitmap as JPEG, so the picture is a real image file.
                    bitmap.Save(beach, ImageFormat.Jpeg);
                }
                var letter = Path.Combine(outside, "letter.txt");
                File.WriteAllText(letter, "Dear all");
                // A file already in the tree, selected again: it is expected to be linked to the
                // person once more, not added a second time, and to keep its own categories.
                var portrait = tree.Data.Media.GetMediaByFileName(Path.Combine(tree.Folder, "media", "emily-portrait.jpg"));
                // With the portrait only linked, the tree should gain two records: the picture and
                // the letter.
                var count = tree.Data.Media.Count;

                TestTree.OnDialog<CopyAndCategorizeView>(view =>
                {
                    ((RadioButton)view.Controls.Find("radioButtonLink", true)[0]).Checked = true;
                    // In the category panel the handler ticks Events, types Reunion into the first
                    // text box and clicks the first button. Both new files must then carry Events
                    // and Reunion, in that order, and the reopened tree must list Reunion.
                    var categories = view.Controls.Find("categoryListView", true)[0];
                    All(categories).OfType<ListView>().First().Items.Cast<ListViewItem>().First(i => i.Text == "Events").Checked = true;
                    All(categories).OfType<TextBox>().First().Text = "Reunion";
                    All(categories).OfType<Button>().First().PerformClick();
                    ((Button)view.Controls.Find("buttonOK", true)[0]).PerformClick();
                });
                tree.Root.State["SelectedMediaFiles"] = new[] { beach, letter, portrait.Filename };
                tree.Host.State["SelectedMediaContainer"] = john;
                tree.Host.Commands["MediaNewMedia"].Execute();
                // Four entries: the wedding picture the person already had plus the three selected
                // files.
                TestTree.Pump(() => list.MediaCollection.Count == 4);
                FTM.Shared.Settings.Default.CopyMediaFilesDefault = copyDefault;

                Assert.Equal(count + 2, tree.Data.Media.Count);
                var reopened = tree.Reopen();
                var linked = reopened.People.Get(john.ID).Media.GetAll();
                Assert.Equal(4, list.MediaCollection.Count);
                Assert.Equal(new[] { "beach.jpg", "emily-portrait.jpg", "john-and-mary-wedding.jpg", "letter.txt" }, linked.Select(m => Path.GetFileName(m.Filename)).OrderBy(n => n));
                Assert.All(linked.Where(m => m.Filename.StartsWith(outside)), m => Assert.Equal(new[] { "Events", "Reunion" }, m.Categories));
                Assert.Equal(portrait.Categories, linked.First(m => m.ID == portrait.ID).Categories);
                Assert.Contains("Reunion", reopened.GetCategories());
            }
        }

        [Fact]
        public void TwoAlbumsSideBySide_EachStoryIsAddedOnce()
        {
            using (var tree = new TestTree())
            {
                var john = tree.Person("John Smith");
                var list = TestTree.ListOf(tree.ShowTab(john));
                var albums = new List<string>();
                // Each album is a folder holding one .tap file, zipped without subfolders into a
                // sibling .zip; only the zip paths are selected.
                foreach (var name in new[] { "lake", "beach" })
                {
                    var story = Directory.CreateDirectory(Path.Combine(tree.Folder, "albums", name)).FullName;
                    File.WriteAllText(Path.Combine(story, name + ".tap"), name);
                    albums.Add(story + ".zip");
                    new FastZip().CreateZip(story + ".zip", story, false, null);
                }
                var count = tree.Data.Media.Count;

                TestTree.OnDialog<CopyAndCategorizeView>(view => ((Button)view.Controls.Find("buttonOK", true)[0]).PerformClick());
                tree.Root.State["SelectedMediaFiles"] = albums;
                tree.Host.State["SelectedMediaContainer"] = john;
                tree.Host.Commands["MediaNewMedia"].Execute();
                TestTree.Pump(() => list.MediaCollection.Count == 3);

                // The records after the earlier count must be the two .tap files, one each, and
                // not the archives.
                Assert.Equal(new[] { "beach.tap", "lake.tap" }, tree.Data.Media.GetAll().Skip(count).Select(m => Path.GetFileName(m.Filename)).OrderBy(n => n));
            }
        }
    }
}
