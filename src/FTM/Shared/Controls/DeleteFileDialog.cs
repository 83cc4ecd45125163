// Confirms deleting media; DeleteFiles says whether the files themselves go too.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TaldaTor.Shared.Interfaces;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// Lists the Filename of each media item to delete. Yes and No close the dialog with their
    /// DialogResult, with Enter mapped to Yes and Esc to No.
    /// </summary>
    public class DeleteFileDialog : Form
    {
        private readonly ListBox _list = new ListBox { Location = new Point(12, 34), Size = new Size(396, 120), HorizontalScrollbar = true };
        private readonly CheckBox _deleteFiles = new CheckBox { Location = new Point(12, 162), Size = new Size(396, 24), Text = "Also delete the files from the disk" };
        /// <summary>
        /// Never null, because the MediaFiles setter swaps null for an empty list.
        /// </summary>
        private IList<IMedia> _mediaFiles = new List<IMedia>();

        public DeleteFileDialog()
        {
            Text = GlobalStrings.DeleteMedia;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 226);
            var label = new Label { Text = "Delete these media items from the tree?", Location = new Point(12, 10), Size = new Size(396, 20) };
            var yes = new Button { Text = "&Yes", Location = new Point(252, 192), DialogResult = DialogResult.Yes };
            var no = new Button { Text = "&No", Location = new Point(333, 192), DialogResult = DialogResult.No };
            AcceptButton = yes;
            CancelButton = no;
            Controls.AddRange(new Control[] { label, _list, _deleteFiles, yes, no });
        }

        public IList<IMedia> MediaFiles
        {
            get { return _mediaFiles; }
            set
            {
                // Null is stored as an empty list, so the getter never returns null. The list box
                // is cleared first so it shows only the new set, one line per item in list order.
                _mediaFiles = value ?? new List<IMedia>();
                _list.Items.Clear();
                foreach (var media in _mediaFiles)
                    _list.Items.Add(media.Filename);
            }
        }

        /// <summary>
        /// Only stored here; no code in this class reads it.
        /// </summary>
        public string MediaDirectory { get; set; }

        /// <summary>
        /// Reads and writes the check box directly: setting it before showing pre-ticks the box,
        /// and reading it after close gives the user's choice.
        /// </summary>
        public bool DeleteFiles
        {
            get { return _deleteFiles.Checked; }
            set { _deleteFiles.Checked = value; }
        }
    }
}
