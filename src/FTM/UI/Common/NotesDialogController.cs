// Opens a dialog to edit the note of a note container.
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    public class NotesDialogController : WorkItemController
    {
        public string Title { get; set; }

        public INoteContainer NoteContainer { get; set; }

        public NoteType NoteType { get; set; }

        public override void Run()
        {
            using (var form = new Form { Text = Title, ClientSize = new Size(480, 320), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false })
            {
                var editor = new NotesEditor { Dock = DockStyle.Fill, AutoSave = false, NoteType = NoteType };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.Controls.Add(editor);
                form.Controls.Add(buttons);
                form.AcceptButton = null;
                form.CancelButton = cancel;
                editor.DisplayNote(NoteContainer);
                if (form.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
                    editor.Save();
            }
        }
    }
}
