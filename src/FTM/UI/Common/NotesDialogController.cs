// Opens a dialog to edit the note of a note container.
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// AutoSave is off, so leaving the text box writes nothing; the note is saved only when the
    /// dialog closes with OK.
    /// </summary>
    public class NotesDialogController : WorkItemController
    {
        public string Title { get; set; }

        public INoteContainer NoteContainer { get; set; }

        public NoteType NoteType { get; set; }

        public override void Run()
        {
            // NoteType must be set before Run, since it decides which of the container's notes is
            // shown.
            var editor = new NotesEditor { Dock = DockStyle.Fill, AutoSave = false, NoteType = NoteType };
            using (var form = OkCancelDialog.Create(Title, new Size(480, 320), editor))
            {
                form.MaximizeBox = true;
                form.AcceptButton = null;
                editor.DisplayNote(NoteContainer);
                if (form.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
                    editor.Save();
            }
        }
    }
}
