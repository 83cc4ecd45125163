/*
 * Backs the story options panel by creating the note, media, biography, fact, source and timeline
 * insert panels in the work item and forwarding any item a panel produces as a
 * TxTextInsertExternalItem event for the text editor. It follows the story's person through
 * PersonSelected events from the dialog presenter, starting from the data service's current
 * person. It also reports whether historical weather is on and turns it on asynchronously.
 */
using System;
using System.Collections.Generic;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using HistoricalWeatherManager = TaldaTor.Shared.HistoricalWeather.IHistoricalWeatherManager;

namespace FTM.Media.Views
{
	public class StoryOptionsPresenter : Presenter<IStoryOptionsPanel>
	{
		/// <summary>
		/// Same lazy default as the dialog presenter; HandlePersonSelected keeps it in step
		/// afterwards.
		/// </summary>
		internal IPerson SelectedPerson
		{
			get {
				if (_selectedPerson == null)
				{
					var ids = WorkItem.Services.Get<IDataService>();
					_selectedPerson = ids.People.Get(ids.CurrentPerson);
				}
				return _selectedPerson;
			}
			set {
				_selectedPerson = value;
			}
		}

		[EventPublication("TxTextInsertExternalItem", PublicationScope.WorkItem)]
		public event EventHandler<EventArgs<object>> SendItemToTxTextControl;

		[EventSubscription("PersonSelected", ThreadOption.UserInterface)]
		public void HandlePersonSelected(object sender, EventArgs<Tuple<IPerson, bool>> e)
		{
			// Only the person is used; the flag in Item2 is ignored.
			_selectedPerson = e.Data.Item1;
		}

		[EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
		public void HandleProgramSettingsChanged(object sender, EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> e)
		{
			// The view is rebuilt only when the Units bit is among the changed settings and the
			// data is not read-only.
			if ((e.Data & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.Units) != 0 && !WorkItem.Services.Get<IDataService>().IsReadOnly)
				View.InitView();
		}

		internal void SendObjectToTxTextEditor(object ItemToInsert)
		{
			SendItemToTxTextControl.Raise(this, new EventArgs<object>(ItemToInsert));
		}

		internal InsertNotePanel GetNotePanel()
		{
			// Every call adds a new panel to the work item; each one must be given back through
			// RemovePanel.
			var noteTaker = WorkItem.Items.AddNew<InsertNotePanel>();
			return noteTaker;
		}

		internal InsertMediaPanel GetMediaPanel()
		{
			var mediaPanel = WorkItem.Items.AddNew<InsertMediaPanel>();
			return mediaPanel;
		}

		internal InsertPersonBioPanel GetPersonBioPanel()
		{
			var personInserter = WorkItem.Items.AddNew<InsertPersonBioPanel>();
			return personInserter;
		}

		internal InsertFactDataPanel GetFactDataPanel()
		{
			var factsInserter = WorkItem.Items.AddNew<InsertFactDataPanel>();
			return factsInserter;
		}

		internal ITextItemReportInsertObjectPanel GetFactSourcePanel()
		{
			var factSourceInserter = WorkItem.Items.AddNew<InsertFactSourcePanel>();
			return factSourceInserter;
		}

		internal InsertTimelinePanel GetTimelinePanel(int selectedOption)
        {
			var timelineInserter = WorkItem.Items.AddNew<InsertTimelinePanel>();
			// The display option is applied before the panel is returned to the caller.
			timelineInserter.SelectedDisplayOption = selectedOption;
			return timelineInserter;
		}

		internal void RemovePanel(ITextItemReportInsertObjectPanel panel)
		{
			((System.Windows.Forms.Control)panel).Dispose();
			WorkItem.Items.Remove(panel);
		}

		/// <summary>
		/// False when no data service is registered.
		/// </summary>
		internal bool IsHistoricalWeatherEnabled => WorkItem.Services.Get<IDataService>()?.HistoricalWeather.IsEnabled ?? false;

		internal async System.Threading.Tasks.Task<bool> EnableHistoricalWeather()
		{
			HistoricalWeatherManager hwMgr = WorkItem.Services.Get<IDataService>()?.HistoricalWeather;
			// By this point we would expect any reasonable implementation of IDataService to provide
			// a non-null HistoricalWeatherManager but to be on the safe side, we'll make this check.
			if (hwMgr == null)
				return false;
			// The result of TryEnable is passed straight through.
			return await hwMgr.TryEnable();
		}

		private IPerson _selectedPerson;
	}
}
