using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FTM.Media.Tests
{
    public class PrintMediaTests
    {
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
                Environment.SetEnvironmentVariable("CUPS_SERVER", server);
            }
        }
    }
}
