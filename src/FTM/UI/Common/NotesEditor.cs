// Edits the note of a note container (a media item, person, fact ...) in a plain text box.
using System;
using System.Windows.Forms;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// DisplayNote picks the container's first note of NoteType; Save writes the text back,
    /// creating, updating or removing that note and raising the matching event.
    /// </summary>
    public class NotesEditor : UserControl
    {
        private readonly TextBox _text = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };
        private INoteContainer _container;
        private INote _note;
        private NoteType _noteType = NoteType.PersonNote;
        private bool _loading;
        /// <summary>
        /// Set by user edits and cleared on display or after a successful write, so Save does
        /// nothing when the text is unchanged.
        /// </summary>
        private bool _changed;

        public NotesEditor()
        {
            Controls.Add(_text);
            _text.TextChanged += (s, e) =>
            {
                if (_loading)
                    return;
                _changed = true;
                // Raised on every user edit; the note is null while none exists yet.
                NoteTouched?.Invoke(this, new EventArgs<INote>(_note));
            };
            // With AutoSave on, leaving the box saves at once.
            _text.Leave += (s, e) => { if (AutoSave) Save(); };
        }

        public event EventHandler<EventArgs<INote>> NoteCreated;
        public event EventHandler<EventArgs<INote>> NoteUpdated;
        public event EventHandler<EventArgs<INote>> NoteDeleted;
        public event EventHandler<EventArgs<INote>> NoteTouched;

        public bool AutoSave { get; set; } = true;

        /// <summary>
        /// Changing the type does not reload; DisplayNote must be called again to show a note of
        /// the new type.
        /// </summary>
        public NoteType NoteType
        {
            get { return _noteType; }
            set { _noteType = value; }
        }

        /// <summary>
        /// Only the gallery viewer owner switches to media notes; any other owner keeps the current
        /// type.
        /// </summary>
        public void InitNotesEditor(NoteOwner owner)
        {
            if (owner == NoteOwner.MediaGalleryViewer)
                _noteType = NoteType.Media;
        }

        public void DisplayNote(INoteContainer container)
        {
            _container = container;
            _note = null;
            if (container?.Notes != null)
            {
                foreach (var note in container.Notes.GetAll())
                {
                    if (note.Type == _noteType)
                    {
                        _note = note;
                        break;
                    }
                }
            }
            _loading = true;
            _text.Text = _note?.Text ?? string.Empty;
            // Without a container the box is read-only, and Save would skip any edits anyway.
            _text.ReadOnly = container == null;
            _loading = false;
            _changed = false;
        }

        public void ResizeMe()
        {
            PerformLayout();
        }

        public void Save()
        {
            if (!_changed || _container == null)
                return;
            string text = _text.Text;
            try
            {
                Write(text);
                _changed = false;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                MessageBox.Show(this, "The note cannot be changed here.", GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void Write(string text)
        {
            dynamic notes = _container.Notes;
            if (_note == null)
            {
                // Blank text with no existing note creates nothing.
                if (text.Trim().Length == 0)
                    return;
                _note = (INote)notes.Add(_noteType, text);
                NoteCreated?.Invoke(this, new EventArgs<INote>(_note));
            }
            else if (text.Trim().Length == 0)
            {
                // Clearing the text deletes the existing note rather than keeping an empty one.
                notes.Remove(_note);
                NoteDeleted?.Invoke(this, new EventArgs<INote>(_note));
                _note = null;
            }
            else
            {
                ((dynamic)_note).Text = text;
                NoteUpdated?.Invoke(this, new EventArgs<INote>(_note));
            }
        }
    }
}
