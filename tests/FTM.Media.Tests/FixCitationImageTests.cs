/*
 * Tests the citation image repair path. One test runs the command on a citation with no images to
 * download. The other gives GetUrlsChunked a locator that fails on its first call, to check how
 * results from a failed chunk and a later chunk line up with their pids.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FTM.Media.Views;
using FTM.Services;
using Xunit;

namespace FTM.Media.Tests
{
    public class FixCitationImageTests
    {
        /// <summary>
        /// Reads the private "msgbox_text" field of a message box form. If the form has no such
        /// field, the result is null.
        /// </summary>
        private static string MessageText(Form form) => (string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(form);

        [Fact]
        public void FixCitationImage_OpensTheDialog_WhichReportsThatNothingCouldBeDownloaded()
        {
            using (var tree = new TestTree())
            {
                var citation = tree.Data.Citations.GetAll().First();
                ((FTM.Data.TreeCitation)citation).Record.PID = "record-1234";
                var media = citation.Media.Count;

                FixMediaDialog dialog = null;
                string report = null;
                TestTree.OnDialog(f => f.GetType().Name == "MessageBoxForm", m =>
                {
                    dialog = Application.OpenForms.OfType<FixMediaDialog>().FirstOrDefault();
                    report = MessageText(m);
                    m.Close();
                });
                tree.Host.State["SelectedMediaContainer"] = citation;
                tree.Root.Commands["LaunchFixCitationImage"].Execute();

                Assert.NotNull(dialog);
                Assert.Equal(FTM.Shared.GlobalStrings.NoImagesToDownload, report);
                Assert.True(dialog.IsDisposed);
                // Nothing was downloaded, so the citation's media count is unchanged.
                Assert.Equal(media, citation.Media.Count);
            }
        }

        /// <summary>
        /// A locator whose first call reports failure with no endpoints. Every later call succeeds
        /// with a single endpoint, "url-11".
        /// </summary>
        private class HalfAnsweringLocator : ILocatorService
        {
            private int _calls;
            public void GetEndpoints(Location location, byte[] request, Action<bool, Endpoint[]> callback)
            {
                if (_calls++ == 0) callback(false, null);
                else callback(true, new[] { new Endpoint("url-11", "GET", "image") });
            }
        }

        [Fact]
        public void GetUrlsChunked_AFailedChunk_KeepsLaterEndpointsWithTheirPids()
        {
            using (var tree = new TestTree())
            {
                // Replaces the registered locator before the presenter is created, so the
                // presenter gets this one.
                tree.Root.Services.Remove<ILocatorService>();
                tree.Root.Services.Add<ILocatorService>(new HalfAnsweringLocator());
                var presenter = tree.Host.Items.AddNew<FixMediaDialogPresenter>();
                var pids = Enumerable.Range(0, 12).Select(i => "pid-" + i).ToList();
                var urls = presenter.GetUrlsChunked(pids);
                // The result keeps one slot for each of the 12 pids even though a chunk failed.
                // The one endpoint returned after that failure must sit at index 11, the last pid.
                Assert.Equal(pids.Count, urls.Length);
                Assert.Equal("url-11", urls[11]?.Location);
            }
        }
    }
}
