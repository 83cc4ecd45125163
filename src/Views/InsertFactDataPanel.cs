/*
 * Fills the bottom area for the fact selected in listView1 with one stacked panel per way the fact
 * can be inserted: description, place, date, full data and a sentence. Sentences for facts with
 * both a date and a place get a panel that can add historical weather. Entering a panel makes it
 * the selection, and a left press on it drags ItemToInsert into the story. ItemToInsert builds an
 * InsertableDataItem from that panel's format settings. The "include source" menu item is mirrored
 * in IncludeSources and decides whether citation IDs go with the item. Any change to the list
 * selection clears the current panel and rebuilds every panel.
 */
using System;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.Data;
using FTM.Shared;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using FTM.Shared.PersonFormatUtilities;
using FTM.UI.Common;
using SharedFTMSecure;
using FTM.Shared.Controls.FullTextEditor;

namespace FTM.Media.Views
{
    [System.ComponentModel.ToolboxItem(false)]
    public class InsertFactDataPanel : BaseInsertFactDataPanel
    {
        Panel _factControlPanel;
        IFactDisplayPanel _selectedPanel = null;

        /// <summary>
        /// Raised on every change to the include-source menu item's Checked or Enabled state, and
        /// carries the combined flags.
        /// </summary>
        public event EventHandler<FTM.Shared.EventArgs<IncludeCitationStatus>> IncludeCitationStatusChanged;

        #region IncludeCitationStatus

        /// <summary>
        /// Flags that combine freely: 0 is neither, 1 is checked only, 2 is enabled only, 3 is
        /// both.
        /// </summary>
        [Flags]
        public enum IncludeCitationStatus
        {
            Checked = 1,
            Enabled = 2,
        }

        #endregion

        /// <summary>
        /// Starts enabled and unchecked, which matches the menu item's initial state.
        /// </summary>
        IncludeCitationStatus _includeSources = IncludeCitationStatus.Enabled;

        ToolStripMenuItem _includeSourcesMenuItem;

        public InsertFactDataPanel()
        {
            InitializeComponent();

            _factControlPanel = new Panel();
            _factControlPanel.Dock = DockStyle.Fill;
            _factControlPanel.BackColor = Color.White;
            _factControlPanel.AutoScroll = true;
            _factControlPanel.Leave += new EventHandler(_factControlPanel_Leave);
            _factControlPanel.Click += new EventHandler(_factControlPanel_Click);
            AddControlToBottomPanel(_factControlPanel);

            listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);

            // menu items

            _includeSourcesMenuItem = new ToolStripMenuItem(GlobalStrings.IncludeSource);
            _includeSourcesMenuItem.CheckOnClick = true;
            _includeSourcesMenuItem.CheckedChanged += new EventHandler(_includeSourcesMenuItem_CheckedChanged);
            // Enabling or disabling the item also counts as a status change, so both events share
            // one handler.
            _includeSourcesMenuItem.EnabledChanged += new EventHandler(_includeSourcesMenuItem_CheckedChanged);
            ContextMenuStrip.Items.Add(_includeSourcesMenuItem);
        }

        /// <summary>
        /// A click on empty space in the panel area clears the selection. The selected panel is
        /// focused first so that moving focus to the container raises its Leave handler, and
        /// ItemToInsert then returns null.
        /// </summary>
        void _factControlPanel_Click(object sender, EventArgs e)
        {
            if (_selectedPanel != null)
            {
                _selectedPanel.Focus();
                _selectedPanel = null;
                _factControlPanel.Focus();
                OnItemSelected();
            }
        }

        void _factControlPanel_Leave(object sender, EventArgs e)
        {
            // Keeps the last chosen panel painted in highlight colours once focus moves outside
            // the panel area.
            if (_selectedPanel != null)
                _selectedPanel.SetInactive();
        }

        void _includeSourcesMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // IncludeSources, which ItemToInsert reads, takes the menu's state only on this path,
            // that is, only while a handler is attached.
            if (IncludeCitationStatusChanged != null)
            {
                IncludeCitationStatusChanged(this, new FTM.Shared.EventArgs<IncludeCitationStatus>(GetIncludeCitationStatus()));
                IncludeSources = GetIncludeCitationStatus();
            }
        }

        /// <summary>
        /// Reads the menu item back into flags. Enabled and checked gives 2 | 1 = 3, and disabled
        /// but checked gives 1.
        /// </summary>
        IncludeCitationStatus GetIncludeCitationStatus()
        {
            int e = (_includeSourcesMenuItem.Enabled) ? (int)IncludeCitationStatus.Enabled : 0;
            IncludeCitationStatus i = (_includeSourcesMenuItem.Checked) ? IncludeCitationStatus.Checked : default(IncludeCitationStatus);
            return (IncludeCitationStatus)(e | (int)i);
        }

        /// <summary>
        /// Rebuilds the list for a person while keeping the chosen fact. Its ID is saved before
        /// base.Update and then searched for by ID. A not-found ID, or the -1 sentinel for "nothing
        /// selected", leaves index at 0, so the first item is chosen. An empty list ends with no
        /// selection.
        /// </summary>
        public override void Update(IPerson person)
        {
            int index = 0;
            FactID selectedFactID = (FactID)(-1);
            if (listView1.SelectedIndices.Count > 0)
            {
                selectedFactID = ((listView1.SelectedItems[0].Tag as IFact)).ID;
            }

            base.Update(person);

            if ((int)selectedFactID > 0)
            {
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    if ((listView1.Items[i].Tag as IFact).ID == selectedFactID)
                    {
                        index = i;
                        break;
                    }
                }
            }

            // Clearing and re-adding the index raises SelectedIndexChanged, so the data panels are
            // rebuilt even when the same fact is chosen again.
            listView1.SelectedIndices.Clear();

            if (listView1.Items.Count > index)
                listView1.SelectedIndices.Add(index);
        }

        #region Properties

        public IncludeCitationStatus IncludeSources
        {
            get { return _includeSources; }
            // Pushes both flags onto the menu item. This can raise its changed events, which
            // report the same status again.
            set 
            { 
                _includeSources = value;
                _includeSourcesMenuItem.Checked = (value & IncludeCitationStatus.Checked) == IncludeCitationStatus.Checked;
                _includeSourcesMenuItem.Enabled = (value & IncludeCitationStatus.Enabled) == IncludeCitationStatus.Enabled;
            }
        }

        #endregion

        /// <summary>
        /// Plain panel for one format of a fact. Its Enter and MouseDown are routed to this class,
        /// so entering it selects it and pressing on it drags or opens the shared menu.
        /// </summary>
        private IFactDisplayPanel CreatePanel(string title, IFact fact, string formatString, IFormatProvider formatProvider)
        {
            FactDisplayPanel panel = new FactDisplayPanel()
            {
                PanelObject = fact,
                FormatString = formatString,
                FormatProvider = formatProvider,
                Title = title,
                Dock = DockStyle.Top
            };

            panel.Enter += new EventHandler(dataPanel_Enter);
            panel.MouseDown += new MouseEventHandler(dataPanel_MouseDown);
            panel.ContextMenuStrip = ContextMenuStrip;

            return panel;
        }

        /// <summary>
        /// Same wiring as CreatePanel, but the panel gets the presenter's HistoricalWeatherManager.
        /// </summary>
        private IFactDisplayPanel CreateFactPanel(string title, IFact fact, string formatString, IFormatProvider formatProvider)
        {
            FactWithHistoricalWeatherDisplayPanel panel = new FactWithHistoricalWeatherDisplayPanel()
            {
                PanelObject = fact,
                HistoricalWeatherManager = Presenter.HistoricalWeatherManager,
                FormatString = formatString,
                FormatProvider = formatProvider,
                Title = title,
                Dock = DockStyle.Top
            };

            panel.Enter += new EventHandler(dataPanel_Enter);
            panel.MouseDown += new MouseEventHandler(dataPanel_MouseDown);
            panel.ContextMenuStrip = ContextMenuStrip;

            return panel;
        }

        void dataPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Starts the drag with whatever ItemToInsert builds from the currently selected
                // panel.
                DoDragDrop(ItemToInsert, DragDropEffects.All);
            }

            if (e.Button == MouseButtons.Right)
            {
                // Opens the shared menu at the click point, in the sender's coordinates.
                ContextMenuStrip.Show(sender as Control, e.X, e.Y);
            }
        }

        void dataPanel_Enter(object sender, EventArgs e)
        {
            // The panel that was selected before repaints itself from its own focus state before
            // the new panel replaces it.
            if (_selectedPanel != null)
                _selectedPanel.SetActive();
            _selectedPanel = sender as IFactDisplayPanel;
            OnItemSelected();
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old panel no longer exists after the rebuild, so the selection is dropped before
            // listeners are told.
            _selectedPanel = null;
            OnItemSelected();
            UpdateDataPanels();
        }

        /// <summary>
        /// The panels stay in a fixed order: description, place, date, data, sentence. Each is
        /// created only when it would have content. A null Tag stops the rebuild with the area left
        /// empty.
        /// </summary>
        private void UpdateDataPanels()
        {
            Control[] oldPanels = _factControlPanel.Controls.Cast<Control>().ToArray();
            _factControlPanel.Controls.Clear();
            foreach (Control oldPanel in oldPanels)
                oldPanel.Dispose();
            IFactDisplayPanel last = null;

            if (listView1.SelectedItems.Count > 0)
            {
                IFact fact = listView1.SelectedItems[0].Tag as IFact;
                IFact preferred = Presenter.SelectdPerson.Facts.GetPreferred(SharedFTMSDK.FactTypeID.BIRTH);

                if (fact == null)
                    return;

                // The description and sentence panels are skipped for the person's preferred birth
                // fact; the place, date and data panels are still built for it.
                if (!String.IsNullOrEmpty(fact.Text) && fact != preferred)
                {
                    last = CreatePanel(GlobalStrings.Description, fact, "t", null);
                    if (last as Control != null)
                        _factControlPanel.Controls.Add(last as Control);
                }

                if (fact.Place != null)
                {
                    last = CreatePanel(GlobalStrings.Place, fact, "p", null);
                    if (last as Control != null)
                        _factControlPanel.Controls.Add(last as Control);
                }

                if (fact.Date != null)
                {
                    last = CreatePanel(GlobalStrings.Date, fact, "d", null);
                    if (last as Control != null)
                        _factControlPanel.Controls.Add(last as Control);
                }

                if (!String.IsNullOrEmpty(fact.ToString()))
                {
                    // An empty format string means FactDisplayPanel falls back to the fact's plain
                    // ToString.
                    last = CreatePanel(GlobalStrings.Data, fact, string.Empty, null);
                    if (last as Control != null)
                        _factControlPanel.Controls.Add(last as Control);
                }

                if (fact != preferred)
                {
                    CustomFactSentenceFormatInfo context = new CustomFactSentenceFormatInfo();
                    context.RootPerson = Presenter.SelectdPerson;

                    // The sentence is rendered once here; the finished text becomes the panel's
                    // FormatString and the context becomes its FormatProvider.
                    string factString = fact.ToString(fact.Type.SentenceFormat, context);
                    if (!String.IsNullOrEmpty(factString))
                    {
                        // Only fact types flagged with both Date and Location get the weather
                        // panel.
                        if (fact.Type.Info.HasFlag(FactTypeInfo.Date) && fact.Type.Info.HasFlag(FactTypeInfo.Location))
                            last = CreateFactPanel(GlobalStrings.Sentence, fact, factString, context);
                        else
                            last = CreatePanel(GlobalStrings.Sentence, fact, factString, context);

                        if (last as Control != null)
                            _factControlPanel.Controls.Add(last as Control);
                    }
                }

            }

            if (last != null)
                last.Focus();
        }


        /// <summary>
        /// Null when no panel is selected or the panel is not showing a fact.
        /// </summary>
        public override object ItemToInsert
        {
            get
            {
                if (_selectedPanel == null)
                    return null;

                InsertableDataItem toInsert = new InsertableDataItem();
                IFact fact = _selectedPanel.PanelObject as IFact;
                if (fact == null)
                    return null;

                if (fact is Fact)
                {
                    // For Fact instances the item points at the list group's owner instead of the
                    // fact: a group with no Tag means the selected person, and an IRelationship
                    // tag means that relationship.
                    object group = listView1.SelectedItems[0].Group.Tag;
                    if (group == null)
                    {
                        var person = Presenter.SelectdPerson;
                        toInsert.ObjectId = person.ID.ToString();
                        toInsert.ObjectType = SmartStoryObjectType.Person;
                    }
                    else if (group is IRelationship)
                    {
                        IRelationship relationship = group as IRelationship;
                        toInsert.ObjectId = relationship.ID.ToString();
                        toInsert.ObjectType = SmartStoryObjectType.Relationship;
                    }
                    // The panel's format string is prefixed with "autoID" for this kind of
                    // reference.
                    toInsert.FormatString = "autoID" + _selectedPanel.FormatString;
                    toInsert.FormatProvider = _selectedPanel.FormatProvider;
                }
                else
                {
                    toInsert.ObjectId = fact.ID.ToString();
                    toInsert.ObjectType = SmartStoryObjectType.Fact;
                    toInsert.FormatString = _selectedPanel.FormatString;
                    toInsert.FormatProvider = _selectedPanel.FormatProvider;
                    toInsert.UseHistoricalWeather = _selectedPanel.UseHistoricalWeather;
                    // Stores a SHA1 hash of the fact with the reference.
                    toInsert.FactHash = SmartStoryTextFieldHelper.GetFactHash(fact, HashStandard.SHA1);

                    if (toInsert.UseHistoricalWeather)
                    {
                        // With weather, Location is the length of the format string, 0 if it is
                        // null, so a 42-character sentence gives 42. Without weather both Location
                        // and Length are 0.
                        toInsert.Location = toInsert.FormatString?.Length ?? 0;
                        toInsert.Length = 0;
                    }
                    else
                    {

                        toInsert.Location = 0;
                        toInsert.Length = 0;
                    }

                    if ((IncludeSources & IncludeCitationStatus.Checked) == IncludeCitationStatus.Checked)
                    {
                        // When the Checked flag is set, the IDs of all the fact's citations are
                        // added as strings, in the order GetAll returns them.
                        var citationIDs = (fact as ICitationContainer).Citations.GetAll().Select(c => c.ID.ToString());
                        toInsert.citationIDs = citationIDs.ToArray();
                    }
                }


                return new FormattableDataObject(toInsert);
            }
        }
    }
}
