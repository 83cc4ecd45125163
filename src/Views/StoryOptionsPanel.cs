/*
 * Lets the user pick a kind of content and insert it into a text editor through
 * StoryOptionsPresenter. Three toolbar buttons act like radio buttons. Facts and Timeline fill
 * comboBox1 with options and load the matching insert panel from the presenter; Media loads the
 * media panel directly. Only one insert panel is held at a time: RemovePanel unhooks it and hands
 * it back to the presenter before the next one loads. The Insert split button sends the panel's
 * selected item, or for the biography panel a story built from the bioPanelOptions1 check boxes,
 * to SendObjectToTxTextEditor. The citation menu item and the fact data panel keep a flags value
 * in step in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using FTM.Shared;
using FTM.UI.Common;
using MyFamily.Data;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.Managers;

namespace FTM.Media.Views
{
    [SmartPart()]
    [ToolboxItem(false)]
    public partial class StoryOptionsPanel : UserControl, IStoryOptionsPanel
    {
        #region Fields (7) 

        /// <summary>
        /// Index order matches the cases in LoadFactPanelOption: 0 biography, 1 notes, 2 facts, 3
        /// sources.
        /// </summary>
        private string[] _factOptions;
        private string[] _mediaOptions;
        /// <summary>
        /// The chosen index is passed unchanged to the presenter's GetTimelinePanel.
        /// </summary>
        private string[] _timelineOptions;
        /// <summary>
        /// The panel docked in panel1; it is null after RemovePanel, or when a fact index outside 0
        /// to 3 is loaded.
        /// </summary>
        private ITextItemReportInsertObjectPanel _insertObjectPanel;
        /// <summary>
        /// The last combo index for each mode, so switching modes and back restores the previous
        /// choice; both start at 0.
        /// </summary>
        private int selectedFactPanelIndex;
        private int selectedTimelineIndex;


        #endregion Fields 

        #region Constructors (1) 

        public StoryOptionsPanel()
        {
            InitializeComponent();
            this.toolStripButtonFacts.Image = FTM.Shared.GlobalResources.rpane_facts;
            this.toolStripButtonMedia.Image = FTM.Shared.GlobalResources.media_small;
            this.toolStripButtonTimeline.Image = FTM.Shared.GlobalResources.timeline;
            _factOptions = new string[] { GlobalStrings.PersonalBiography,
				GlobalStrings.Notes, GlobalStrings.Facts, GlobalStrings.FactSources};
            _mediaOptions = new string[] { GlobalStrings.PersonMedia };
            _timelineOptions = new string[] { GlobalStrings.Person, GlobalStrings.PersonFamily, GlobalStrings.PersonHistorical, GlobalStrings.PersonFamilyHistorical };
            // Hooked here after InitializeComponent, since the designer code does not wire this
            // check box.
            this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.CheckedChanged += this.OnIncludeHistoricalWeatherCheckedChanged;
        }

        /// <summary>
        /// When the user checks the box while the feature is off, awaits the presenter's
        /// EnableHistoricalWeather and writes its result back. A false result unchecks the box, and
        /// the event that raises fails the Checked test.
        /// </summary>
        private async void OnIncludeHistoricalWeatherCheckedChanged(object sender, EventArgs e)
        {
            if (this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.Checked && !this._presenter.IsHistoricalWeatherEnabled)
            {
                this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.Checked = await this._presenter.EnableHistoricalWeather();
            }
        }

        private void OnPresenterChanged()
        {
            // The box stays checked only if it was checked and a presenter exists with the feature
            // enabled; a null presenter gives null, which is not equal to true.
            this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.Checked = this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.Checked && this._presenter?.IsHistoricalWeatherEnabled == true;
        }
        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// CreateNew has ObjectBuilder create a presenter during build-up and pass it through this
        /// setter, which links the presenter back to this view.
        /// </summary>
        [CreateNew()]
        public StoryOptionsPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
                this.OnPresenterChanged();
            }
        }

        public string SelectedPersonName
        {
            // Reads through the presenter, so it needs Presenter to have been set.
            get { return _presenter.SelectedPerson.ToString(); }
        }

        #endregion Properties 

        #region Methods (15) 

        /// <summary>
        /// Clears the other two buttons and then checks the given one; any other button is just
        /// checked.
        /// </summary>
        private void SetButtonCheckState(ToolStripButton button)
        {
            if (button == toolStripButtonFacts)
            {
                this.toolStripButtonMedia.Checked = false;
                this.toolStripButtonTimeline.Checked = false;
            }
            else if (button == toolStripButtonMedia)
            {
                this.toolStripButtonFacts.Checked = false;
                this.toolStripButtonTimeline.Checked = false;
            }
            else if (button == toolStripButtonTimeline)
            {
                this.toolStripButtonFacts.Checked = false;
                this.toolStripButtonMedia.Checked = false;
            }

            button.Checked = true;
        }

        /// <summary>
        /// Acts only for the biography panel. Every option is copied into it before AutoSmartStory
        /// is read, so the generated object reflects the current check boxes.
        /// </summary>
        public void AutoGenerateStory()
        {
            if (_insertObjectPanel is InsertPersonBioPanel)
            {
                InsertPersonBioPanel ipp = _insertObjectPanel as InsertPersonBioPanel;
                ipp.IncludeCitations = this.includeCitationToolStripMenuItem.Checked;
                ipp.IncludePhoto = this.bioPanelOptions1.cbPhoto.Checked;
                ipp.IncludeTitle = this.bioPanelOptions1.cbIncludeTitle.Checked;
                ipp.IncludeParents = this.bioPanelOptions1.checkBoxIncludeParents.Checked;
                ipp.IncludeSiblings = this.bioPanelOptions1.checkBoxIncludeSiblings.Checked;
                ipp.IncludeSpouse = this.bioPanelOptions1.checkBoxIncludeSpouse.Checked;
                ipp.IncludeAllSpouses = this.bioPanelOptions1.checkBoxIncludeAllSpouses.Checked;
                ipp.IncludeChildren = this.bioPanelOptions1.checkBoxIncludeChildren.Checked;
                ipp.IncludeHistoricalWeather = this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.Checked;
                var fdo = ipp.AutoSmartStory;
                _presenter.SendObjectToTxTextEditor(fdo);
            }
        }

        private void toolStripButtonInsert_Click(object sender, EventArgs e)
        {
            // Does nothing with no panel or no selected item; the biography panel routes to
            // AutoGenerateStory after this check.
            if (_insertObjectPanel == null || _insertObjectPanel.ItemToInsert == null)
                return;

            if (_insertObjectPanel is InsertPersonBioPanel)
            {
                AutoGenerateStory();
                return;
            }

            object oTemp = _insertObjectPanel.ItemToInsert;

            // Only an item of exactly InsertableDataItem type has its citation IDs cleared, and
            // only when Include Citation is unchecked.
            if (!includeCitationToolStripMenuItem.Checked && oTemp.GetType() == typeof(InsertableDataItem))
            {
                InsertableDataItem idi = (InsertableDataItem)oTemp;
                idi.citationIDs = null;
                oTemp = idi;
            }

            _presenter.SendObjectToTxTextEditor(oTemp);
        }

        /// <summary>
        /// Wired to SelectionChangeCommitted, which fires only for user choices, so the Facts and
        /// Timeline handlers call it directly after setting SelectedIndex. Facts takes precedence,
        /// and Media mode does nothing here.
        /// </summary>
        private void toolStripComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (toolStripButtonFacts.Checked)
            {
                LoadFactPanelOption(comboBox1.SelectedIndex);
                selectedFactPanelIndex = comboBox1.SelectedIndex;
                return;
            }
            if (toolStripButtonTimeline.Checked == true)
            {
                LoadTimeLinePanelOption(comboBox1.SelectedIndex);
                selectedTimelineIndex = comboBox1.SelectedIndex;
            }
        }

        /// <summary>
        /// Swaps in the timeline panel for the chosen index. The split arrow is hidden because no
        /// menu items apply to timelines.
        /// </summary>
        private void LoadTimeLinePanelOption(int selectedIndex)
        {
            RemovePanel();
            this.bioPanelOptions1.Visible = false;
            panel1.Controls.Clear();
            labelInfoText.Text = GlobalStrings.InsertOrDragTimelineEventsIntoYourDocument;
            InsertTimelinePanel panel = _presenter.GetTimelinePanel(selectedIndex);
            panel.ItemSelected += _insertObjectPanel_ItemSelected;
            _insertObjectPanel = panel;
            (_insertObjectPanel as UserControl).Dock = DockStyle.Fill;
            panel1.Controls.Add(_insertObjectPanel as UserControl);
            panel.Update(_presenter.SelectedPerson);
            splitButtonInsert.ShowSplitLine = false;
            splitButtonInsert.ShowSplit = false;
            panel1.Visible = true;
            panel3.Visible = true;
        }

        /// <summary>
        /// All three menu items are removed first and only the ones for the chosen option are added
        /// back. Insert starts disabled until ItemSelected reports a selection, except for the
        /// biography option.
        /// </summary>
        private void LoadFactPanelOption(int selectedIndex)
        {
            RemovePanel();
            this.bioPanelOptions1.Visible = false;
            panel1.Visible = true;
            panel3.Visible = true;

            //remove value from include citation menu item
            this.contextMenuStripInsert.Items.Remove(this.includeCitationToolStripMenuItem);

            //remove value from include all citation item
            this.contextMenuStripInsert.Items.Remove(this.insertAllCitationsForThisFactToolStripMenuItem);
            this.contextMenuStripInsert.Items.Remove(this.insertThisCitationToolStripMenuItem);

            //remove controls
            panel1.Controls.Clear();
            splitButtonInsert.Enabled = false;

            switch (selectedIndex)
            {
                // The biography option shows its option check boxes instead of the list and info
                // strip, and enables Insert at once.
                case 0:
                    //special personal bio panel
                    this.panel1.Visible = false;
                    this.panel3.Visible = false;
                    this.bioPanelOptions1.Visible = true;

                    InsertPersonBioPanel personBioPanel = _presenter.GetPersonBioPanel();

                    _insertObjectPanel = personBioPanel;
                    this.contextMenuStripInsert.Items.Add(this.includeCitationToolStripMenuItem);
                    this.labelInfoText.Text = GlobalStrings.InsertOrDragBiographyTextIntoYourDocument;
                    this.splitButtonInsert.Enabled = true;
                    // Applies the same rule as OnPresenterChanged, clearing the box if the feature
                    // is not enabled.
                    this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.Checked = this.bioPanelOptions1.checkBoxIncludeHistoricalWeather.Checked && this._presenter?.IsHistoricalWeatherEnabled == true;
                    break;
                case 1:
                    //note panel
                    InsertNotePanel notePanel = _presenter.GetNotePanel();
                    _insertObjectPanel = notePanel;
                    labelInfoText.Text = GlobalStrings.InsertOrDragNotesIntoYourDocument;
                    break;
                case 2:
                    //fact data panel
                    _insertObjectPanel = _presenter.GetFactDataPanel();
                    InsertFactDataPanel fPanel = _insertObjectPanel as InsertFactDataPanel;
                    fPanel.IncludeSources = this.GetIncludeCitationStatus();
                    fPanel.IncludeCitationStatusChanged += fPanel_IncludeCitationChanged;
                    this.contextMenuStripInsert.Items.Add(this.includeCitationToolStripMenuItem);
                    labelInfoText.Text = GlobalStrings.InsertOrDragFactsIntoYourDocument;
                    break;
                case 3: //InsertFactSourcePanel

                    _insertObjectPanel = _presenter.GetFactSourcePanel();
                    //add valus to include all citation
                    this.contextMenuStripInsert.Items.Add(this.insertAllCitationsForThisFactToolStripMenuItem);
                    this.contextMenuStripInsert.Items.Add(this.insertThisCitationToolStripMenuItem);
                    labelInfoText.Text = GlobalStrings.InsertOrDragCitationsIntoYourDocument;
                    break;
                default: break;
            }//switch

            // Shared docking and hookup for whichever panel was chosen; an index outside 0 to 3
            // leaves panel1 empty.
            if (_insertObjectPanel != null)
            {
                (_insertObjectPanel as UserControl).Dock = DockStyle.Fill;
                _insertObjectPanel.ItemSelected += _insertObjectPanel_ItemSelected;
                panel1.Controls.Add(_insertObjectPanel as UserControl);
                _insertObjectPanel.Update(_presenter.SelectedPerson);
            }

            // The arrow appears only when a menu item remains. For example, notes (index 1) adds
            // none, so Insert acts as a plain button.
            if (this.contextMenuStripInsert.Items.Count > 0)
            {
                splitButtonInsert.ShowSplitLine = true;
                this.splitButtonInsert.ShowSplit = true;
            }
            else
            {
                splitButtonInsert.ShowSplitLine = false;
                this.splitButtonInsert.ShowSplit = false;
            }
        }//LoadFactPanelOption

        private InsertFactDataPanel.IncludeCitationStatus GetIncludeCitationStatus()
        {
            // Combines both flags: enabled and checked gives Enabled|Checked, and both false gives
            // 0.
            InsertFactDataPanel.IncludeCitationStatus iStatus =
                (includeCitationToolStripMenuItem.Enabled ? InsertFactDataPanel.IncludeCitationStatus.Enabled : 0) |
                (includeCitationToolStripMenuItem.Checked ? InsertFactDataPanel.IncludeCitationStatus.Checked : 0);
            return iStatus;
        }

        void _insertObjectPanel_ItemSelected(object sender, EventArgs e)
        {
            // Keeps Insert enabled only while the current panel has an item to insert.
            splitButtonInsert.Enabled = _insertObjectPanel.ItemToInsert != null;
        }

        void fPanel_IncludeCitationChanged(object sender, FTM.Shared.EventArgs<InsertFactDataPanel.IncludeCitationStatus> e)
        {
            // The reverse direction: each bit of the panel's flags sets the matching menu state.
            this.includeCitationToolStripMenuItem.Checked = (e.Data & InsertFactDataPanel.IncludeCitationStatus.Checked) == InsertFactDataPanel.IncludeCitationStatus.Checked;
            this.includeCitationToolStripMenuItem.Enabled = (e.Data & InsertFactDataPanel.IncludeCitationStatus.Enabled) == InsertFactDataPanel.IncludeCitationStatus.Enabled;
        }

        private void toolStripButtonMedia_Click(object sender, EventArgs e)
        {
            // RemovePanel runs before the controls are cleared, so the old panel's handler is
            // unhooked and the panel goes back to the presenter.
            RemovePanel();
            this.bioPanelOptions1.Visible = false;
            SetButtonCheckState(toolStripButtonMedia);
            panel1.Controls.Clear();
            panel3.Visible = true;
            panel1.Visible = true;
            // Media has no sub-options, so the combo is hidden.
            comboBox1.Visible = false;
            labelInfoText.Text = GlobalStrings.DragMedia;
            labelInfoText.Visible = true;
            InsertMediaPanel panel = _presenter.GetMediaPanel();
            _insertObjectPanel = panel;
            (_insertObjectPanel as UserControl).Dock = DockStyle.Fill;
            panel.ItemSelected += _insertObjectPanel_ItemSelected;
            panel1.Controls.Add(_insertObjectPanel as UserControl);
            panel.Update(_presenter.SelectedPerson);
            splitButtonInsert.ShowSplitLine = false;
            splitButtonInsert.ShowSplit = false;
        }

        /// <summary>
        /// Restores the last timeline index and loads it through the combo handler, because setting
        /// SelectedIndex in code does not raise SelectionChangeCommitted.
        /// </summary>
        private void toolStripButtonPlaces_Click(object sender, EventArgs e)
        {
            splitButtonInsert.Enabled = false;
            SetButtonCheckState(toolStripButtonTimeline);
            comboBox1.Items.Clear();
            comboBox1.Items.AddRange(_timelineOptions);
            comboBox1.SelectedIndex = selectedTimelineIndex;
            comboBox1.Visible = true;
            toolStripComboBox1_SelectedIndexChanged(this, e);
        }

        /// <summary>
        /// Wired to Click on a CheckOnClick button, so it acts only when Facts is checked after the
        /// click.
        /// </summary>
        private void toolStripButtonFacts_CheckedChanged(object sender, EventArgs e)
        {
            if (toolStripButtonFacts.Checked)
            {
                comboBox1.Items.Clear();
                comboBox1.Items.AddRange(_factOptions);
                comboBox1.SelectedIndex = selectedFactPanelIndex;
                comboBox1.Visible = true;
                SetButtonCheckState(toolStripButtonFacts);
                toolStripComboBox1_SelectedIndexChanged(this, e);
            }
        }

        /// <summary>
        /// Nulling the field makes repeated calls do nothing.
        /// </summary>
        private void RemovePanel()
        {
            if (_insertObjectPanel != null)
            {
                _insertObjectPanel.ItemSelected -= _insertObjectPanel_ItemSelected;
                _presenter.RemovePanel(_insertObjectPanel);
                _insertObjectPanel = null;
            }
        }

        /// <summary>
        /// Wired to Click after CheckOnClick has toggled the item, and passes the new state to a
        /// fact data or biography panel; other panels ignore it.
        /// </summary>
        private void includeCitationToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (_insertObjectPanel is InsertFactDataPanel)
            {
                (_insertObjectPanel as InsertFactDataPanel).IncludeSources = this.GetIncludeCitationStatus();
            }

            if (_insertObjectPanel is InsertPersonBioPanel)
            {
                InsertPersonBioPanel ipp = _insertObjectPanel as InsertPersonBioPanel;
                ipp.IncludeCitations = this.includeCitationToolStripMenuItem.Checked;
            }
        }

        private void insertThisCitationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Inserts the fact source panel's current selection through the normal Insert path.
            toolStripButtonInsert_Click(sender, e);
        }

        private void insertAllCitationsForThisFactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sends every item of the fact source panel as one array; it does nothing for other
            // panels.
            InsertFactSourcePanel factSource = _insertObjectPanel as InsertFactSourcePanel;
            if (factSource != null)
            {
                FormattableDataObject[] items = factSource.AllInsertableItems;
                _presenter.SendObjectToTxTextEditor(items);
            }
        }

        /// <summary>
        /// Refreshes the current panel for the presenter's selected person; it does nothing when no
        /// panel is loaded.
        /// </summary>
        public void Update()
        {
            if (_insertObjectPanel != null)
            {
                _insertObjectPanel.Update(_presenter.SelectedPerson);
            }
        }
        #endregion   //  Methods 

        void StoryOptionsPanel_Load(object sender, EventArgs e)
        {
            // Simulates a user click so Facts mode and its remembered option load on first
            // display.
            toolStripButtonFacts.PerformClick();
        }

        public void InitView()
        {
            toolStripButtonFacts.PerformClick();
        }

        /// <summary>
        /// Keeps panel1 directly under the info strip. Its height shrinks or grows by the options
        /// height, for example 300 becomes 180 with 120-high options visible.
        /// </summary>
        private void panel3_LocationChanged(object sender, EventArgs e)
        {
            this.panel1.Top = this.panel3.Top + this.panel3.Height;
            if (this.bioPanelOptions1.Visible)
                this.panel1.Height = this.panel1.Height - this.bioPanelOptions1.Height;
            else
                this.panel1.Height = this.panel1.Height + this.bioPanelOptions1.Height;
        }

        private void labelInfoText_setTooltip(object sender, EventArgs e)
        {
            // Shows the full text as a tooltip only when the label is wider than its strip; an
            // empty string removes the tooltip.
            if (this.labelInfoText.Width > this.panel3.Width)
                this.toolTip1.SetToolTip(this.labelInfoText, this.labelInfoText.Text);
            else
                this.toolTip1.SetToolTip(this.labelInfoText, "");
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components and the presenter, then releases the current panel
            // through RemovePanel.
            if (disposing && (components != null))
            {
                components.Dispose();
                _presenter.Dispose();
                RemovePanel();
            }
            base.Dispose(disposing);
        }
    }   //  StoryOptionsPanel
}
