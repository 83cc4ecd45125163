/*
 * Plays an album-walk file in an embedded web browser by unpacking a player bundle from an
 * embedded zip resource and navigating to its index.html. After each file: page load, the story
 * data is read from resources/Data.json and injected into the page as a script variable. The
 * constructor extracts the bundle and sets the shared PlayerDirectory. DisplayAwalk then either
 * loads the page or clears the resources folder, depending on the last recorded file. Volume and
 * spot-selection members are unsupported here and throw.
 */
using FTM.Shared;
using FTM.Shared.AlbumWalk;
using FTM.Shared.AlbumWalk.Interfaces;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace FTM.Media.Views
{
    /// <summary>
    /// AlphaPlayer media viewer that utilizes Web browser to play media.
    /// </summary>
    [Obsolete]
    public class AlphaMediaPlayerWeb : AlphaPlayerBase
    {
        private readonly WebBrowser _webBrowser;

        /// <summary>
        /// Static, so every instance shares it, and each construction sets it again. It is null
        /// when extraction failed.
        /// </summary>
        protected static String PlayerDirectory { get; private set; }

        public String PlayerResourcesPath => Path.Combine(PlayerDirectory, "resources");

        public AlphaMediaPlayerWeb()
        {
            // Suppressing script errors keeps the player page's script faults from raising browser
            // error dialogs.
            _webBrowser = new WebBrowser { ScriptErrorsSuppressed = true };
            PlayerDirectory = ExtractAlphaPlayer(FileUtils.TempDirectory) ? FileUtils.TempDirectory : null;
            _webBrowser.DocumentCompleted += OnDocumentCompleted;
        }

        protected override Control ToControl()
        {
            return _webBrowser;
        }

        private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs webBrowserDocumentCompletedEventArgs)
        {
            // Only local file pages get the story data. The about:blank navigation done by
            // CleanResources is skipped here.
            if (!webBrowserDocumentCompletedEventArgs.Url.IsFile)
            {
                return;
            }

            // If reading Data.json fails, the script below still runs, with this empty string as
            // the story.
            var albumWalkData = string.Empty;
            try
            {
                using (var streamReader = new StreamReader(Path.Combine(PlayerResourcesPath, "Data.json")))
                {
                    albumWalkData = streamReader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // Ignore
            }

            // JsonConvert.ToString with a single-quote delimiter turns the raw file text into an
            // escaped JavaScript string literal. The page therefore receives the JSON as text in
            // story, not as a parsed object.
            _webBrowser.Document?.InvokeScript("eval", new object[] { "var story = " + JsonConvert.ToString(albumWalkData, '\'') });
        }

        /// <summary>
        /// This viewer has no volume control, so callers must not read or set any volume member.
        /// </summary>
        public override double VolumeMin => throw new NotSupportedException();

        public override double VolumeMax => throw new NotSupportedException();

        public override double VolumeCurrent
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// The isRefresh flag is not used. Only files passing IsTap are accepted, and any other
        /// type throws.
        /// </summary>
        public override void DisplayMedia(IMedia tapMedia, Boolean isRefresh = false)
        {
            if (tapMedia.Filename.IsTap())
            {
                DisplayAwalk(tapMedia.Filename);
            }
            else
            {
                throw new NotSupportedException("Displaying is not supported for this file type.");
            }
        }

        public override Action<string> AWStorySpotSelectionChanged
        {
            set => throw new NotSupportedException();
        }

        public override void Refresh()
        {
            DisplayAwalk(LastAwalkfile);
        }

        private void DisplayAwalk(String awalkFilePath)
        {
            // The player page is loaded only when the path equals the last recorded file.
            if (LastAwalkfile == awalkFilePath)
            {
                _webBrowser.Navigate(Path.Combine(PlayerDirectory, "index.html"));
            }
            else
            {
                // Otherwise the resource files are removed, and the recorded file is cleared only
                // if that succeeded.
                if (CleanResources())
                {
                    LastAwalkfile = null;
                }
            }
        }

        private Boolean ExtractAlphaPlayer(String unpackDirectory)
        {
            try
            {
                // This sets the zip library's global code page used to decode entry names, before
                // extracting.
                ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = 850;
                var zipFile = new ICSharpCode.SharpZipLib.Zip.FastZip();
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("FTM.Media.Resources.AlphaPlayer.zip"))
                {
                    // Existing files in the target directory are overwritten, so each construction
                    // refreshes the bundle.
                    zipFile.ExtractZip(stream, unpackDirectory, ICSharpCode.SharpZipLib.Zip.FastZip.Overwrite.Always, null, null, null, false, true, false);
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing resource stream, reports false, and the
                // constructor then leaves PlayerDirectory null.
                return false;
            }
        }

        private Boolean CleanResources()
        {
            try
            {
                // Navigating away first releases the page before its resource files are deleted.
                _webBrowser.Navigate("about:blank");
                // Only files directly in the resources folder are deleted. Subfolders stay.
                if (Directory.Exists(PlayerResourcesPath))
                    foreach (String file in Directory.GetFiles(PlayerResourcesPath))
                        File.Delete(file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
