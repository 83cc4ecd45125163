/*
 * Shows a person's life events in a two-column grid and lets the user pick or drag one of them as
 * an insertable item. UpdateView and BuildEventList collect the person's own dated facts and those
 * of their relationships. RefreshTimeline then adds family and historical events, filtered by the
 * birth and death dates that BuildEstimatedBirthDeathDates puts in shared fields. Selecting a grid
 * row fills panel1 with detail panels for that fact. The last panel added, or the one the user
 * enters, becomes _selectedPanel, which ItemToInsert wraps into a FormattableDataObject for
 * insertion or drag and drop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using FTM.Shared.Controls.FullTextEditor;
using  FTM.UI.Common;
using FTM.UI.Design;

using Microsoft.Practices.ObjectBuilder;

using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views
{
    /// <summary>
    /// A hidden toolbox control whose presenter is injected through the Presenter setter. The grid
    /// is read-only, with single full-row selection, and each row's Tag holds the TimelineEventItem
    /// it shows.
    /// </summary>
    [ToolboxItem(false)]
    public class InsertTimelinePanel : UserControl, ITextItemReportInsertObjectPanel
    {
        #region private fields

        /// <summary>
        /// Written by BuildEstimatedBirthDeathDates and read by IsInRange and RefreshTimeline.
        /// Either field may be null when the person's dates can't be worked out.
        /// </summary>
        TaldaTor.Shared.Interfaces.IDate dateBirth;
        TaldaTor.Shared.Interfaces.IDate dateDeath;
        /// <summary>
        /// The detail panel whose fact and format ItemToInsert uses. It is null when no panel is
        /// chosen, and a grid selection change resets it.
        /// </summary>
        private IFactDisplayPanel _selectedPanel;
        /// <summary>
        /// Set only through the Presenter setter, and disposed together with this control.
        /// </summary>
        private TextItemReportInsertObjectPanelPresenter _presenter;

        /// <summary>
        /// The selected person's own and relationship facts, rebuilt by BuildEventList on every
        /// UpdateView call and reused by RefreshTimeline.
        /// </summary>
        List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem> _eventList = new List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem>();
        readonly int MAX_AGE = DataChecker.DeathAgeQuestionable;

        #endregion private fields

        #region constructors

        /// <summary>
        /// Wires the designer controls, then sizes grid rows and hooks the detail area's focus
        /// events.
        /// </summary>
        public InsertTimelinePanel()
        {
            InitializeComponent();
            // Rows are 2.5 font heights tall so that both lines of each cell fit. Each cell holds
            // year and age, or event label and name, separated by a newline.
            dataGridView1.RowTemplate.Height = (int)(dataGridView1.Font.GetHeight() * 2.5);
            panel1.Leave += new EventHandler(panel1_Leave);
            panel1.Click += new EventHandler(panel1_Click);
        }

        /// <summary>
        /// Clicking empty space in the detail area drops the current choice. The selected panel is
        /// focused first, then panel1, and listeners are told, so that ItemToInsert now returns
        /// null.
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

        /// <summary>
        /// When focus leaves the detail area, the chosen panel is shown as inactive but stays
        /// selected.
        /// </summary>
        void panel1_Leave(object sender, EventArgs e)
        {
            if (_selectedPanel != null)
            {
                _selectedPanel.SetInactive();
            }
        }
        #endregion constructors

        #region public methods

        /// <summary>
        /// ObjectBuilder injects a new presenter here. The setter links the presenter back to this
        /// view so it can push updates through Update.
        /// </summary>
        [CreateNew]
        public TextItemReportInsertObjectPanelPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// Raised whenever the selection may have changed, so subscribers can read ItemToInsert
        /// again.
        /// </summary>
        void OnItemSelected()
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, EventArgs.Empty);
            }
        }
        public event EventHandler ItemSelected;

        /// <summary>
        /// Builds the insertable object from the selected panel, or returns null when there is
        /// none. The object id, type and hash come from the fact, and the format and weather
        /// settings come from the panel.
        /// </summary>
        public object ItemToInsert
        {
            get
            {
                if (_selectedPanel == null)
                {
                    return null;
                }
                object value = _selectedPanel.PanelObject;
                // HistoricalFact is tested before IFact because a historical fact is also passed
                // on as an IFact. It must be identified by its Title rather than by its ID. A
                // panel object that is neither type leaves the id, type and hash unset.
                InsertableDataItem data = new InsertableDataItem();

                // Build for the object id, type and hash
                if (value is HistoricalFact)
                {
                    data.ObjectId = (value as HistoricalFact).Title;
                    data.ObjectType = SmartStoryObjectType.Fact;
                    data.FactHash = SmartStoryTextFieldHelper.GetFactHash(value as IFact, SharedFTMSecure.HashStandard.SHA512);
                }
                else if (value is IFact)
                {
                    data.ObjectId = (value as IFact).ID.ToString();
                    data.ObjectType = SmartStoryObjectType.Fact;
                    data.FactHash = SmartStoryTextFieldHelper.GetFactHash(value as IFact, SharedFTMSecure.HashStandard.SHA512);
                }

                data.FormatString = _selectedPanel.FormatString;
                data.FormatProvider = _selectedPanel.FormatProvider;
                data.UseHistoricalWeather = _selectedPanel.UseHistoricalWeather;
                // With historical weather the location is the end of the format string. For
                // example, a format string of length 12 gives Location 12, and a null format
                // string gives 0. Without weather the location is always 0.
                if (data.UseHistoricalWeather)
                {
                    data.Location = (null == data.FormatString) ? 0 : data.FormatString.Length;
                }
                else
                {
                    data.Location = 0;
                }
                return new FormattableDataObject(data);
            }
        }

        /// <summary>
        /// Rebuilds the whole timeline for the given person and tries to keep the same row position
        /// selected. It does nothing while the control has no parent.
        /// </summary>
        public void UpdateView(IPerson person)
        {
            if (this.Parent == null)
            {
                return;
            }

            // The list is copied before disposing, because disposing a control removes it from the
            // Controls collection being walked.
            foreach (Control oldPanel in panel1.Controls.Cast<Control>().ToList())
            {
                oldPanel.Dispose();
            }
            panel1.Controls.Clear();
            int selectedRowIndex = 0;

            // Only the row index is kept, not the event. After a rebuild the same position may
            // hold a different event.
            if (dataGridView1.SelectedRows.Count > 0)
            {
                selectedRowIndex = dataGridView1.SelectedRows[0].Index;
            }

            BuildEventList(person);
            RefreshTimeline();

            // Clearing the selection raises SelectionChanged, which resets _selectedPanel. If the
            // old index is past the new row count, for example index 5 with only 3 rows, no row is
            // selected again.
            dataGridView1.ClearSelection();
            if (dataGridView1.RowCount > selectedRowIndex)
            {
                dataGridView1.Rows[selectedRowIndex].Selected = true;
            }
        }

        /// <summary>
        /// Entry point used by the presenter; it only forwards to UpdateView.
        /// </summary>
        public void Update(IPerson person)
        {
            UpdateView(person);
        }

        /// <summary>
        /// Chooses the extra rows in RefreshTimeline: 1 adds family events, 2 adds historical
        /// events, 3 adds both. Any other value shows only the person's own and relationship facts.
        /// </summary>
        public int SelectedDisplayOption { get; set; }

        /// <summary>
        /// Repopulates the grid from _eventList and, depending on SelectedDisplayOption, from
        /// family and history lookups, then sorts it. The person's own events are always added
        /// without a date-range check.
        /// </summary>
        private void RefreshTimeline()
        {
            dataGridView1.Rows.Clear();

            foreach (TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem eventItem in _eventList)
            {
                InsertTimelineEvent(eventItem, "A", true);
            }

            // BuildEstimatedBirthDeathDates is called here for its side effect of setting
            // dateBirth and dateDeath before the range checks.
            if ((SelectedDisplayOption == 1) ||
                (SelectedDisplayOption == 3))
            {
                BuildEstimatedBirthDeathDates();

                foreach (TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem eventItem in GetFamilyList())
                {
                    // Family events are limited to the lifespan only when both dates are known. If
                    // either is missing, every family event is shown.
                    InsertTimelineEvent(eventItem, "Y", (dateBirth == null || dateDeath == null));
                }
            }

            if ((SelectedDisplayOption == 2) ||
                (SelectedDisplayOption == 3))
            {
                // History rows are added only when the birth and death dates could be built,
                // because each one is range-checked against them.
                if (BuildEstimatedBirthDeathDates())
                {
                    List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem> eventList;
                    eventList = GetHistoryList();
                    foreach (TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem timeEntry in eventList)
                    {
                        InsertTimelineEvent(timeEntry, "Z", false);
                    }
                }
            }

            // Sorts on the first column's text, which starts with the year. Rows therefore sort as
            // strings by year and then age, not by full date.
            dataGridView1.Sort(dataGridView1.Columns[0], System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// Returns the person's age at eventDate as text, or null when there is no birth date or
        /// event date, when the event is not after the birth, or when anything throws.
        /// </summary>
        private string CalculateAge(IDate eventDate)
        {
            try
            {
                if (_presenter.SelectdPerson.Birth != null
                    && _presenter.SelectdPerson.Birth.Date != null && eventDate != null)
                {
                    // A result of zero or more means the birth is on or after the event, so no age
                    // is shown for events before or on the birth date.
                    var bithDateCompareResult = _presenter.SelectdPerson.Birth.Date.CompareTo(eventDate);

                    if (bithDateCompareResult >= 0)
                    {
                        return null;
                    }

                    // Age works on SDNDate values. A date of another type makes the cast throw,
                    // and the catch below turns that into a null age.
                    SDNDate birth = (SDNDate)_presenter.SelectdPerson.Birth.Date;
                    SDNDate currentEvent = (SDNDate)eventDate;

                    Age eventAge = new Age(birth, currentEvent);

                    return eventAge.ToString();
                }
            }
            catch (Exception)
            {
                // No-op
            }
            return null;
        }

        /// <summary>
        /// For a single date, tests whether it falls within dateBirth to dateDeath, both ends
        /// included. For a date range, tests whether it overlaps the given span.
        /// </summary>
        private bool IsInRange(IDate beginDate, IDate endDate, IDate testDate)
        {
            // If testDate is a range check for overlap of the two ranges
            if (testDate is IRange<IDate>)
            {
                IRange<IDate> range = testDate as IRange<IDate>;
                // Two spans overlap when each one begins no later than the other ends. For
                // example, a life from 1850 to 1910 overlaps a range from 1900 to 1920 but not one
                // from 1911 to 1920.
                return ((0 >= beginDate.CompareTo(range.End)) &&
                        (0 <= endDate.CompareTo(range.Begin)));
            }

            // Else just check if [beginDate, endDate] contains testDate.
            return ((0 >= dateBirth.CompareTo(testDate)) &&
                    (0 <= dateDeath.CompareTo(testDate)));
        }

        /// <summary>
        /// Adds one grid row for item and returns it. It returns null when the event is out of
        /// range, is already listed, or has no date. bDoNoCompare skips the lifespan check.
        /// </summary>
        protected DataGridViewRow InsertTimelineEvent(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem item, string sortType, bool bDoNoCompare)
        {
            DataGridViewRow newRow = null;
            // Insert items only in the bio range
            if (bDoNoCompare || IsInRange(dateBirth, dateDeath, item.Fact.Date))
            {
                // Add the entry only if one does not exist already
                bool found = false;
                // Duplicates are found by scanning every row and comparing facts with Equals. This
                // is why a fact present both in _eventList and in a family list appears only once,
                // with the first label added.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    var thisFact = (row.Tag as TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem).Fact;
                    if (thisFact.Equals(item.Fact))
                    {
                        found = true;
                    }
                }

                // Facts without a date are dropped because the first column is built from the
                // date's year.
                if (!found && item.Fact.Date != null)
                {
                    string eventName = "";
                    // A person's name takes precedence over a historical title when both are
                    // present.
                    if (item.Fact is TaldaTor.Shared.HistoricalFact)
                    {
                        eventName = (item.Fact as TaldaTor.Shared.HistoricalFact).Title;
                    }
                    if (item.Person != null)
                    {
                        eventName = item.Person.ToString();
                    }
                    // A relation such as a kinship label is shown in parentheses after the fact
                    // type, and omitted when empty.
                    string relation = String.IsNullOrEmpty(item.Relation) ? "" : String.Format(" ({0})", item.Relation);
                    // The first cell is the year, a newline, and the age. When CalculateAge
                    // returns null, the concatenation leaves just the year and a trailing newline.
                    int rowNum = dataGridView1.Rows.Add(new object[] {
                        item.Fact.Date.Year + "\n" + CalculateAge(item.Fact.Date),
                        String.Format("{0}{1}\n{2}", item.Fact.Type.Label, relation, eventName) });
                    newRow = dataGridView1.Rows[rowNum];
                    newRow.Tag = item;
                }
            }
            return newRow;
        }

        /// <summary>
        /// Returns a filter that keeps facts whose type info has the HasDate bit set, tested with a
        /// bitwise AND.
        /// </summary>
        private Predicate<IFact> HasDate()
        {
            return delegate (IFact f)
            {
                return ((int)f.Type.Info & (int)FactTypeInfo.HasDate) > 0;
            };
        }
        /// <summary>
        /// Refills _eventList with the selected person's dated facts, tagged as Fact. It then adds
        /// the dated facts of each of the person's relationships, tagged as Group and carrying the
        /// other partner.
        /// </summary>
        private void BuildEventList(IPerson selectedPerson)
        {
            _eventList.Clear();

            TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem timelineEvent;

            // Get the facts associated with selectedPerson
            foreach (IFact fact in selectedPerson.Facts.FindAll(HasDate()))
            {
                timelineEvent = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Fact, fact);
                _eventList.Add(timelineEvent);
            }
            // Get the facts associted with the persons related to selectedPerson
            foreach (IRelationship relationship in selectedPerson.GetRelationships(false))
            {
                IPerson otherPerson;
                foreach (IFact fact in relationship.Facts.FindAll(HasDate()))
                {
                    // Whoever is not the selected person, judged by Equals against Primary,
                    // becomes the partner shown for the relationship fact.
                    if (selectedPerson.Equals(relationship.Primary))
                    {
                        otherPerson = relationship.Secondary;
                    }
                    else
                    {
                        otherPerson = relationship.Primary;
                    }
                    timelineEvent = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Group, fact, otherPerson, relationship, null);
                    _eventList.Add(timelineEvent);
                }
            }
        }
        #endregion public methods

        #region protected methods

        /// <summary>
        /// Sets dateBirth and dateDeath through the shared utility and returns its success flag.
        /// RefreshTimeline and IsInRange read the fields afterwards, so this must run before any
        /// range check.
        /// </summary>
        protected bool BuildEstimatedBirthDeathDates()
        {
            // First try to extract birth and death data from the data set itself
            bool res = FTM.Shared.Utils.BuildEstimatedBirthDeathDates(_presenter.SelectdPerson, out dateBirth, out dateDeath);

            //Check if we are not able to extract birth and death data from the data set,
            //we need estimate it.
            if (dateBirth == null && dateDeath == null)
            {
                List<IDate> eventDateList = new List<IDate>();

                foreach (var eventItem in _eventList)
                {
                    if (eventItem.Fact.Date != null)
                    {
                        eventDateList.Add(eventItem.Fact.Date);
                    }
                }

                if (eventDateList.Count > 0)
                {
                    IDate estimatedDate = null;

                    if (estimatedDate != null)
                    {
                        this.dateBirth = TaldaTor.Shared.Date.CreateInstance(SDNDate.Encode(estimatedDate.Year - MAX_AGE / 2, estimatedDate.Month, estimatedDate.Day));
                        this.dateDeath = TaldaTor.Shared.Date.CreateInstance(SDNDate.Encode(estimatedDate.Year + MAX_AGE / 2, estimatedDate.Month, estimatedDate.Day));
                        res = true;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Collects birth, marriage and death events of parents, spouses or partners, and children
        /// of the selected person. Each event is added only when the fact, its date and its year
        /// are all non-null.
        /// </summary>
        public List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem> GetFamilyList()
        {
            TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem tObject;
            //all events would be appended to the result list
            List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem> result = new List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem>();

            //Event of parents
            var parents = _presenter.SelectdPerson.GetParents();
            // The parent relationship list is null-checked, and an empty list simply adds no
            // parent events.
            if (null != parents)
            {

                foreach (var relate in parents)
                {
                    // Primary and Secondary are labelled with the ToKinship codes F and M by their
                    // place in the relationship, not by their sex.
                    if (null != relate.Primary)
                    {
                        //Build Father's event
                        string relation = TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("F"));
                        if ((null != relate.Primary.Birth) && (null != relate.Primary.Birth.Date))
                        {
                            if (relate.Primary.Birth.Date.Year != null)
                            {
                                tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                    , relate.Primary.Birth, relate.Primary, relate, relation);
                                result.Add(tObject);
                            }
                        }
                        if ((null != relate.Primary.Marriage) && (null != relate.Primary.Marriage.Date))
                        {
                            if (relate.Primary.Marriage.Date.Year != null)
                            {
                                tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                    , relate.Primary.Marriage, relate.Primary, relate, relation);
                                result.Add(tObject);
                            }
                        }
                        if ((null != relate.Primary.Death) && (null != relate.Primary.Death.Date))
                        {
                            if (relate.Primary.Death.Date.Year != null)
                            {
                                tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                    , relate.Primary.Death, relate.Primary, relate, relation);
                                result.Add(tObject);
                            }
                        }
                    }

                    if (null != relate.Secondary)
                    {
                        //Build Mother's event
                        string relation = TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("M"));
                        if ((null != relate.Secondary.Birth) && (null != relate.Secondary.Birth.Date))
                        {
                            if (relate.Secondary.Birth.Date.Year != null)
                            {
                                tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                    , relate.Secondary.Birth, relate.Secondary, relate, relation);
                                result.Add(tObject);
                            }
                        }
                        if ((null != relate.Secondary.Marriage) && (null != relate.Secondary.Marriage.Date))
                        {
                            if (relate.Secondary.Marriage.Date.Year != null)
                            {
                                tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                    , relate.Secondary.Marriage, relate.Secondary, relate, relation);
                                result.Add(tObject);
                            }
                        }
                        if ((null != relate.Secondary.Death) && (null != relate.Secondary.Death.Date))
                        {
                            if (relate.Secondary.Death.Date.Year != null)
                            {
                                tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                    , relate.Secondary.Death, relate.Secondary, relate, relation);
                                result.Add(tObject);
                            }
                        }
                    }
                }
            }

            //Event of spouse
            var spouses = _presenter.SelectdPerson.GetRelationships(false);
            if (null != spouses)
            {

                foreach (var relate in spouses)
                {
                    // The other party is the first of Primary and Secondary that is not the
                    // selected person. If neither qualifies, otherPerson stays null and no partner
                    // events are added, though children are still listed.
                    IPerson otherPerson = null;
                    if ((relate.Primary != null)
                        && (!_presenter.SelectdPerson.Equals(relate.Primary)))
                    {
                        otherPerson = relate.Primary;
                    }
                    else if ((relate.Secondary != null)
                        && (!_presenter.SelectdPerson.Equals(relate.Secondary)))
                    {
                        otherPerson = relate.Secondary;
                    }
                    // The partner's label comes from the relationship's Nature, formatted and then
                    // made proper case.
                    string relation = RelationshipFormatInfo.Format(relate.Nature);

                    //Build spouse's event
                    if ((null != otherPerson) && (null != otherPerson.Birth) && (null != otherPerson.Birth.Date))
                    {
                        if (otherPerson.Birth.Date.Year != null)
                        {
                            tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                , otherPerson.Birth, otherPerson, relate, TaldaTor.Shared.StringExtensions.ToProper(relation));
                            result.Add(tObject);
                        }
                    }

                    if ((null != otherPerson) && (null != otherPerson.Death) && (null != otherPerson.Death.Date))
                    {
                        if (otherPerson.Death.Date.Year != null)
                        {
                            tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative
                                , otherPerson.Death, otherPerson, relate, TaldaTor.Shared.StringExtensions.ToProper(relation));
                            result.Add(tObject);
                        }
                    }

                    //Event of children
                    var children = _presenter.SelectdPerson.GetChildren(relate);
                    // Children are looked up per relationship, so a child appears under each
                    // relationship that returns them. Later duplicates are then dropped by
                    // InsertTimelineEvent.
                    if (null != children)
                    {
                        foreach (var child in children)
                        {               
                            //Build child's birth
                            if ((null != child.Person.Birth) && (null != child.Person.Birth.Date))
                            {
                                if (child.Person.Birth.Date.Year != null)
                                {
                                    // Child events carry no relationship object. The label is the
                                    // S kinship for a male child and the D kinship for any other
                                    // sex value.
                                    tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative, child.Person.Birth, child.Person, null
                                        , child.Person.Sex == TaldaTor.Shared.Interfaces.Sex.Male ? TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("S")) :
                                        TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("D")));
                                    result.Add(tObject);
                                }
                            }
                            //Build child's marriage
                            if ((null != child.Person.Marriage) && (null != child.Person.Marriage.Date))
                            {
                                if (child.Person.Marriage.Date.Year != null)
                                {
                                    tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative, child.Person.Marriage, child.Person, null
                                        , child.Person.Sex == TaldaTor.Shared.Interfaces.Sex.Male ? TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("S")) :
                                        TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("D")));
                                    result.Add(tObject);
                                } 
                            }
                            //Build child's death
                            if ((null != child.Person.Death) && (null != child.Person.Death.Date))
                            {
                                if (child.Person.Death.Date.Year != null)
                                {
                                    tObject = new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.Relative, child.Person.Death, child.Person, null
                                        , child.Person.Sex == TaldaTor.Shared.Interfaces.Sex.Male ? TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("S")) :
                                        TaldaTor.Shared.StringExtensions.ToProper(TaldaTor.Shared.StringExtensions.ToKinship("D")));
                                    result.Add(tObject);
                                } 
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps each historical fact that the shared utility returns for the selected person as a
        /// History timeline item.
        /// </summary>
        public List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem> GetHistoryList()
        {
            List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem> result = new List<TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem>();

            foreach (HistoricalFact historyFact in FTM.Shared.Utils.GetHistoricalFactListForPerson(_presenter.SelectdPerson))
            {
                result.Add(new TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem(TaldaTor.Shared.Data.FactServiceAgent.TimelineEventType.History, historyFact));
            }
            return result;
        }

        #endregion protected methods

        #region private methods
        /// <summary>
        /// Builds a plain detail panel docked at the top. Its Enter and MouseDown are hooked so
        /// that entering selects it and a left press starts a drag.
        /// </summary>
        private IFactDisplayPanel CreatePanel(string title, IFact fact, string formatString, IFormatProvider formatProvider)
        {
            FactDisplayPanel panel = new FactDisplayPanel
            {
                PanelObject = fact,
                FormatString = formatString,
                FormatProvider = formatProvider,
                Title = title,
                Dock = DockStyle.Top
            };
            panel.Enter += new EventHandler(dataPanel_Enter);
            panel.MouseDown += new MouseEventHandler(dataPanel_MouseDown);

            return panel;
        }

        /// <summary>
        /// Like CreatePanel, but the panel also gets the presenter's weather manager and shares
        /// this control's context menu.
        /// </summary>
        private IFactDisplayPanel CreateFactPanel(string title, IFact fact, string formatString, IFormatProvider formatProvider)
        {
            FactWithHistoricalWeatherDisplayPanel panel = new FactWithHistoricalWeatherDisplayPanel
            {
                PanelObject = fact,
                HistoricalWeatherManager = _presenter.HistoricalWeatherManager,
                FormatString = formatString,
                FormatProvider = formatProvider,
                Title = title,
                Dock = DockStyle.Top
            };
            panel.Enter += new EventHandler(dataPanel_Enter);
            panel.MouseDown += new MouseEventHandler(dataPanel_MouseDown);
            panel.ContextMenuStrip = this.ContextMenuStrip;

            return panel;
        }

        /// <summary>
        /// A left press starts a drag of whatever ItemToInsert builds from the current
        /// _selectedPanel, allowing any drop effect.
        /// </summary>
        private void dataPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                DoDragDrop(this.ItemToInsert, DragDropEffects.All);
            }
        }

        /// <summary>
        /// Calls SetActive on the panel selected before, records the entered panel as the
        /// selection, and notifies listeners.
        /// </summary>
        private void dataPanel_Enter(object sender, EventArgs e)
        {
            if (null != _selectedPanel)
            {
                _selectedPanel.SetActive();
            }
            _selectedPanel = sender as IFactDisplayPanel;
            OnItemSelected();
        }

        /// <summary>
        /// Rebuilds the detail area for the selected row and picks a default panel to insert.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // The selection is cleared and announced first, so listeners see no item while the
            // panels are replaced or when nothing is selected.
            _selectedPanel = null;

            OnItemSelected();

            // With no selected row, or a row without a Tag, the method returns and the old detail
            // panels stay in place.
            if (dataGridView1.Rows.Count <= 0
                || dataGridView1.SelectedRows.Count <= 0)
            {
                return;
            }

            if (null == dataGridView1.SelectedRows[0].Tag)
            {
                return;
            }
            // The list is copied before disposing, because each disposed panel leaves
            // panel1.Controls.
            foreach (Control oldPanel in panel1.Controls.Cast<Control>().ToList())
            {
                oldPanel.Dispose();
            }
            panel1.Controls.Clear();

            IFact currentFact = (dataGridView1.SelectedRows[0].Tag as TaldaTor.Shared.Data.FactServiceAgent.TimelineEventItem).Fact;

            // Historical facts get three panels with the format strings description, details and
            // all. The last of these becomes the default selection at the end of the method.
            if (currentFact is HistoricalFact)
            {
                FactDisplayPanel panel;
                
                panel = new FactDisplayPanel();
                panel.Title = FTM.Shared.GlobalStrings.Description;
                panel.PanelObject = currentFact;
                panel.FormatString = "description";
                panel.Dock = DockStyle.Top;
                panel.Enter += new EventHandler(dataPanel_Enter);
                panel.MouseDown += new MouseEventHandler(dataPanel_MouseDown);
                panel1.Controls.Add(panel);

                panel = new FactDisplayPanel();
                panel.Title = FTM.Shared.GlobalStrings.Detail;
                panel.PanelObject = currentFact;
                panel.FormatString = "details";
                panel.Dock = DockStyle.Top;
                panel.Enter += new EventHandler(dataPanel_Enter);
                panel.MouseDown += new MouseEventHandler(dataPanel_MouseDown);
                panel1.Controls.Add(panel);

                panel = new FactDisplayPanel();
                panel.Title = FTM.Shared.GlobalStrings.All;
                panel.PanelObject = currentFact;
                panel.FormatString = "all";
                panel.Dock = DockStyle.Top;
                panel.Enter += new EventHandler(dataPanel_Enter);
                panel.MouseDown += new MouseEventHandler(dataPanel_MouseDown);
                panel1.Controls.Add(panel);
            }
            else if (currentFact is IFact)
            {
                IFact runningFact = currentFact as IFact;

                // Text, place and date panels are added only when the fact has that value.
                if (runningFact.Text != null)
                {
                    IFactDisplayPanel panel = CreatePanel(FTM.Shared.GlobalStrings.Description, runningFact, "t", null);
                    if (panel as Control != null)
                    {
                        panel1.Controls.Add(panel as Control);
                    }
                }
                if (runningFact.Place != null)
                {
                    IFactDisplayPanel panel = CreatePanel(FTM.Shared.GlobalStrings.Place, runningFact, "p", null);
                    if (panel as Control != null)
                    {
                        panel1.Controls.Add(panel as Control);
                    }
                }
                if (runningFact.Date != null)
                {
                    IFactDisplayPanel panel = CreatePanel(FTM.Shared.GlobalStrings.Date, runningFact, "d", null);
                    if (panel as Control != null)
                    {
                        panel1.Controls.Add(panel as Control);
                    }
                }
                {
                    // A data panel with an empty format string is always added.
                    IFactDisplayPanel panel = CreatePanel(FTM.Shared.GlobalStrings.Data, runningFact, string.Empty, null);
                    if (panel as Control != null)
                    {
                        panel1.Controls.Add(panel as Control);
                    }
                }

                //Get the needed sentence infomation
                FTM.Shared.BioSentenceFormatInfo formatInfo = new FTM.Shared.BioSentenceFormatInfo();

                // The sentence uses the owning person's sex when the fact is owned by a person.
                // Otherwise it falls back to the selected person's sex.
                Sex gender = _presenter.SelectdPerson.Sex;
                TaldaTor.Shared.Interfaces.IOwned ownedFact = runningFact as TaldaTor.Shared.Interfaces.IOwned;
                if (ownedFact != null)
                {
                    TaldaTor.Shared.Interfaces.IPerson ownedPerson = ownedFact.Owner as TaldaTor.Shared.Interfaces.IPerson;
                    if (ownedPerson != null)
                    {
                        gender = ownedPerson.Sex;
                    }
                }
                // The sentence template is chosen by gender and fact type, and it becomes the
                // format string of the sentence panel.
                string sentenceFormat = FTM.Shared.BioSentenceLookupTable.LookupSentence(gender, runningFact.Type.ID);

                // HasFlag with the combined value is true only when the type has both the date and
                // the place flags. Only such facts get the weather-capable panel.
                if (runningFact.Type.Info.HasFlag(FactTypeInfo.HasDate | FactTypeInfo.HasPlace))
                {
                    IFactDisplayPanel panel = CreateFactPanel(FTM.Shared.GlobalStrings.Sentence, runningFact, sentenceFormat, formatInfo);
                    if (panel as Control != null)
                    {
                        panel1.Controls.Add(panel as Control);
                    }

                }
                else
                {
                    IFactDisplayPanel panel = CreatePanel(FTM.Shared.GlobalStrings.Sentence, runningFact, sentenceFormat, formatInfo);
                    if (panel as Control != null)
                    {
                        panel1.Controls.Add(panel as Control);
                    }
                }
            }

            // The last panel added becomes the default choice: the sentence panel for ordinary
            // facts, or the all panel for historical ones. Listeners are notified again so they
            // pick it up.
            if (panel1.Controls.Count > 0)
            {
                _selectedPanel = panel1.Controls[panel1.Controls.Count - 1] as IFactDisplayPanel;
                OnItemSelected();
            }
        }
        #endregion private methods

        #region Dispose override

        //Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The presenter is disposed here as well, since the Presenter setter makes this
                // control its owner.
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Dispose override

        #region Windows Form Designer generated code
        /// <summary>
        /// splitContainer1 holds the grid in its first pane and panel1, the detail area, in its
        /// second.
        /// </summary>
        private SplitContainer splitContainer1;
        private Panel panel1;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn ColumnYearAge;
        private DataGridViewTextBoxColumn ColumnEvent;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertTimelinePanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ColumnYearAge = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnEvent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnYearAge,
            this.ColumnEvent});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.GridColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // ColumnYearAge
            // 
            this.ColumnYearAge.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            this.ColumnYearAge.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.ColumnYearAge, "ColumnYearAge");
            this.ColumnYearAge.Name = "ColumnYearAge";
            this.ColumnYearAge.ReadOnly = true;
            // 
            // ColumnEvent
            // 
            this.ColumnEvent.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnEvent, "ColumnEvent");
            this.ColumnEvent.Name = "ColumnEvent";
            this.ColumnEvent.ReadOnly = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Name = "panel1";
            // 
            // InsertTimelinePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.splitContainer1);
            this.Name = "InsertTimelinePanel";
            resources.ApplyResources(this, "$this");
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code
    }
}
