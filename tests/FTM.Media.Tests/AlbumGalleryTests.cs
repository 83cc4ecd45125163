/*
 * Checks adding a downloaded gallery file: a five-part tuple in Host.State["SelectedMediaFromTV"]
 * gives the local path, and after MediaNewMedia the person's media must hold that file. Its
 * caption must be the file name without extension, and its description the tuple's second part.
 */
using System.Collections.Generic;
using System.IO;
using FTM.Media.Views;
using Xunit;

namespace FTM.Media.Tests
{
    public class AlbumGalleryTests
    {
        [Fact]
        public void GalleryReturnPath_AddsTheDownloadedFileToTheContainer_WithItsNameAsCaption()
        {
            using (var tree = new TestTree())
            {
                var mary = tree.Person("Mary Jones");
                var downloaded = Path.Combine(tree.Folder, "download", "lake-house.jpg");
                Directory.CreateDirectory(Path.GetDirectoryName(downloaded));
                // A copy of an existing portrait, so the downloaded file is a real image.
                File.Copy(Path.Combine(tree.Folder, "media", "emily-portrait.jpg"), downloaded);
                tree.ShowTab(mary);

                TestTree.OnDialog<CopyAndCategorizeView>(v => v.AcceptButton.PerformClick());
                tree.Host.State["SelectedMediaFromTV"] = new List<(string, string, string, string, string)> { ("https://gallery.example/lake-house.jpg", "Album gallery", downloaded, "gallery", "42") };
                tree.Root.Commands["MediaNewMedia"].Execute();

                var added = mary.Media.GetMediaByFileName(downloaded);
                Assert.Equal("lake-house", added.Caption);
                Assert.Equal("Album gallery", added.Description);
            }
        }
    }
}
