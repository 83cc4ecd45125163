/*
 * Checks edits made from the media details area: the watermark choice saved through the viewer
 * presenter, a transcript written into a zipped tap file and then undone, and a person's profile
 * picture crop.
 */
using System.IO;
using System.Linq;
using System.Windows;
using FTM.Data;
using FTM.Data.AlbumWalk;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Person;
using FTM.Media.Views;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.Shared.Controls.WatermarkMediaPanel;
using ICSharpCode.SharpZipLib.Zip;
using TaldaTor.Shared;
using Xunit;

namespace FTM.Media.Tests
{
    public class MediaDetailsTests
    {
        [Fact]
        public void DetailsOk_GivesTheTreesWatermarkOnlyWhenTheBoxIsTicked()
        {
            using (var tree = new TestTree())
            {
                var portrait = tree.Data.Media.GetAll().First(m => m.Caption == "Emily, school portrait");
                // The panel is built on the tree's own watermark manager, so its selected name
                // belongs to this tree.
                var panel = new WatermarkMediaPanelVm(tree.Data.NextDB.DbWatermarkManager, tree.Host, true);
                var details = new MediaViewerDialogPresenter { WorkItem = tree.Host, DataService = tree.Data, Media = portrait };

                // Passing the panel's selected watermark name gives the media watermark id 1.
                // Passing null in the next call removes it, which the reopened tree must show.
                details.UpdateMedia(portrait.Caption, portrait.Description, portrait.Date, false, panel.SelectedWatermarkName, false, null);
                Assert.Equal(1, portrait.WatermarkId);

                details.UpdateMedia(portrait.Caption, portrait.Description, portrait.Date, false, null, false, null);
                Assert.Null(tree.Reopen().Media.Get(portrait.ID).WatermarkId);
            }
        }

        [Fact]
        public void SpotTranscript_IsWrittenToTheTapFile_AndUndone()
        {
            using (var tree = new TestTree())
            {
                var story = Directory.CreateDirectory(Path.Combine(tree.Folder, "walk")).FullName;
                File.Copy(Path.Combine(tree.Folder, "media", "emily-portrait.jpg"), Path.Combine(story, "photo.jpg"));
                // A story with one spot, "s1", whose citation text is "At the lake".
                File.WriteAllText(Path.Combine(story, "story.json"), "{ \"Spots\": [ { \"Id\": \"s1\", \"CitationText\": \"At the lake\" } ] }");
                var portrait = tree.Data.Media.GetAll().First(m => m.Caption == "Emily, school portrait");
                portrait.Filename = Path.Combine(tree.Folder, "media", "walk.tap");
                // Zips the story folder (non-recursive) into the tap file that the media now
                // points to.
                new FastZip().CreateZip(portrait.Filename, story, false, null);
                var pool = tree.Root.Services.Get<IAlbumWalkTapFilePool>();
                Assert.Equal("At the lake", AlbumWalkUndoHelper.FindSpotMetadata(pool, portrait, "s1").CitationText);

                // Writes the new text and registers the change for undo.
                AlbumWalkUndoHelper.ApplyAndRegisterTranscriptChange(pool, portrait, "s1", "At the lake house");
                // The pooled entry for this media is disposed between the write and each read that
                // follows.
                pool[portrait].Dispose();
                Assert.Equal("At the lake house", AlbumWalkUndoHelper.FindSpotMetadata(pool, portrait, "s1").CitationText);

                // The undo must put the old text back into the tap file.
                new FTM.Shared.Commands.CommandManager().Undo();
                pool[portrait].Dispose();
                Assert.Equal("At the lake", AlbumWalkUndoHelper.FindSpotMetadata(pool, portrait, "s1").CitationText);
            }
        }

        [Fact]
        public void ProfilePictureCrop_IsKeptInTheTree()
        {
            using (var tree = new TestTree())
            {
                var emily = (TreePerson)tree.Person("Emily Smith");
                // The crop is made inside a set-photo command scope, which is disposed when the
                // block ends.
                using (PersonCommandCreator.Create<CommandSetPhoto>(emily.ToString(), emily.ID))
                {
                    emily.UpdateCroppedMedia(emily.Photo, new CropRect(new Rect(10, 20, 30, 40), new Size(100, 80), "abc"));
                }

                var crop = (CropRect)((TreePerson)tree.Reopen().People.Get(emily.ID)).GetCroppedMedia().CropShape;
                // All three crop parts must come back from the reopened tree: the rectangle, the
                // image size and the file hash.
                Assert.Equal((new Rect(10, 20, 30, 40), new Size(100, 80), "abc"), (crop.Rect, crop.ImageSize, crop.OriginalFileHash));
            }
        }
    }
}
