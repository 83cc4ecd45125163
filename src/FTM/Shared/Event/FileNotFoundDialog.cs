// Tells that a media file is missing and offers to look for it (OK) or give up (Cancel).
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Event
{
    /// <summary>
    /// A modal prompt whose result is OK from Find and Cancel from Cancel; callers read AutoSearch
    /// after it closes.
    /// </summary>
    public class FileNotFoundDialog : Form
    {
        /// <summary>
        /// Checked by default, so the automatic search is offered as the preselected choice.
        /// </summary>
        private readonly CheckBox _autoSearch = new CheckBox { Location = new Point(12, 66), Size = new Size(396, 24), Text = "Search my computer for the file automatically", Checked = true };

        public FileNotFoundDialog(string fileName)
        {
            Text = GlobalStrings.FileNotFound;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 130);
            // CouldNotFindFile is used as a format string with the file name in place of {0}; a
            // name too long for the 396x50 label ends in an ellipsis.
            var label = new Label { Text = string.Format(GlobalStrings.CouldNotFindFile, fileName), Location = new Point(12, 10), Size = new Size(396, 50), AutoEllipsis = true };
            var find = new Button { Text = "&Find...", Location = new Point(252, 96), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Location = new Point(333, 96), DialogResult = DialogResult.Cancel };
            // Enter triggers Find and Escape triggers Cancel.
            AcceptButton = find;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { label, _autoSearch, find, cancel });
        }

        public bool AutoSearch
        {
            get { return _autoSearch.Checked; }
            set { _autoSearch.Checked = value; }
        }
    }
}
