/*
 * Backs the person panel beside the story editor. It tracks one selected person and keeps the
 * panel's view of that person current, and it hands chosen items to the text editor by publishing
 * a global event instead of calling the editor. The person is loaded from the data service when
 * the view is attached and replaced when another person is selected. It is re-read by ID whenever
 * a data-change event arrives or the work item is activated, but only while the work item is
 * active and not tearing down. It also splits a person's facts into plain-text pieces and
 * insertable data tokens for biography sentences.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using System;
using System.Collections.Generic;

using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.HistoricalWeather;
using FTM.Shared;
using FTM.Shared.PersonFormatUtilities;
using FTM.UI.Common;
using FTM.Data.Commands.Media;
using FTM.Data.Commands.CommandCreators;

namespace FTM.Media.Views
{
    public class TextItemReportInsertObjectPanelPresenter : Presenter<ITextItemReportInsertObjectPanel>
    {
        #region Private Variables
        /// <summary>
        /// The person the panel shows; it is first set from the data service's current person in
        /// OnViewSet, and the handlers that read its ID rely on that having run.
        /// </summary>
        private IPerson _selectedPerson;
        /// <summary>
        /// Set once in OnTearingDown and never cleared, so activation events that arrive after
        /// teardown no longer refresh the view.
        /// </summary>
        private bool _tearingDown = false;
        #endregion

        #region Public Properties
        public IPerson SelectdPerson
        {
            get { return _selectedPerson; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Notify subscriber that an item needs to be inserted into the text item
        /// </summary>
        [EventPublication("TxTextInsertExternalItem", PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<object>> SendItemToTxTextControl;
        #endregion

        #region EventSubscribers
        [EventSubscription("PersonSelected", ThreadOption.UserInterface)]
        public void PersonSelectedHandler(object sender, FTM.Shared.EventArgs<Tuple<IPerson, bool>> e)
        {
            // Reselecting the same person does nothing. A different person is stored at once but
            // drawn only while the work item is active; otherwise the next activation redraws it
            // through WorkItem_Activated.
            if (_selectedPerson.ID != e.Data.Item1.ID)
            {
                _selectedPerson = e.Data.Item1;
                if (WorkItem.Status == WorkItemStatus.Active)
                {
                    UpdateView();
                }
            }
        }

        /// <summary>
        /// Every change that could alter the person's facts, notes, media, citations or names ends
        /// here. The event data is ignored and the whole view is rebuilt from a fresh read.
        /// </summary>
        [EventSubscription("MediaChanged", ThreadOption.UserInterface)]
        [EventSubscription("MediaLinkDeleted", ThreadOption.UserInterface)]
        [EventSubscription("MediaLinkAdded", ThreadOption.UserInterface)]
        [EventSubscription("MediaAdded", ThreadOption.UserInterface)]
        [EventSubscription("SourceCitationDeleted", ThreadOption.UserInterface)]
        [EventSubscription("SourceCitationAdded", ThreadOption.UserInterface)]
        [EventSubscription("SourceCitationEdited", ThreadOption.UserInterface)]
        [EventSubscription("PersonNotesDeleted", ThreadOption.UserInterface)]
        [EventSubscription("PersonNotesAdded", ThreadOption.UserInterface)]
        [EventSubscription("PersonNotesChanged", ThreadOption.UserInterface)]
        [EventSubscription("PersonFactAdded", ThreadOption.UserInterface)]
        [EventSubscription("FactChanged", ThreadOption.UserInterface)]
        [EventSubscription("PersonFactDeleted", ThreadOption.UserInterface)]
        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        [EventSubscription("PersonNameChanged", ThreadOption.UserInterface)]
        [EventSubscription("PlaceNameChanged", ThreadOption.UserInterface)]
        public void UpdateViewHandler(object sender, EventArgs e)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                UpdateView();
            }
        }
        #endregion

        #region Private Methods
        private void UpdateView()
        {
            IDataService dataService = this.WorkItem.Services.Get<IDataService>(true);
            // Re-reads the person by ID instead of reusing the held object, so edits made
            // elsewhere show up; the refreshed object replaces the held one.
            _selectedPerson = dataService.People.Get(_selectedPerson.ID);
            this.View.Update(_selectedPerson);
        }
        #endregion

        #region Overrides
        protected override void OnViewSet()
        {
            // Subscribed here and removed in OnTearingDown with a delegate to the same method and
            // target, so the removal matches this subscription.
            this.WorkItem.Activated += new EventHandler(WorkItem_Activated);

            IDataService dataService = this.WorkItem.Services.Get<IDataService>(true);
            // Starts with whatever person the data service marks as current.
            _selectedPerson = dataService.People.Get(dataService.CurrentPerson);

            base.OnViewSet();
        }

        public override void OnTearingDown()
        {
            _tearingDown = true;
            this.WorkItem.Activated -= new EventHandler(WorkItem_Activated);
        }

        private void WorkItem_Activated(object sender, EventArgs e)
        {
            if (!_tearingDown)
            {
                UpdateView();
            }
        }
        #endregion

        #region Internal Methods
        internal void GetMediaViewerDialog(IList<IMedia> media)
        {
            // The SelectedMedia entry is written inside a VolatileState scope, so it is scoped to
            // this call while the MediaViewDetails command executes.
            using (new VolatileState(WorkItem.State))
            {
                WorkItem.State["SelectedMedia"] = media;
                WorkItem.Commands["MediaViewDetails"].Execute();
            }
        }

        internal void GetNoteEditorDialog(INote note)
        {
            // Notes that are not IOwned are ignored, because the editor is given the note's owner
            // as its container rather than the note itself.
            if (note != null && note is IOwned)
            {
                // The work item that is active before the notes dialog opens is remembered so it
                // can be activated again after Run returns.
                WorkItem reportOwner = (this.WorkItem.Services.Get<IWorkItemActivationService>() as WorkItemActivationService).ActiveWorkItem;

                ControlledWorkItem<NotesDialogController> ncontrol = this.WorkItem.WorkItems.AddNew<ControlledWorkItem<NotesDialogController>>();
                ncontrol.Controller.Title = FTM.Shared.GlobalStrings.EditNote;
                ncontrol.Controller.NoteContainer = (note as IOwned).Owner as INoteContainer;
                ncontrol.Controller.NoteType = note.Type;
                ncontrol.Run();

                // Gives focus back to the work item that was active before the dialog ran.
                reportOwner.Activate();
            }
        }

        /// <summary>
        /// Nothing here writes into the editor; the insertion is left to subscribers of the global
        /// TxTextInsertExternalItem topic.
        /// </summary>
        internal void InsertObject(object itemToInsert)
        {
            //publish event that this object needs to be inserted into the text item
            FTM.Shared.EventExtensions.Raise<FTM.Shared.EventArgs<object>>(SendItemToTxTextControl, this, new FTM.Shared.EventArgs<object>(itemToInsert));
        }

        /// <summary>
        /// Builds a flat sequence for the person's biography. Each fact sentence is split into
        /// literal text pieces and data tokens at the positions the sentence formatter reports, in
        /// order, so joining the pieces reproduces the sentence. For example, a 22-character
        /// sentence with elements at 0 (length 4) and 17 (length 4) yields a token, then the text
        /// from index 4 through 16, then a token, then the final character.
        /// </summary>
        internal FormattableDataObject[] GetPersonBioArray(IPerson person, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> fdoList = new List<FormattableDataObject>();

            var factList = new PersonBioFormatInfo().GetFilteredFactBioList(person);

            var insertableObj = new InsertableDataItem();

            // One format info object is shared across all facts, so a PersonTokenContext set while
            // formatting one fact stays in place for the facts after it.
            var sentenceFormatInfo = new CustomFactSentenceFormatInfo();
            sentenceFormatInfo.RootPerson = person;

            foreach (IFact fact in factList)
            {
                // The name should already have been collected, which is always the first item in the collection
                if (person.Facts.GetPreferred(FactTypeID.Name) != fact)
                {
                    string factSentence = fact.ToString(fact.Type.SentenceFormat, sentenceFormatInfo);

                    // The position in factSentence up to which pieces have been emitted; it only
                    // moves forward.
                    int currentPos = 0;
                    foreach (FormattedElementTypeInfo element in sentenceFormatInfo.FormattedElements)
                    {
                        // Add any preceeding text
                        if (element.StartIndex > currentPos)
                        {
                            // Text between the last emitted position and this element becomes a
                            // plain piece. An element that starts before currentPos overlaps the
                            // previous one, fails both checks and is not emitted.
                            string factSentenceBit = factSentence.Substring(currentPos, element.StartIndex - currentPos);
                            FormattableDataObject fdo = new FormattableDataObject(factSentenceBit);
                            fdoList.Add(fdo);
                            currentPos = element.StartIndex;
                        }

                        // Add our person element token
                        if (currentPos == element.StartIndex)
                        {
                            switch (element.FormattedElementType)
                            {
                                case FormattedElementType.Event:
                                    // Event elements are built from the person's preferred name
                                    // fact, not from the fact being formatted, and historical
                                    // weather is never included for them.
                                    insertableObj = PersonBiographyHelper.GetDataItem(person.Facts.GetPreferred(FactTypeID.Name), element.FormattedElementType, false);
                                    break;
                                case FormattedElementType.Spouse:
                                    // Spouse elements take the fact's owner as a relationship; the
                                    // spouse name item is resolved from that relationship for this
                                    // person.
                                    var relationship = (fact as IOwned).Owner as IRelationship;
                                    insertableObj = PersonBiographyHelper.GetSpouseNameDataItem(person, relationship);
                                    break;
                                default:
                                    insertableObj = PersonBiographyHelper.GetDataItem(fact, element.FormattedElementType, includeHistoricalWeather);
                                    break;
                            }

                            FormattableDataObject fdo = new FormattableDataObject(insertableObj);
                            fdoList.Add(fdo);

                            // After the first token, PersonTokenContext is switched to
                            // SubjectPronoun and never reset. Later person references in this fact
                            // and all following facts are formatted as a pronoun.
                            currentPos = element.StartIndex + element.Length;

                            // If we've passed the first element then subsequent elements will be the person
                            sentenceFormatInfo.PersonTokenContext = PersonTokenContext.SubjectPronoun;
                        }
                    }

                    // Add any remaining text
                    if (currentPos <= factSentence.Length - 1)
                    {
                        // Anything after the last element, such as closing punctuation, is added
                        // as the final piece. The check skips it when the last element ends
                        // exactly at the end of the sentence.
                        string factSentenceBit = factSentence.Substring(currentPos);
                        FormattableDataObject fdo = new FormattableDataObject(factSentenceBit);
                        fdoList.Add(fdo);
                    }
                }
            }

            return fdoList.ToArray();
        }

        /// <summary>
        /// The fuller biography with relatives is built entirely by PersonBiographyHelper, and the
        /// flags are passed through unchanged.
        /// </summary>
        internal FormattableDataObject[] GetSmartPersonBioArray(IPerson person, bool parents, bool includeSiblings, bool includeSpouse, bool includeAllSpouses, bool includeChildren, bool includeHistoricalWeather)
        {
            return PersonBiographyHelper.GetPersonBioArray(person, parents, includeSiblings, includeSpouse, includeAllSpouses, includeChildren, includeHistoricalWeather);
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Looked up without the ensure-exists flag, so this returns null rather than throwing when
        /// no weather manager is registered.
        /// </summary>
        public IHistoricalWeatherManager HistoricalWeatherManager
        {
            get
            {
                return this.WorkItem.Services.Get<IHistoricalWeatherManager>();
            }
        }
        #endregion
    }
}
