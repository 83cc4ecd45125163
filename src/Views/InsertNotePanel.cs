/*
 * Lists every note attached to a person, to the person's facts, to the person's relationships and
 * to those relationships' facts, each in a stacked FactDisplayPanel, so that one can be picked for
 * a text item report. Update rebuilds all the panels on each call and remembers the selected
 * note's ID so that the same note can be reselected afterwards. Entering a panel makes it the
 * selection and raises ItemSelected. ItemToInsert then returns either the panel's highlighted text
 * or a reference to the whole note. A shared context menu and a double-click open the presenter's
 * note editor, and a left-button press starts a copy drag.
 */
namespace FTM.Media.Views
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using FTM.UI.Common;
	using TaldaTor.Shared;
	using TaldaTor.Shared.Interfaces;
	using Microsoft.Practices.ObjectBuilder;
	using FTM.Shared;

	[ToolboxItem(false)]
	public partial class InsertNotePanel : UserControl, ITextItemReportInsertObjectPanel
	{
		/// <summary>
		/// Holds the panel of the currently chosen note, or null when nothing is chosen, in which
		/// case ItemToInsert returns null.
		/// </summary>
		FactDisplayPanel _selectedPanel;

		TextItemReportInsertObjectPanelPresenter _presenter;

		/// <summary>
		/// Holds the panels created by Update, which are disposed and cleared before each rebuild.
		/// </summary>
		List<FactDisplayPanel> _notePanels = new List<FactDisplayPanel>();

		ToolStripItem _instertNoteToolStripItem = new ToolStripMenuItem(GlobalStrings.InsertNote);
		ToolStripItem _editNoteToolStripItem = new ToolStripMenuItem(GlobalStrings.EditNote);
		/// <summary>
		/// All note panels share this one menu, and its items are enabled only while a note panel
		/// is selected.
		/// </summary>
		ContextMenuStrip _contextMenu = new ContextMenuStrip();

		public InsertNotePanel()
		{
			InitializeComponent();
			_instertNoteToolStripItem.Click += _instertNoteToolStripItem_Click;
			_contextMenu.Items.Add(_instertNoteToolStripItem);

			_editNoteToolStripItem.Click += _editNoteToolStripItem_Click;
			_contextMenu.Items.Add(_editNoteToolStripItem);
			_contextMenu.Opening += ContextMenuStrip_Opening;

			this.panel1.Click += panel1_Click;
			this.panel1.Leave += panel1_Leave;
		}

		void panel1_Leave(object sender, EventArgs e)
		{
			if (_selectedPanel != null)
				_selectedPanel.SetInactive();
		}

		/// <summary>
		/// Clicking the empty background clears the selection: focus returns to panel1, and
		/// listeners are told through ItemSelected that ItemToInsert is now null.
		/// </summary>
		void panel1_Click(object sender, EventArgs e)
		{
			if (_selectedPanel != null)
			{
				_selectedPanel.Focus();
				_selectedPanel = null;
				panel1.Focus();
				OnItemSelected();
			}
		}

		[CreateNew]
		public TextItemReportInsertObjectPanelPresenter Presenter
		{
			set
			{
				_presenter = value;
				_presenter.View = this;
			}
		}

		void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// If the menu was opened from a rich text box inside a note panel, focusing that panel
			// first runs its Enter handler, which makes it _selectedPanel before the enabled state
			// is computed.
			var rtb = (sender as ContextMenuStrip).SourceControl as RichTextBox;
			if (rtb != null && rtb.Parent is FactDisplayPanel)
			{
				rtb.Parent.Focus();
			}
			var enabled = _selectedPanel != null && _selectedPanel.PanelObject != null;
			_instertNoteToolStripItem.Enabled = enabled;
			_editNoteToolStripItem.Enabled = enabled;
		}

		void _editNoteToolStripItem_Click(object sender, EventArgs e)
		{
			_presenter.GetNoteEditorDialog(_selectedPanel.PanelObject as INote);
		}

		void _instertNoteToolStripItem_Click(object sender, EventArgs e)
		{
			_presenter.InsertObject(ItemToInsert);
		}

		void OnItemSelected()
		{
			if (ItemSelected != null)
				ItemSelected(this, EventArgs.Empty);
		}

		public event EventHandler ItemSelected;

		public object ItemToInsert
		{
			get
			{
				if (_selectedPanel == null)
					return null;
				// With no text highlighted, the whole note is inserted by its ID as a Note object;
				// otherwise only the highlighted string is inserted.
				if (String.IsNullOrEmpty(_selectedPanel.SelectedText))
					return new FormattableDataObject(new InsertableDataItem() { ObjectId = (_selectedPanel.PanelObject as INote).ID.ToString(), ObjectType = SmartStoryObjectType.Note });
				return new FormattableDataObject(_selectedPanel.SelectedText);
			}
		}

		public void Update(IPerson person)
		{
			if (Parent == null)
				return;
			// The selected note is captured before its panel is disposed, so that it can be
			// matched again after the rebuild.
			INote selectedNote = null;
			if (_selectedPanel != null)
				selectedNote = _selectedPanel.PanelObject as INote;
			_selectedPanel = null;
			// ItemSelected is raised with the selection already cleared, so listeners see no item
			// while the panels are rebuilt.
			OnItemSelected();
			panel1.Controls.Clear();
			foreach (var oldPanel in _notePanels)
				oldPanel.Dispose();
			_notePanels.Clear();
			// The casts here and below assume that the person, its facts, its relationships and
			// their facts all implement INoteContainer, and that relationships also implement
			// IFactContainer.
			var personContainer = person as INoteContainer;
			var personNotes = personContainer.Notes.GetAll();
			foreach (var note in personNotes)
				_notePanels.Add(CreatePersonNotePanel(note));
			var personFacts = person.Facts.GetAll();
			foreach (var fact in personFacts)
			{
				var factNotesContainer = fact as INoteContainer;
				var factNotes = factNotesContainer.Notes.GetAll();
				foreach (var note in factNotes)
					_notePanels.Add(CreatePersonFactNotePanel(note, fact));
			}
			var relationship = person.GetRelationships(false);
			foreach (var rel in relationship)
			{

				var notesContainer = rel as INoteContainer;
				var notes = notesContainer.Notes.GetAll();
				foreach (var note in notes)
					_notePanels.Add(CreateRelationshipNotePanel(note, rel));
				var relFactsContainer = notesContainer as IFactContainer;
				var relFacts = relFactsContainer.Facts.GetAll();
				foreach (var fact in relFacts)
				{
					var notesCont = fact as INoteContainer;
					var ns = notesCont.Notes.GetAll();
					foreach (var note in ns)
						_notePanels.Add(CreateRelationshipFactNotePanel(note, fact, rel));
				}
			}
			// Top-docked controls are laid out starting from the end of the Controls collection,
			// so reversing the list puts the first panel created (a person note) at the top,
			// followed in order by fact notes and relationship notes.
			_notePanels.Reverse();
			panel1.Controls.AddRange(_notePanels.ToArray());

			//Restore selection after re-opening
			var restored = false;
			if (selectedNote != null)
			{
				// Panels are matched by note ID rather than by reference, because every panel here
				// is newly created.
				for (int i = 0; i < panel1.Controls.Count; i++)
				{
					var panel = panel1.Controls[i] as FactDisplayPanel;
					if ((panel.PanelObject as INote).ID == selectedNote.ID)
					{
						panel.Select();
						restored = true;
						break;
					}
				}
			}

			// Otherwise the last control is focused, which after the reversal is the top panel;
			// its Enter handler then makes it the selection.
			if (!restored && panel1.Controls.Count > 0)
				panel1.Controls[panel1.Controls.Count - 1].Focus();
		}

		FactDisplayPanel InitNotePanel(INote note)
		{
			// The note is stored both as PanelObject, which the handlers read, and as Tag.
			var notePanel = new FactDisplayPanel() { PanelObject = note, Text = note.Text, Dock = DockStyle.Top };
			notePanel.Enter += dataPanel_Enter;
			notePanel.MouseDown += dataPanel_MouseDown;
			notePanel.DoubleClick += dataPanel_DoubleClick;
			notePanel.Tag = note;
			notePanel.ContextMenuStrip = _contextMenu;
			return notePanel;
		}

		void dataPanel_DoubleClick(object sender, EventArgs e)
		{
			INote selectedNote = (sender as FactDisplayPanel).PanelObject as INote;
			_presenter.GetNoteEditorDialog(selectedNote);
		}

		/// <summary>
		/// A left-button press drags whatever ItemToInsert returns for the current selection, as a
		/// copy.
		/// </summary>
		void dataPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
				DoDragDrop(ItemToInsert, DragDropEffects.Copy);
		}

		void dataPanel_Enter(object sender, EventArgs e)
		{
			if (_selectedPanel != null)
				_selectedPanel.SetActive();
			_selectedPanel = sender as FactDisplayPanel;
			OnItemSelected();
		}

		FactDisplayPanel CreatePersonNotePanel(INote note)
		{
			var notePanel = InitNotePanel(note);
			// Person-level notes of type PersonNote are titled as person notes, and notes of any
			// other type as research notes.
			notePanel.Title = note.Type == NoteType.PersonNote ? GlobalStrings.PersonNote : GlobalStrings.ResearchNote;
			return notePanel;
		}

		FactDisplayPanel CreatePersonFactNotePanel(INote note, IFact fact)
		{
			var notePanel = InitNotePanel(note);
			notePanel.Title = string.Format(GlobalStrings.FactNote, fact.Type.Label);
			return notePanel;
		}

		FactDisplayPanel CreateRelationshipNotePanel(INote note, IRelationship relationship)
		{
			var notePanel = InitNotePanel(note);
			// The title names the other party of the relationship: Secondary when the presenter's
			// SelectdPerson is Primary, and Primary otherwise.
			var person = relationship.Primary == _presenter.SelectdPerson ? relationship.Secondary : relationship.Primary;
			notePanel.Title = string.Format(GlobalStrings.RelationshipNote, person);
			return notePanel;
		}

		FactDisplayPanel CreateRelationshipFactNotePanel(INote note, IFact fact, IRelationship relationship)
		{
			var person = relationship.Primary == _presenter.SelectdPerson ? relationship.Secondary : relationship.Primary;
			var notePanel = InitNotePanel(note);
			notePanel.Title = string.Format(GlobalStrings.FactNote2, fact.Type.Label, person);
			return notePanel;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (_presenter != null)
					_presenter.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
