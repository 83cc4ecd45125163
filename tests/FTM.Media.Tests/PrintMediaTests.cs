/*
 * Checks printing from the media list. Image printing goes through the printer dialog and ends in
 * the printer error message. Text printing calls the private page handler directly on a bitmap, to
 * check that one page stops its text above the bottom of the paper. Both tests change process-wide
 * settings and put them back in finally blocks.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FTM.Media.Controllers;
using FTM.Shared;
using Xunit;

namespace FTM.Media.Tests
{
    public class PrintMediaTests
    {
        /// <summary>
        /// Reads a message box form's private "msgbox_text" field. The result is null if the field
        /// does not exist.
        /// </summary>
        private static string MessageText(Form form) => (string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(form);

        [Fact]
        public void PrintImage_AsksForThePrinter_ThenReportsThePrinterError()
        {
            // No print server, so the result is the same on every machine: the printer is the device.
            var server = Environment.GetEnvironmentVariable("CUPS_SERVER");
            Environment.SetEnvironmentVariable("CUPS_SERVER", "/nonexistent/cups.sock");
            try
            {
                using (var tree = new TestTree())
                {
                    var list = TestTree.ListOf(tree.ShowTab(tree.Data));
                    var portrait = Enumerable.Range(0, list.MediaCollection.Count).Select(i => list.MediaCollection[i]).First(m => m.Caption == "Emily, school portrait");
                    list.SelectedItems = new[] { portrait };

                    var asked = false;
                    string error = null;
                    // Once the printer dialog is accepted, the nested handler catches the error
                    // message box that follows and closes it.
                    TestTree.OnDialog(f => f.AcceptButton != null && f.GetType().Name == "DialogForm", f =>
                    {
                        asked = true;
                        TestTree.OnDialog(m => m.GetType().Name == "MessageBoxForm", m => { error = MessageText(m); m.Close(); });
                        ((Button)f.AcceptButton).PerformClick();
                    });
                    tree.Host.State["SelectedMedia"] = list.SelectedItems;
                    tree.Root.Commands["MediaPrintMedia"].Execute();

                    Assert.True(asked);
                    Assert.StartsWith("Failed to print the document:", error);
                }
            }
            finally
            {
                // Restores the earlier value. When it was null, the variable is removed.
                Environment.SetEnvironmentVariable("CUPS_SERVER", server);
            }
        }

        [Fact]
        public void PrintText_APageDrawsOnThePaperAllTheTextItTakes()
        {
            // The paper as this platform's printer graphics has it: A4 at 72 dots an inch, a dot to the page unit.
            var paper = new Bitmap(595, 842);
            paper.SetResolution(72, 72);
            var mainForm = FTMApplicationContext.Instance.MainForm;
            // Puts a fresh main form in place for the controller and restores the old one in the
            // finally block.
            FTMApplicationContext.Instance.MainForm = new Form();
            try
            {
                using (var graphics = Graphics.FromImage(paper))
                {
                    graphics.Clear(Color.White);
                    var controller = new PrintMediaController();
                    var text = typeof(PrintMediaController).GetField("printText", BindingFlags.NonPublic | BindingFlags.Instance);
                    // 180 lines joined with CRLF, more text than fits on one page.
                    text.SetValue(controller, string.Join("\r\n", Enumerable.Range(1, 180).Select(i => "Line " + i)));
                    // Bounds are in hundredths of an inch: an A4 page of 827 by 1169 with one-inch
                    // margins, 100 plus 627 plus 100 across and 100 plus 969 plus 100 down.
                    var page = new PrintPageEventArgs(graphics, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), null);
                    // Calls the private page handler with a null sender, the same way the print
                    // document would raise it.
                    typeof(PrintMediaController).GetMethod("document_PrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, new object[] { null, page });

                    Assert.True(page.HasMorePages);
                    // Scans from the bottom row upward for the first row with a dark pixel, where
                    // red is below 128.
                    var lowestInk = Enumerable.Range(0, paper.Height).Reverse().First(y => Enumerable.Range(0, paper.Width).Any(x => paper.GetPixel(x, y).R < 128));
                    // 36 dots is half an inch at 72 dots per inch. The lowest text must stay above
                    // that band at the bottom of the paper.
                    Assert.True(lowestInk < paper.Height - 36, "The page's text runs off the paper at row " + lowestInk);
                }
            }
            finally
            {
                FTMApplicationContext.Instance.MainForm.Dispose();
                FTMApplicationContext.Instance.MainForm = mainForm;
                paper.Dispose();
            }
        }
    }
}
