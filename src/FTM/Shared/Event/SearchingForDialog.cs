// Searches the folders near the missing file and the user's folders for a file of the same name.
// OK: use the file found (Filename); No: choose the file by hand; Retry: nothing found; Cancel: stop.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FTM.Shared.Event
{
    /// <summary>
    /// Runs the search on a BackgroundWorker started when the form is first shown, then turns its
    /// result into the dialog outcome.
    /// </summary>
    public class SearchingForDialog : Form
    {
        /// <summary>
        /// The root is depth 0 and depths above 6 return at once, so seven folder levels are looked
        /// at below each root.
        /// </summary>
        private const int MaxDepth = 6;
        private readonly string _name;
        private readonly string _originalPath;
        private readonly Label _status = new Label { Location = new Point(12, 10), Size = new Size(396, 50), AutoEllipsis = true };
        private readonly Button _use = new Button { Text = "&Use", Location = new Point(171, 96), DialogResult = DialogResult.OK, Enabled = false };
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerSupportsCancellation = true };

        public SearchingForDialog(string fileName)
        {
            _originalPath = fileName ?? string.Empty;
            // Keeps only the part after the last slash or backslash, so "C:\pics\a.jpg" gives
            // "a.jpg". When there is no separator, LastIndexOfAny returns -1 and the whole string
            // is kept.
            _name = _originalPath.Substring(_originalPath.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            Text = GlobalStrings.Find;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 130);
            _status.Text = "Searching for " + _name + "...";
            var browse = new Button { Text = "&Find File...", Location = new Point(252, 96), DialogResult = DialogResult.No };
            var cancel = new Button { Text = "Cancel", Location = new Point(333, 96), DialogResult = DialogResult.Cancel };
            CancelButton = cancel;
            Controls.AddRange(new Control[] { _status, _use, browse, cancel });
            // DoWork runs off the UI thread, so Search touches no controls; its return value
            // becomes e.Result for OnSearched.
            _worker.DoWork += (s, e) => e.Result = Search((BackgroundWorker)s);
            _worker.RunWorkerCompleted += OnSearched;
        }

        public string Filename { get; set; }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // Starting here rather than in the constructor means the form is already visible, so
            // OnSearched's Visible check does not drop a quick result.
            _worker.RunWorkerAsync();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Asks the worker to stop, and the recursive search checks CancellationPending at each
            // folder; OnSearched ignores a result that arrives after the form is gone.
            _worker.CancelAsync();
            base.OnFormClosing(e);
        }

        private void OnSearched(object sender, RunWorkerCompletedEventArgs e)
        {
            if (IsDisposed || !Visible)
                return;
            // e.Result is read only when Error is null, because reading it after DoWork has thrown
            // raises an exception; an error counts as not found.
            Filename = e.Error == null ? e.Result as string : null;
            if (string.IsNullOrEmpty(Filename))
            {
                // Setting DialogResult closes the modal dialog with Retry, which tells the caller
                // nothing was found.
                DialogResult = DialogResult.Retry;
                return;
            }
            _status.Text = "Found: " + Filename;
            _use.Enabled = true;
            // Enter now chooses Use, which closes the dialog with OK and leaves the path in
            // Filename.
            AcceptButton = _use;
        }

        private string Search(BackgroundWorker worker)
        {
            var roots = new List<string>();
            string dir = SafeDirectory(_originalPath);
            // Walks up to the nearest existing folder: for C:\old\pics\a.jpg where only C:\old
            // exists, dir goes C:\old\pics and then C:\old. At a root GetDirectoryName returns
            // null, which ends the loop.
            while (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                dir = SafeDirectory(dir);
            // A drive root is never used as a starting folder, and the user profile is added after
            // the nearby folder in every case.
            if (!string.IsNullOrEmpty(dir) && Path.GetPathRoot(dir) != dir)
                roots.Add(dir);
            roots.Add(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            foreach (var root in roots)
            {
                string found = Search(worker, root, 0);
                if (found != null)
                    return found;
            }
            return null;
        }

        private string Search(BackgroundWorker worker, string dir, int depth)
        {
            // An empty name, as from a path ending in a separator, returns at once at every level.
            if (worker.CancellationPending || depth > MaxDepth || string.IsNullOrEmpty(_name))
                return null;
            try
            {
                string candidate = Path.Combine(dir, _name);
                if (File.Exists(candidate))
                    return candidate;
                // Searches depth first: the current folder is checked before any subfolder, and
                // the first match is returned. Folders whose names begin with a dot are skipped.
                foreach (var sub in Directory.GetDirectories(dir))
                {
                    if (Path.GetFileName(sub).StartsWith("."))
                        continue;
                    string found = Search(worker, sub, depth + 1);
                    if (found != null)
                        return found;
                }
            }
            catch (Exception)
            {
            }
            // Reached when nothing matched or when an exception such as denied access ended this
            // folder's loop; only that branch is given up.
            return null;
        }

        private static string SafeDirectory(string path)
        {
            try
            {
                // An ArgumentException, for example from invalid path characters, is treated the
                // same as having no directory.
                return Path.GetDirectoryName(path);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
