/*
 * Shows the media list of a person, fact, relationship or citation inside a work item and keeps it
 * in step with global media events. Most handlers first check that the work item is active and
 * that the event's container matches the one shown. They then reload the list through
 * InitializeMediaList with the current filter and refresh the command states and the view. Reload
 * steps are chained as continuations on the captured synchronization context, so view updates run
 * there. Changes that arrive while the work item is inactive are held in _changedMedia and
 * replayed on activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.SmartClient.Library;
using CommonComponents.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Collections;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library.Commands;
using FTM.Shared;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Logger;
using FTM.Manager;
using FTM.Shared.ViewModels;
using FTM.UI.Common;
using FTM.UI.Common.CommandStatusHandler;
using FTM.UI.Common.Controls;
using System.Threading;
using FTM.Connectivity;
using FTM.Connections;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.CustomDataProviders;
using TaldaTor.Shared.Cryptography;
using Wia;

namespace FTM.Media.Views {
	public class MediaTabViewPresenter : Presenter<IMediaTabView> {
		/// <summary>
		/// Values travel as ints in MediaOrderEventArgs.Filter and are cast back, so the order of
		/// these members is their wire value.
		/// </summary>
		internal enum MediaFilter {
			All,
			Stories,
			Photos
		}

		MediaListView _mediaListView;
		/// <summary>
		/// Unknown means not read yet; IsOnline fills it from IConnectionManager on first use, and
		/// OnConnectivityChanged overwrites it after that.
		/// </summary>
		ConnectionState _connectionState = ConnectionState.Unknown;
		/// <summary>
		/// Media from a MediaChanged event whose reload is still pending; non-null means
		/// WorkItem_Activated will reload them.
		/// </summary>
		IList<IMedia> _changedMedia;

		[ServiceDependency]
		public IDataService DataService { get; set; }

		/// <summary>
		/// Filters are offered only when a person is shown.
		/// </summary>
		public bool ShowFilterButtons {
			get {
				return _mediaListView.MediaContainer is IPerson;
			}
		}

		internal bool IsOnline {
			get {
				// The connection manager is asked only while the state is still Unknown; later
				// values come from ConnectivityChanged events.
				if(_connectionState == ConnectionState.Unknown) {
					var connectionManager = WorkItem.Services.Get<IConnectionManager>();
					_connectionState = connectionManager.ConnectionState;
				}

				return _connectionState == ConnectionState.Connected;
			}
		}

		internal bool HasMissingMedia {
			get {
				// True only when online, the container is a citation, and Utils reports media
				// missing for it.
				return IsOnline && (_mediaListView.MediaContainer is ICitation) && Utils.IsMissingMedia(_mediaListView.MediaContainer as ICitation);
			}
		}

		internal MediaListView MediaList {
			set {
				_mediaListView = value;
				// Every handler reads this field, so it must be set before any event arrives.
				WorkItem.Items.Add(_mediaListView);
			}
		}

		#region Current Filter
		
		internal MediaFilter CurrentFilter { get; private set; }

		#endregion //Current Filter

		#region Constructors

		public MediaTabViewPresenter() {
			CurrentFilter = MediaFilter.All;
		}

		#endregion //Constructors

		#region Overrides / Event Handlers

		public override void OnBuiltUp(string id) {
			// Activation replays a pending MediaChanged reload; see WorkItem_Activated.
			WorkItem.Activated += new EventHandler(WorkItem_Activated);
			base.OnBuiltUp(id);
		}

		public override void OnTearingDown() {
			// A new delegate with the same target and method compares equal, so this removes the
			// handler added in OnBuiltUp.
			WorkItem.Activated -= new EventHandler(WorkItem_Activated);
			base.OnTearingDown();
		}

		#endregion //Overrides / Event Handlers

		#region Events

		#region MediaOrderChanged

		[EventPublication("MediaOrderChanged", PublicationScope.Global)]
		public event EventHandler<MediaEventArgs> MediaOrderChanged;

		#endregion //MediaOrderChanged

		#region MediaSelected

		[EventSubscription("MediaSelected", ThreadOption.UserInterface)]
		public void OnMediaSelected(object sender, MediaEventArgs args) {
			// If the announced media would be hidden by the active filter, the filter falls back
			// to All so they stay visible.
			if(WorkItem.Status == WorkItemStatus.Active && MatchContainer(args.Container)) {	
				if(!IsMediaInCurrentFilter(args.Media)) {
					CurrentFilter = MediaFilter.All;
				}

				UpdateMediaCommands();
				View.UpdateView();
			}
		}

		#endregion //MediaSelected

		#region MediaOrderChanged

		[EventSubscription("MediaOrderChanged", ThreadOption.UserInterface)]
		public void OnMediaOrderChanged(object sender, MediaOrderEventArgs args) {
			// The sender check skips events this presenter raised itself, so it does not reload a
			// list it has just reordered.
			if(WorkItem.Status == WorkItemStatus.Active && MatchContainer(args.Container) && sender != this) {
				// The int filter from PublishOrderChanged is cast back, so views of the same
				// container end up on the same filter.
				CurrentFilter = (MediaFilter)args.Filter;
				// UpdateMediaCommands runs only if the reload finished without fault or
				// cancellation, on the captured context.
				InitializeMediaList(_mediaListView.MediaContainer, args.Media, CurrentFilter).IgnoreExceptions().ContinueWith(task => {
					UpdateMediaCommands();
				}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		#endregion //MediaOrderChanged

		#region MediaAdded

		[EventSubscription("MediaAdded", ThreadOption.UserInterface)]
		[EventSubscription("MediaLinkAdded", ThreadOption.UserInterface)]
		public void OnMediaLinkAdded(object sender, MediaEventArgs args) {
			if(WorkItem.Status == WorkItemStatus.Active && MatchContainer(args.Container)) {
				if(!IsMediaInCurrentFilter(args.Media)) {
					CurrentFilter = MediaFilter.All;
				}
				
				InitializeMediaList(_mediaListView.MediaContainer, args.Media, CurrentFilter).IgnoreExceptions().ContinueWith(task => {
					UpdateMediaCommands();
				}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		#endregion //MediaAdded

		#region MediaDeleted

		[EventSubscription("MediaLinkDeleted", ThreadOption.UserInterface)]
		[EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
		public async void OnMediaLinkDeleted(object sender, MediaEventArgs args) {
			// Deletions reload with a null selection.
			if(WorkItem.Status == WorkItemStatus.Active) {
				if(!IsMediaInCurrentFilter(args.Media)) {
					CurrentFilter = MediaFilter.All;
				}

				await InitializeMediaList(_mediaListView.MediaContainer, null, CurrentFilter).IgnoreExceptions();

				UpdateMediaCommands();
			}
		}

		#endregion //MediaDeleted

		#region MediaChanged

		[EventSubscription("MediaChanged", ThreadOption.UserInterface)]
		public void OnMediaChanged(object sender, EventArgs<Tuple<MediaEventArgs, bool>> args) {
			// Reacts only when at least one of the changed media is currently selected.
			if(_mediaListView.SelectedItems.Intersect(args.Data.Item1.Media).Any()) {
				// Stored before the activity check, so that if the work item is inactive
				// WorkItem_Activated reloads it on the next activation; a completed reload clears
				// it.
				_changedMedia = args.Data.Item1.Media;

				if(WorkItem.Status == WorkItemStatus.Active) {
					InitializeMediaList(_mediaListView.MediaContainer, _changedMedia, CurrentFilter).IgnoreExceptions().ContinueWith(task => {
						_changedMedia = null;
					}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
				}
			}
		}

		#endregion //MediaChanged

		#region MediaPrivatized

		[EventSubscription("MediaPrivatized", ThreadOption.UserInterface)]
		public void OnMediaPrivatized(object sender, MediaEventArgs args) {
			if (WorkItem.Status == WorkItemStatus.Active) {
				UpdateMediaCommands();
				View.UpdateView();
			}
		}

		#endregion //MediaPrivatized

		#region MediaWatermarkUsed

		[EventSubscription("MediaWatermarkUsed", ThreadOption.UserInterface)]
		public void OnMediaWatermarkUsed(object sender, MediaEventArgs args) {
			if(WorkItem.Status == WorkItemStatus.Active) {
				UpdateMediaCommands();
				View.UpdateView();
			}
		}

		#endregion //MediaWatermarkUsed

		#region Media Size

		[EventSubscription("MediaSizeChanged", ThreadOption.UserInterface)]
		public void MediaSizeChanged(object sender, EventArgs<MediaSize> args) {
			View.UpdateThumbnailSize(args.Data);
		}

		#endregion //Media size

		#region PreferencesChanged

		[EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
		public void OnProgramSettingsChanged(object sender, EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> args) {
			View.PreferencesChanged(args.Data);
		}

		#endregion //PreferencesChanged

		#region ConnectivityChanged

		[EventSubscription("ConnectivityChanged", ThreadOption.UserInterface)]
		public void OnConnectivityChanged(object sender, ConnectionStateChangedEventArgs args) {
			// Replaces the cached state, so IsOnline stops using the earlier value.
			_connectionState = args.CurrentState;
		}

		#endregion //ConnectivityChanged

		#endregion //Events

		#region Internal Methods

		/// <summary>
		/// Loads all media associated with the container, passing deep and distinct to
		/// GetSortedAssociatedMedia; this overload always resets the filter to All.
		/// </summary>
		internal Task InitializeMediaList(IMediaContainer container, IList<IMedia> selected, bool deep = true, bool distinct = true) {
			CurrentFilter = MediaFilter.All;

			if(container != null) {
				// Continuations use the current synchronization context, so callers must run on a
				// thread that has one, such as the UI thread.
				return container.Media.GetSortedAssociatedMedia(MediaFileFilter.IncludeAll, deep, distinct).IgnoreExceptions().ContinueWith(task => {
					_mediaListView.AllowDuplicates = View.AllowDuplicates;
					_mediaListView.MediaContainer = container;
					// The sorted list is disposed when this block ends.
					using (var mediaList = task.Result) {
						_mediaListView.InitializeView(mediaList, selected).ContinueWith(_ => {
							View.UpdateView();
						}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
					}
				}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
			} else {
				// With no container the view is cleared with null media and null selection.
				_mediaListView.AllowDuplicates = View.AllowDuplicates;
				_mediaListView.MediaContainer = null;
				return _mediaListView.InitializeView(null, null).ContinueWith(_ => {
					View.UpdateView();
				}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		/// <summary>
		/// Records the container and filter, then loads stories, photos or, for All, every media
		/// through the other overload. Example: Photos calls GetSortedPhotosMedia and shows only
		/// that result.
		/// </summary>
		internal Task InitializeMediaList(IMediaContainer container, IList<IMedia> selected, MediaFilter filter) {
			if(container != null) {
				_mediaListView.MediaContainer = container;

				CurrentFilter = filter;
				switch(filter) {
					case MediaFilter.Stories: {
						return container.Media.GetSortedStoriesMedia(MediaFileFilter.IncludeAll).IgnoreExceptions().ContinueWith(task => {
							using(var storyMedia = task.Result) {
								_mediaListView.InitializeView(storyMedia, selected).ContinueWith(_ => {
									View.UpdateView();
								}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
							}
						}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
					}
					case MediaFilter.Photos: {
						return container.Media.GetSortedPhotosMedia(MediaFileFilter.IncludeAll).IgnoreExceptions().ContinueWith(task => {
							using(var photoMedia = task.Result) {
								_mediaListView.InitializeView(photoMedia, selected).ContinueWith(_ => {
									View.UpdateView();
								}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
							}
						}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
					}
					case MediaFilter.All: {
						// View.GetAllMedia is passed as the deep argument and distinct is true;
						// the call also leaves CurrentFilter at All.
						return InitializeMediaList(container, selected, View.GetAllMedia, true);
					}
				}
			}

			// A null container ends up here; the clearing runs as a task on the captured context,
			// and that task completes once InitializeView has been started, not when it finishes.
			return Task.Factory.StartNew(() => {
				_mediaListView.AllowDuplicates = View.AllowDuplicates;
				_mediaListView.MediaContainer = null;
				_mediaListView.InitializeView(null, null).ContinueWith(_ => {
					View.UpdateView();
				}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}

		internal void CreateSlideshow() {
			IWorkItemActivationService srv = WorkItem.Services.Get<IWorkItemActivationService>();
			// The cast to WorkItemActivationService throws if the registered service is another
			// implementation.
			WorkItem item = ((WorkItemActivationService)srv).ActiveWorkItem;
			using(new VolatileState(item.State)) {
				// These state entries are set for the MediaCreateSlideShow command, which is
				// enabled before it is executed.
				item.State["MediaLinkToPerson"] = true;
				item.State["SelectedMediaContainer"] = _mediaListView.MediaContainer;
				item.Commands["MediaCreateSlideShow"].Status = CommandStatus.Enabled;
				item.Commands["MediaCreateSlideShow"].Execute();
			}
		}

		internal void GetMissingMedia() {
			IWorkItemActivationService srv = WorkItem.Services.Get<IWorkItemActivationService>();
			WorkItem item = ((WorkItemActivationService)srv).ActiveWorkItem;
			using(new VolatileState(item.State)) {
				item.Commands["LaunchFixCitationImage"].Execute();
			}
		}
		
		internal void PublishOrderChanged(object owner) {
			// Carries the container, the current selection and the filter as an int to other
			// presenters' OnMediaOrderChanged.
			var args = new MediaOrderEventArgs(_mediaListView.MediaContainer, _mediaListView.SelectedItems);
			args.Filter = (int)CurrentFilter;
			MediaOrderChanged.Raise(owner, args);
		}
		
		internal void UpdateMediaCommands() {
			bool hasMedia = _mediaListView.MediaCollection.Count > 0;
			bool hasSelection = _mediaListView.SelectedItems.Count > 0;
			bool hasMultipleSelection = _mediaListView.SelectedItems.Count > 1;
			// Counts as missing when any selected item's Filename does not exist on disk;
			// unselected items are not checked.
			bool hasMissingMedia = hasMedia && _mediaListView.SelectedItems.Any(media => !File.Exists(media.Filename));
			bool hasImages = hasMedia && _mediaListView.MediaCollection.HasImages;
			bool hasTap = hasMedia && _mediaListView.SelectedItems.Any(b => ImageUtils.IsTap(b.Filename));

			// These flags, together with the read-only state of DataService, are handed to
			// MediaCommands.ChangeStatus to set the media command states.
			MediaCommands.ChangeStatus(WorkItem, DataService.IsReadOnly, hasMedia, hasSelection, hasMultipleSelection, hasMissingMedia, hasImages, hasTap, true);
		}

		#endregion //Internal Methods

		#region Private Methods

		/// <summary>
		/// True when every given media ID is in the shown collection. Example: with Photos active
		/// and three media of which two are shown, 2 != 3 gives false; an empty list gives 0 == 0
		/// and true.
		/// </summary>
		bool IsMediaInCurrentFilter(IList<IMedia> media) {
			if(CurrentFilter== MediaFilter.All) {
				return true;
			}
			return media.Count(b => _mediaListView.MediaCollection.Contains((int)b.ID)) == media.Count;
		}

		/// <summary>
		/// Checks run in order and the first matching pair of types decides; null containers and
		/// unmatched pairs give false.
		/// </summary>
		bool MatchContainer(IMediaContainer container) {
			if(_mediaListView.MediaContainer != null && container != null) {
				//Person modified
				if(_mediaListView.MediaContainer is IPerson && container is IPerson) {
					return ((IPerson)_mediaListView.MediaContainer).ID == ((IPerson)container).ID;
				}
				
				if(_mediaListView.MediaContainer is IFact && container is IFact) {
					return ((IFact)_mediaListView.MediaContainer).ID == ((IFact)container).ID;
				}
				
				// A relationship event also matches a shown person who has that relationship.
				if(container is IRelationship) {
					if(_mediaListView.MediaContainer is IRelationship) {
						return ((IRelationship)_mediaListView.MediaContainer).ID == ((IRelationship)container).ID;
					}
					if(_mediaListView.MediaContainer is IPerson) {
						return ((IPerson)_mediaListView.MediaContainer).GetRelationship(((IRelationship)container).ID) != null;
					}
				}

				// Source modified
				if(_mediaListView.MediaContainer is ICitation && container is ICitation) {
					return ((ICitation)_mediaListView.MediaContainer).ID == ((ICitation)container).ID;
				}

				//Person has suppressed or enabled all media
				if(View.GetAllMedia) {
					//Person Fact Media
					if(_mediaListView.MediaContainer is IPerson && container is IFact) {
						// The fact's owner decides whether it is looked up among the person's
						// facts or among the facts of one of the person's relationships.
						var owner = (container as IOwned).Owner as IFactContainer;

						if(owner is IPerson) {
							return ((IPerson)_mediaListView.MediaContainer).Facts.Get(((IFact)container).ID) != null;
						}
						
						if(owner is IRelationship) {
							var rel = ((IPerson)_mediaListView.MediaContainer).GetRelationship(((IRelationship)owner).ID);
							return rel != null && rel.Facts.Get(((IFact)container).ID) != null;
						}
					}

					//Person Citation Media
					if(_mediaListView.MediaContainer is IPerson && container is ICitation) {
						return ((IPerson)_mediaListView.MediaContainer).Citations.Get(((ICitation)container).ID) != null;
					}

					//Fact Citation Media
					if(_mediaListView.MediaContainer is IFact && container is ICitation) {
						return ((IFact)_mediaListView.MediaContainer).Citations.Get(((ICitation)container).ID) != null;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Passes the shown container and the story to the LaunchStoryDialog command; the cast
		/// requires that command to be a MyCommand.
		/// </summary>
		internal void LaunchStoryDialog(IMedia story) {
			((MyCommand)WorkItem.Commands["LaunchStoryDialog"]).Execute(new EventArgs<Tuple<IMediaContainer, IMedia>>(Tuple.Create(_mediaListView.MediaContainer, story)));
		}

		#endregion //Private Methods

		#region Workitem Event Handlers

		void WorkItem_Activated(object sender, EventArgs args) {
			// Replays the reload for media changed while the work item was inactive, and clears
			// the pending list once the reload completes.
			if(_changedMedia != null) {
				InitializeMediaList(_mediaListView.MediaContainer, _changedMedia, CurrentFilter).IgnoreExceptions().ContinueWith(task => {
					_changedMedia = null;
				}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		#endregion //Workitem Event Handlers
	}
}
