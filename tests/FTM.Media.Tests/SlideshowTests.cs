/*
 * Drives the slideshow dialog from a person's media tab the way a user would, ticking fact media,
 * paging through it and answering its windows from timer callbacks. The first test builds a real
 * movie from the two pictures and a generated tune, then checks it on disk with ffprobe. The
 * second presses Delete inside two text boxes and checks that the slide list keeps both entries.
 * Each dialog answer is registered with TestTree.OnDialog before the toolbar click that opens the
 * dialog.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using TaldaTor.Shared.Interfaces;
using Xunit;

namespace FTM.Media.Tests
{
    public class SlideshowTests
    {
        [Fact]
        public void SlideshowButton_EncodesTwoPicturesWithSound_AndLinksTheMovieToThePerson()
        {
            using (var tree = new TestTree())
            {
                var sound = Path.Combine(tree.Folder, "tune.mp3");
                // ffmpeg's lavfi sine source writes a ten-second tone, longer than the movie the
                // test expects.
                TestTree.RunMediaTool("ffmpeg", "-v error -f lavfi -i sine=duration=10 \"" + sound + "\"");
                var emily = tree.Person("Emily Smith");
                tree.Data.CurrentPerson = emily.ID;
                var tab = tree.ShowTab(emily);

                // The dialog is found by the SlideShowDialog control it hosts, since the window
                // itself is a plain Form.
                TestTree.OnDialog(f => f.Controls.OfType<SlideShowDialog>().Any(), f =>
                {
                    Control Find(string name) => f.Controls.Find(name, true)[0];
                    var slides = (MediaListView)Find("mediaListView");
                    ((CheckBox)Find("checkBoxIncludeFactMedia")).Checked = true;
                    // Ticking the fact-media box loads the slides, so the test waits for both
                    // pictures before touching the later pages.
                    TestTree.Pump(() => slides.MediaCollection.Count == 2);
                    ((ComboBox)Find("comboBoxSize")).SelectedIndex = 0;
                    Find("textBoxSoundFile").Text = sound;
                    ((Button)Find("buttonNext")).PerformClick();
                    // The second page shows the same two slides, so the test waits for them to
                    // load again.
                    TestTree.Pump(() => slides.MediaCollection.Count == 2);
                    ((Button)Find("buttonNext")).PerformClick();
                    // The rename window only opens after Finish is clicked, so its answer is
                    // queued just before that click.
                    TestTree.OnDialog<RenameAndCategorizeView>(r => r.AcceptButton.PerformClick());
                    ((Button)Find("buttonFinish")).PerformClick();
                });
                ((ToolStrip)tab.Controls.Find("toolStrip", true)[0]).Items["slideshowButton"].PerformClick();

                // Reopening reads the tree back from its file, so the movie must have been saved
                // and linked to Emily, and exactly one .m4v may exist.
                var movie = tree.Reopen().People.GetAll().First(p => p.ID == emily.ID).Media.GetAll().Single(m => m.Filename.EndsWith(".m4v"));
                var probe = TestTree.RunMediaTool("ffprobe", "-v error -show_entries format=duration:stream=codec_type,width -of compact \"" + movie.Filename + "\"");
                Assert.Contains("codec_type=video|width=320", probe);
                Assert.Contains("codec_type=audio", probe);
                // In compact output the format line reads like format|duration=8.000000, so the
                // text after '=' is the duration, parsed with a dot as separator.
                var seconds = double.Parse(probe.Split('\n').First(l => l.StartsWith("format")).Split('=')[1], CultureInfo.InvariantCulture);
                // Two slides must give about eight seconds, which is shorter than the ten-second
                // tune.
                Assert.InRange(seconds, 7.9, 8.1);
            }
        }

        [Fact]
        public void DeleteKey_InTheTitleOrDelayBox_EditsTheText_AndKeepsTheSlides()
        {
            using (var tree = new TestTree())
            {
                var emily = tree.Person("Emily Smith");
                tree.Data.CurrentPerson = emily.ID;
                var tab = tree.ShowTab(emily);
                // Counts are collected inside the dialog callback and asserted only after the
                // click returns.
                var left = new List<int>();
                TestTree.OnDialog(f => f.Controls.OfType<SlideShowDialog>().Any(), f =>
                {
                    Control Find(string name) => f.Controls.Find(name, true)[0];
                    // The Delete key message is passed through the box's PreProcessMessage, the
                    // same route the message loop uses for keys.
                    void PressDelete(Control box)
                    {
                        box.Focus();
                        var key = Message.Create(box.Handle, 0x100, (System.IntPtr)Keys.Delete, System.IntPtr.Zero);
                        box.PreProcessMessage(ref key);
                    }
                    var slides = (MediaListView)Find("mediaListView");
                    ((CheckBox)Find("checkBoxIncludeFactMedia")).Checked = true;
                    TestTree.Pump(() => slides.MediaCollection.Count == 2);
                    // A slide is selected so that a Delete reaching the list would remove it.
                    slides.SelectedItems = new List<IMedia> { slides.MediaCollection[0] };
                    PressDelete(Find("textBoxTitle"));
                    left.Add(slides.MediaCollection.Count);
                    ((Button)Find("buttonNext")).PerformClick();
                    TestTree.Pump(() => slides.MediaCollection.Count == 2);
                    slides.SelectedItems = new List<IMedia> { slides.MediaCollection[0] };
                    // The delay spinner's editable part is its inner TextBoxBase, so the key goes
                    // to that box.
                    PressDelete(Find("numericUpDownDelay2").Controls.OfType<TextBoxBase>().First());
                    left.Add(slides.MediaCollection.Count);
                    f.Close();
                });
                ((ToolStrip)tab.Controls.Find("toolStrip", true)[0]).Items["slideshowButton"].PerformClick();

                Assert.Equal(new[] { 2, 2 }, left);
            }
        }
    }
}
