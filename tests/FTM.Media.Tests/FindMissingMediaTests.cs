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
                File.Move(Path.Combine(tree.Folder, "media", "emily-portrait.jpg"), moved);
                tree.ShowTab(tree.Data);

                string[] listed = null;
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

                Assert.Equal(new[] { "emily-portrait.jpg" }, listed);
                var media = ((IMediaContainer)tree.Reopen()).Media.GetAll(true).First(m => m.Caption == "Emily, school portrait");
                Assert.Equal(moved, media.Filename);
            }
        }

        [Fact]
        public void FindMissingMedia_WithNothingMissing_SaysSoAndOpensNoDialog()
        {
            using (var tree = new TestTree())
            {
                tree.ShowTab(tree.Data);
                var told = false;
                TestTree.OnDialog(m => m.GetType().Name == "MessageBoxForm", m => { told = true; m.Close(); });
                tree.Root.Commands["MediaFindMissingMedia"].Execute();

                Assert.True(told);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Controls.OfType<RestoreMediaDialog>().Any());
            }
        }
    }
}
