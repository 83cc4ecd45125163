/*
 * Checks two smart-story features on the copied example tree. The first runs the story command and
 * catches the message box it raises, reading its caption and private text by reflection. While the
 * box is open, it notes whether any story dialog exists. After the box is closed, it checks that
 * no story file was written. The second asks the timeline panel for John Smith's family list and
 * checks Emily's relation label.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using FTM.Shared;
using Xunit;

namespace FTM.Media.Tests
{
    public class StoryDialogTests
    {
        [Fact]
        public void LaunchStoryDialog_InTheStarterEdition_ShowsTheRefusal_AndOpensNoStory()
        {
            using (var tree = new TestTree())
            {
                tree.ShowTab(tree.Person("Emily Smith"));
                string caption = null, text = null;
                var storyShown = false;
                // The box's type is matched by name because the test does not reference it
                // directly.
                TestTree.OnDialog(m => m.GetType().Name == "MessageBoxForm", m =>
                {
                    caption = m.Text;
                    // The text comes from a private field, so a renamed field yields null and
                    // fails the next assertion.
                    text = (string)m.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(m);
                    // This check runs while the message box is still open, so it sees any story
                    // dialog opened alongside it.
                    storyShown = Application.OpenForms.Cast<Form>().Any(f => f.Controls.OfType<StoryDialog>().Any());
                    m.Close();
                });

                tree.Root.Commands["LaunchStoryDialog"].Execute();

                Assert.Equal(GlobalStrings.SmartStory, caption);
                Assert.Equal(GlobalStrings.StartStoryFunctionalityUnavailable, text);
                Assert.False(storyShown);
                // Story files end in .ftms, and none may appear in the tree's media folder.
                Assert.Empty(Directory.GetFiles(Path.Combine(tree.Folder, "media"), "*.ftms"));
            }
        }

        [Fact]
        public void Timeline_LabelsADaughterAsDaughter()
        {
            using (var tree = new TestTree())
            {
                tree.Data.CurrentPerson = tree.Person("John Smith").ID;
                var panel = tree.Host.Items.AddNew<InsertTimelinePanel>();
                // The list is built around the current person, John, so Emily's label is relative
                // to him.
                var emily = panel.GetFamilyList().Single(t => t.Person == tree.Person("Emily Smith"));
                Assert.Equal("Daughter", emily.Relation);
            }
        }
    }
}
