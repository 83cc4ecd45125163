/*
 * Tests shared helpers: thumbnail creation and the missing mark, file name cleaning and the next
 * free name, and a disk search for moved files. Each test gets its own temporary folder, made in
 * the constructor and removed in Dispose, because xUnit creates a new class instance for each
 * test.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FTM.Shared;
using FTM.Shared.Search;
using Xunit;
using ImageProcessing = FTM.Shared.Controls.ImageProcessing.ImageUtils;

namespace FTM.Media.Tests
{
    public class SharedLibraryTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ftm-shared-" + Guid.NewGuid().ToString("N"));

        public SharedLibraryTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void Thumbnails_ScaleRealImagesAndMarkMissingFiles()
        {
            var photo = Path.Combine(_dir, "photo.png");
            using (var bmp = new Bitmap(640, 320))
            {
                bmp.Save(photo, ImageFormat.Png);
            }
            using (var thumb = ImageProcessing.CreateThumbnail(photo))
            {
                // A 640 by 320 image keeps its 2:1 shape, so the thumbnail is ThumbnailSize wide
                // and half that high.
                Assert.Equal(new Size(ImageProcessing.ThumbnailSize, ImageProcessing.ThumbnailSize / 2), thumb.Size);
                using (var marked = ImageProcessing.MarkAsMissing(thumb))
                {
                    Assert.Equal(thumb.Size, marked.Size);
                    // The missing mark changes the pixel 8 columns in from the right edge at
                    // mid-height, and leaves the size as it was.
                    Assert.NotEqual(((Bitmap)thumb).GetPixel(thumb.Width - 8, thumb.Height / 2), ((Bitmap)marked).GetPixel(thumb.Width - 8, thumb.Height / 2));
                }
            }
            // A file that does not exist gives no thumbnail. Marking null still returns an image.
            Assert.Null(ImageProcessing.CreateThumbnail(Path.Combine(_dir, "gone.jpg")));
            Assert.NotNull(ImageProcessing.MarkAsMissing(null));
        }

        [Fact]
        public void FileNames_AreCleanedAndNextFreeNameIsFound()
        {
            // The slash and the colon each become an underscore.
            Assert.Equal("a_b_c", Utils.CleanFileName("a/b:c"));
            Assert.False(Utils.IsFileNameValid("a/b"));
            Assert.True(Utils.IsFileNameValid("Story 1.ftms"));
            Assert.Equal(Path.Combine(_dir, "Story.ftms"), Utils.FindNextAvailableFileName(_dir, "Story", ".ftms"));
            File.WriteAllText(Path.Combine(_dir, "Story.ftms"), "x");
            // Once "Story.ftms" exists, the next free name is "Story (2).ftms", not "Story (1)".
            Assert.Equal(Path.Combine(_dir, "Story (2).ftms"), Utils.FindNextAvailableFileName(_dir, "Story", ".ftms"));
        }

        [Fact]
        public void DiskSearch_FindsMovedFileAndReportsProgress()
        {
            var moved = Path.Combine(_dir, "deep", "er");
            Directory.CreateDirectory(moved);
            File.WriteAllText(Path.Combine(moved, "lost.jpg"), "x");
            int reports = 0;
            var progress = new SyncProgress(() => reports++);
            // Searches for two names under the folder, two levels deep. The name that is never
            // found is left out of the result, and the task is waited on with Result.
            var found = new SearchFilesService(new[] { _dir }).SearchFiles(new[] { "lost.jpg", "never.jpg" }, progress).Result;
            var info = Assert.Single(found);
            Assert.Equal("lost.jpg", info.SearchFileName);
            Assert.Equal(Path.Combine(moved, "lost.jpg"), info.FindFilePaths.First());
            // One progress report is expected for this search.
            Assert.Equal(1, reports);
        }

        /// <summary>
        /// Runs the report action straight inside Report, so the count is settled before the
        /// assert. A Progress&lt;T&gt; could post it to a synchronization context instead.
        /// </summary>
        private sealed class SyncProgress : IProgress<System.Collections.Generic.IList<FindFileInfo>>
        {
            private readonly Action _onReport;

            public SyncProgress(Action onReport) => _onReport = onReport;

            public void Report(System.Collections.Generic.IList<FindFileInfo> value) => _onReport();
        }
    }
}
