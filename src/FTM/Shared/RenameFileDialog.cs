// Asks for a new name for a file; FileName is the full path in the same folder.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FTM.Shared
{
    public class RenameFileDialog : Form
    {
        private readonly string _directory;
        private readonly string _extension;
        private readonly TextBox _textBox = new TextBox();

        public RenameFileDialog(string fileName) : this(fileName, true)
        {
        }

        public RenameFileDialog(string fileName, bool editExtension)
        {
            // GetDirectoryName returns null for a root path; the empty fallback keeps Path.Combine
            // working.
            _directory = Path.GetDirectoryName(fileName) ?? string.Empty;
            // With editExtension false, the extension is hidden from the box and appended back on
            // OK, so the user cannot change it. With true, _extension stays empty and the whole
            // name is edited.
            _extension = editExtension ? string.Empty : Path.GetExtension(fileName);
            FileName = fileName;
            Text = "Rename File";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 110);
            var label = new Label { Text = string.Format("New name for \"{0}\":", Path.GetFileName(fileName)), Location = new Point(12, 10), Size = new Size(396, 32) };
            _textBox.Text = editExtension ? Path.GetFileName(fileName) : Path.GetFileNameWithoutExtension(fileName);
            _textBox.Location = new Point(12, 44);
            _textBox.Width = 396;
            // OK has no DialogResult, so the form stays open until OnOk validates the name and
            // sets the result itself.
            var ok = new Button { Text = "OK", Location = new Point(252, 76), DialogResult = DialogResult.None };
            var cancel = new Button { Text = "Cancel", Location = new Point(333, 76), DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { label, _textBox, ok, cancel });
        }

        public string FileName { get; private set; }

        /// <summary>
        /// True when the name is not blank, its file-name part has no invalid characters, and it is
        /// not a rooted path of an existing file. Relative names are not checked against the disk.
        /// </summary>
        public static bool IsValidFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return false;
            string name = Path.GetFileName(fileName);
            if (name.Trim().Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            // Example: "C:\x\a.txt" fails if a.txt exists in C:\x, while "a.txt" passes either
            // way.
            return !Path.IsPathRooted(fileName) || !File.Exists(fileName);
        }

        private void OnOk(object sender, System.EventArgs e)
        {
            // The typed text is trimmed before the kept extension is appended.
            string name = _textBox.Text.Trim() + _extension;
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Length == 0)
            {
                MessageBox.Show(this, string.Format(GlobalStrings.FileInvalidCharacterWarning, name), GlobalStrings.FileInvalidCharacterCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string path = Path.Combine(_directory, name);
            // Past the character check, this fails only for an existing file at a rooted path,
            // hence the message. Leaving the current name unchanged also counts as existing.
            if (!IsValidFileName(path))
            {
                MessageBox.Show(this, string.Format("\"{0}\" already exists.", name), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            FileName = path;
            DialogResult = DialogResult.OK;
        }
    }
}
