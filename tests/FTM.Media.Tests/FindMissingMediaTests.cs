/*
 * Moves media files away from the tree's media folder and runs the Find Missing Media command
 * against the result. The dialog answers are posted with BeginInvoke from the OnDialog handler, so
 * they run from the dialog's message queue while the command is still inside Execute. The tests
 * cover relinking a moved file, a second Finish that stops a run already under way, and the case
 * with nothing missing.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Media.Tests
{
    public class FindMissingMediaTests
    {
        [Fact]
        public void FindMissingMedia_ListsTheMovedFile_AndRelinksItWhereFound()
        {
            using (var tree = new TestTree())
            {
                var moved = Path.Combine(tree.Folder, "moved", "emily-portrait.jpg");
                Directory.CreateDirectory(Path.GetDirectoryName(moved));
                // Moving the file out of "media" is what makes this media count as missing when
                // the tab loads.
                File.Move(Path.Combine(tree.Folder, "media", "emily-portrait.jpg"), moved);
                tree.ShowTab(tree.Data);
                // The list stops asking for the missing file's thumbnail once it has the missing mark.
                var missing = ((IMediaContainer)tree.Data).Media.GetAll(true).First(m => m.Caption == "Emily, school portrait");
                TestTree.Pump(() => missing.Thumbnail != null);
                Assert.NotNull(missing.Thumbnail);

                string[] listed = null;
                // The dialog is found by the RestoreMediaDialog control it hosts. The test records
                // the listed file names, points the first item at the moved file, and finishes
                // with the Link copy type.
                TestTree.OnDialog(f => f.Controls.OfType<RestoreMediaDialog>().Any(), f => f.BeginInvoke((MethodInvoker)(() =>
                {
                    var view = f.Controls.OfType<RestoreMediaDialog>().First();
                    listed = view.ItemCollection.Select(i => i.FileName).ToArray();
                    view.ItemCollection[0].UpdateLocation(moved);
                    view.ItemCollection[0].Selected = true;
                    view.ItemCollection[0].CopyType = MediaCopyType.Link;
                    ((Button)f.Controls.Find("buttonFinish", true)[0]).PerformClick();
                })));
                tree.Root.Commands["MediaFindMissingMedia"].Execute();

                // Only the moved file is listed, so every media still in place is left out of the
                // dialog.
                Assert.Equal(new[] { "emily-portrait.jpg" }, listed);
                var media = ((IMediaContainer)tree.Reopen()).Media.GetAll(true).First(m => m.Caption == "Emily, school portrait");
                // A link keeps the file where it was found, so the reopened record holds the new
                // path.
                Assert.Equal(moved, media.Filename);
            }
        }

        [Fact]
        public void FindMissingMedia_FinishedAgainDuringARun_StopsTheEarlierRun()
        {
            using (var tree = new TestTree())
            {
                var folder = Path.Combine(tree.Folder, "moved");
                Directory.CreateDirectory(folder);
                foreach (var name in new[] { "emily-portrait.jpg", "john-and-mary-wedding.jpg" })
                {
                    File.Move(Path.Combine(tree.Folder, "media", name), Path.Combine(folder, name));
                }
                tree.ShowTab(tree.Data);

                // Counts callbacks from the first run only, because the second run is started with
                // a null callback.
                var relinked = 0;
                TestTree.OnDialog(f => f.Controls.OfType<RestoreMediaDialog>().Any(), f => f.BeginInvoke((MethodInvoker)(() =>
                {
                    foreach (var item in f.Controls.OfType<RestoreMediaDialog>().First().ItemCollection)
                    {
                        item.UpdateLocation(Path.Combine(folder, item.FileName));
                        item.Selected = true;
                        item.CopyType = MediaCopyType.Link;
                    }
                    // Finish pressed again after the first item starts a second run.
                    var presenter = tree.Host.WorkItems.Last().Items.FindByType<RestoreMediaDialogPresenter>().First();
                    // The first callback (relinked goes from 0 to 1) starts a second run from
                    // inside the first. A final count of 1 shows the first run made no callback
                    // for the second file.
                    var run = presenter.UpdateMissingMediaTask((file, progress, label) =>
                    {
                        if (relinked++ == 0)
                        {
                            presenter.UpdateMissingMediaTask(null);
                        }
                    });
                    run.Start();
                    // Waits for the run to finish before pressing Finish, so the dialog closes
                    // only after the run has ended.
                    TestTree.Pump(() => run.IsCompleted);
                    ((Button)f.Controls.Find("buttonFinish", true)[0]).PerformClick();
                })));
                tree.Root.Commands["MediaFindMissingMedia"].Execute();

                Assert.Equal(1, relinked);
            }
        }

        [Fact]
        public void FindMissingMedia_WithNothingMissing_SaysSoAndOpensNoDialog()
        {
            using (var tree = new TestTree())
            {
                tree.ShowTab(tree.Data);
                var told = false;
                // The message box is closed from the handler so that Execute can return.
                TestTree.OnDialog(m => m.GetType().Name == "MessageBoxForm", m => { told = true; m.Close(); });
                tree.Root.Commands["MediaFindMissingMedia"].Execute();

                Assert.True(told);
                // No open form may host a RestoreMediaDialog once the command is done.
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Controls.OfType<RestoreMediaDialog>().Any());
            }
        }
    }
}
