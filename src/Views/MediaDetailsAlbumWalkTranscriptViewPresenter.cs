/*
 * Holds the media and the metadata of the selected album-walk spot for the transcript view and
 * asks the view to redraw when these change. A spot id, from the AWSpotSelectedChanged event or
 * from the view's setter, is resolved into metadata through AlbumWalkUndoHelper. Work-item
 * activation also refreshes the view, and settings changes are forwarded to it; the Activated
 * handler is attached in OnBuiltUp and detached in OnTearingDown.
 */
using FTM.Data.AlbumWalk;
using FTM.Shared;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using System;
using IDataService = TaldaTor.Shared.Interfaces.IDataService;

namespace FTM.Media.Views
{
	public class MediaDetailsAlbumWalkTranscriptViewPresenter : Presenter<IMediaDetailsAlbumWalkTranscriptView>
	{
		[EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
		public void OnProgramSettingsChanged(object sender, EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> args)
		{
			View.PreferencesChanged(args.Data);
		}

		[EventSubscription("AWSpotSelectedChanged", ThreadOption.UserInterface)]
		public void OnAlbumWalkSpotSelectedChanged(object sender, EventArgs<string> args)
		{
			SetSelectedSpotId(args.Data);
		}

		[ServiceDependency]
		public IAlbumWalkTapFilePool AlbumWalkTapFilePool { get; set; }

		public IAWSpotMetadata Metadata { get; private set; }
		
		internal IMedia Media { get; set; }

		public override void OnBuiltUp(string id)
		{
			WorkItem.Activated += WorkItem_Activated;
			
			base.OnBuiltUp(id);
		}
		
		public override void OnTearingDown()
		{
			WorkItem.Activated -= WorkItem_Activated;
			
			base.OnTearingDown();
		}

		#region Internal Implementation
		public void SetSelectedSpotId(string spotId)
		{
			// A null or empty id clears the metadata; otherwise the lookup uses Media, so Media
			// must be set before a spot is selected.
			Metadata = string.IsNullOrEmpty(spotId) ? null : AlbumWalkUndoHelper.FindSpotMetadata(AlbumWalkTapFilePool, Media, spotId);
			View.UpdateView();
		}

		private void WorkItem_Activated(object sender, EventArgs args)
		{
			View.UpdateView();
		}
		#endregion
	}
}
