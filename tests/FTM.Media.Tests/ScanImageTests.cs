/*
 * Runs scanning from John Smith's media tab, using an environment setting that tells the TWAIN
 * scanner which image file to return, or none. A scan is followed by the rename and categorize
 * dialog, and the tests check the saved file, its category and the person's link. They also check
 * that a second scan is refused while one is running and that a missing device adds nothing. A
 * last test renames two files at once to a name containing a dot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using FTM.Media.Views.ScanMedia;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;
using Xunit;

namespace FTM.Media.Tests
{
    public class ScanImageTests
    {
        /// <summary>
        /// Reads the private "msgbox_text" field of a message box form, or returns null if it is
        /// absent.
        /// </summary>
        private static string MessageText(Form form) => (string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(form);

        /// <summary>
        /// Sets the scanner image setting to the page path (null means no scanner), opens the
        /// person's media tab, and makes the list's form the application's main form. Both changes
        /// are undone after the run, even if it fails.
        /// </summary>
        private static void Scan(string page, Action<TestTree, MediaListView> run)
        {
            var setting = Environment.GetEnvironmentVariable(WIALib.TwainScanner.ImageSetting);
            Environment.SetEnvironmentVariable(WIALib.TwainScanner.ImageSetting, page);
            try
            {
                using (var tree = new TestTree())
                {
                    var list = TestTree.ListOf(tree.ShowTab(tree.Person("John Smith")));
                    FTMApplicationContext.Instance.MainForm = list.FindForm();
                    run(tree, list);
                }
            }
            finally
            {
                FTMApplicationContext.Instance.MainForm = null;
                Environment.SetEnvironmentVariable(WIALib.TwainScanner.ImageSetting, setting);
            }
        }

        [Fact]
        public void Scan_NamesAndFilesThePage_LinksItToThePerson_AndRefusesASecondScanMeanwhile()
        {
            var page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", "media", "birth-record-page.jpg");
            Scan(page, (tree, list) =>
            {
                var dialogs = 0;
                bool? refused = null;
                // A WinForms timer fires on the UI thread while the scan is pumping messages. 300
                // ms is meant to land during the first scan.
                var during = new Timer { Interval = 300 };
                during.Tick += (s, e) =>
                {
                    during.Stop();
                    // Records whether a scan is under way, then starts a second one that must be
                    // refused.
                    refused = ScannerController.IsScanning;
                    list.ScanMedia();
                };
                TestTree.OnDialog<RenameAndCategorizeView>(dlg =>
                {
                    dialogs++;
                    dlg.Filename = "Letter from John";
                    var categories = dlg.Controls.Find("categoryListView", true)[0].Controls.OfType<ListView>().First();
                    categories.Items.Cast<ListViewItem>().First(i => i.Text == "Documents").Checked = true;
                    dlg.AcceptButton.PerformClick();
                });
                during.Start();
                list.ScanMedia();
                // John Smith has one media before the scan, so a count of 2 means the scanned page
                // was added.
                TestTree.Pump(() => list.MediaCollection.Count == 2);

                Assert.True(refused);
                // One rename dialog shows that the second scan never reached the dialog.
                Assert.Equal(1, dialogs);
                Assert.Contains("Letter from John.jpg", Enumerable.Range(0, list.MediaCollection.Count).Select(i => Path.GetFileName(list.MediaCollection[i].Filename)));
                var john = tree.Reopen().People.GetAll().First(p => p.Name.ToString() == "John Smith");
                var scanned = john.Media.GetAll().Single(m => Path.GetFileName(m.Filename) == "Letter from John.jpg");
                Assert.Equal(new[] { "Documents" }, scanned.Categories);
                Assert.True(File.Exists(Path.Combine(tree.Folder, "media", "Letter from John.jpg")));
                // Removes the copy of the page left in the temp folder under its new name.
                File.Delete(Path.Combine(Path.GetTempPath(), "Letter from John.jpg"));
            });
        }

        [Fact]
        public void Scan_WithNoScanner_ShowsTheDeviceError_AndAddsNothing()
        {
            Scan(null, (tree, list) =>
            {
                var before = tree.Data.Media.GetAll().Count;
                string error = null;
                TestTree.OnDialog(m => m.GetType().Name == "MessageBoxForm", m => { error = MessageText(m); m.Close(); });
                list.ScanMedia();

                Assert.Equal(GlobalStrings.DeviceErrorFailed, error);
                Assert.False(ScannerController.IsScanning);
                // The reopened tree has the same media count as before, so nothing was saved.
                Assert.Equal(before, tree.Reopen().Media.GetAll().Count);
            });
        }

        [Fact]
        public void RenameTwoFiles_ToADottedName_GivesEachItsOwnNumberedName()
        {
            using (var tree = new TestTree())
            {
                var scans = Directory.CreateDirectory(Path.Combine(tree.Folder, "scans")).FullName;
                var files = new List<string> { Path.Combine(scans, "a.jpg"), Path.Combine(scans, "b.jpg") };
                File.Copy(Path.Combine(tree.Folder, "media", "emily-portrait.jpg"), files[0]);
                File.Copy(Path.Combine(tree.Folder, "media", "birth-record-page.jpg"), files[1]);
                // Runs the rename and copy controller on its own work item, with the file list
                // taken from its "SelectedMediaFiles" state.
                var item = tree.Host.WorkItems.AddNew<ControlledWorkItem<RenameAndCopyMediaController>>();
                item.State["SelectedMediaFiles"] = files;
                // One dialog answer covers both files.
                TestTree.OnDialog<RenameAndCategorizeView>(d => { d.Filename = "Picnic.summer"; d.AcceptButton.PerformClick(); });
                item.Run();
                // After Run, the same state key holds the new paths of the copied files.
                var copied = (IList<string>)item.State["SelectedMediaFiles"];
                item.Terminate();
                // The part after the dot is dropped and each file keeps its own ".jpg". The second
                // file gets the suffix 1 so the names stay distinct.
                Assert.Equal(new[] { "Picnic.jpg", "Picnic1.jpg" }, copied.Select(Path.GetFileName));
                Assert.All(copied, f => Assert.True(File.Exists(f)));
            }
        }
    }
}
