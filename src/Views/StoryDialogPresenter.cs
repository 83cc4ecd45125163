/*
 * Loads a chosen story's RTF text into an editor and saves edited RTF either back over that
 * story's file or as a new .ftms file in the media directory. Story is null for a new story; once
 * it is set, directly or by a MediaAdded event, later calls to SaveReport take the existing-file
 * branch. A new story goes through a SaveStoryController and is added to the supplied media
 * container or, failing that, to the data service. The selected person supplies the new file name
 * and is published to the work item whenever it changes through the find-person dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using FTM.Data.Commands;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using IO = System.IO.File;

namespace FTM.Media.Views
{
	public class StoryDialogPresenter : Presenter<IStoryDialog>
	{
		private IMedia _story;

		public IMedia Story {
			get { return _story; }
			set { _story = value; }
		}
		
		private IMediaContainer mediaContainer;

		public IMediaContainer MediaContainer {
			get { return mediaContainer; }
			set { mediaContainer = value; }
		}

		[EventSubscription("MediaAdded", ThreadOption.UserInterface)]
		public void HandleMediaAdded(object sender, MediaEventArgs e)
		{
			// Only the first added item is kept, so the event must carry at least one media item.
			Story = e.Media[0];
		}

		internal FullRTFEditor GetEditor()
		{
			// A new story opens with empty text.
			string text = "";
			if (Story != null)
				text = IO.ReadAllText(Story.Filename);
			return new FullRTFEditor(text, this.WorkItem);
		}

		internal bool SaveReport(string rtf)
		{
			bool couldSave = false;

			if (Story != null)//we are editing an existing story
			{
				IO.WriteAllText(Story.Filename, rtf);
				couldSave = true;

				// "Touch" the media file to indicate that it's changed, but without changing the date created
				var mediaList = new List<IMedia> { Story };
				// Both date assignments happen inside the edit command's scope so the command
				// records them, while the date the story ends with is the one it had before.
				using (MediaCommandCreator.Create<CommandEditMedia>(mediaList))
				{
					var oldDate = Story.Date;
					Story.Date = DateTime.Now.ToString();
					Story.Date = oldDate;
				}
			}
			else//this is a new story
			{
				string tempFileName = CreateFileName();
				IO.WriteAllText(tempFileName, rtf);
				var selectedFiles = new List<string> { tempFileName };

				var dataService = WorkItem.Services.Get<IDataService>();

				// Falls back to the data service when no container was given.
				var targetCollection = mediaContainer ?? dataService;

				var saveStoryController = WorkItem.WorkItems.AddNew<ControlledWorkItem<SaveStoryController>>();
				saveStoryController.Controller.MediaContainer = targetCollection;
				saveStoryController.Controller.SelectedFiles = selectedFiles;
				saveStoryController.Run();
				// SavedFiles is read after Run and before Terminate, while the controller still
				// exists.
				couldSave = saveStoryController.Controller.SavedFiles;
				saveStoryController.Terminate();
				// The file was already written to the media directory, so an unsaved story's file
				// is deleted rather than left there.
				if (!couldSave)
					FTM.Shared.FileUtils.Delete(tempFileName);
			}
			return couldSave;
		}

		private string CreateFileName()
		{
			IDataService ids = WorkItem.Services.Get<IDataService>();
			if (!System.IO.Directory.Exists(ids.MediaDirectory))
				System.IO.Directory.CreateDirectory(ids.MediaDirectory);

			// With no selected person the name is built from GlobalStrings.Story alone, trimmed;
			// otherwise the cleaned, trimmed person name is followed by GlobalStrings.Story
			// untrimmed.
			var baseName = SelectedPerson == null ? string.Empty : SelectedPerson.ToString();

			baseName = Utils.CleanFileName(baseName).Trim();
			baseName = !string.IsNullOrEmpty(baseName) ? (baseName + GlobalStrings.Story) : GlobalStrings.Story.Trim();
			return Utils.FindNextAvailableFileName(ids.MediaDirectory, baseName, ".ftms");
		}

		private StoryOptionsPanel _storyOptionsPanel;
		private IPerson _selectedPerson;

		internal StoryOptionsPanel GetOptionsPanel()
		{
			// One panel per presenter, created on first request and returned again on every later
			// call.
			if (_storyOptionsPanel == null)
			{
				_storyOptionsPanel = WorkItem.Items.AddNew<StoryOptionsPanel>();
			}
			return _storyOptionsPanel;
		}

		public IPerson SelectedPerson
		{
			get {
				// Defaults lazily to the data service's current person; only the setter raises
				// PersonSelected.
				if (_selectedPerson == null)
				{
					var ids = WorkItem.Services.Get<IDataService>();
					_selectedPerson = ids.People.Get(ids.CurrentPerson);
				}
				return _selectedPerson;
			}
			set {
				_selectedPerson = value;
				OnPersonSelected(value);
			}
		}

		[EventPublication("PersonSelected", PublicationScope.WorkItem)]
		public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;

		private void OnPersonSelected(IPerson person)
		{
			// The flag sent with the person is always false here.
			PersonSelected.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)));
			View.UpdatePersonName(person.Name.ToString());
		}

		internal void LaunchPersonIndexDialog()
		{
			var persontoolCreator = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>(true))
						.ActiveWorkItem.WorkItems.AddNew<ControlledWorkItem<FindPersonDialogController>>();
			persontoolCreator.Controller.Person = SelectedPerson;
			persontoolCreator.Run();
			// Compared against the field rather than the property, so picking the same person
			// again, or cancelling with a null result, raises no PersonSelected event.
			if (persontoolCreator.Controller.Person != null && !persontoolCreator.Controller.Person.Equals(_selectedPerson))
				SelectedPerson = persontoolCreator.Controller.Person;
		}
	}
}
