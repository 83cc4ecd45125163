/*
 * Presents a media list view inside a CompositeUI work item: it turns view actions into named
 * commands, relays media events between the view and the rest of the application, and publishes
 * which media commands can run. Most actions follow one pattern. They look up the currently active
 * work item, write the inputs a command expects (selected media, the target container, flags) into
 * that work item's State inside a VolatileState scope, then execute the command by name. Event
 * subscriptions push changes back into the view, while the publications announce selection, size,
 * change and command-state updates. OnBuiltUp and OnTearingDown attach and detach the activation
 * and sync-download handlers as a pair, and the _tearingDown flag stops activation work once
 * teardown has begun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Commands;

using FTM.UI.Common;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.Connectivity;

using FTM.Shared;
using static FTM.Shared.Utils;
using FTM.Shared.AlbumWalk;
using MyFamily.Shared.Interfaces;
using FTM.Shared.Services;
using FTM.Sync.Composite;
using FTM.Shared.AlbumWalk.Interfaces;

using WorkItemActivationService = Microsoft.Practices.SmartClient.Library.WorkItemActivationService;

namespace FTM.Media.Views
{
    /// <summary>
    /// Each instance serves one IMediaListView; MediaContainer holds the owner whose media the view
    /// lists, and most commands receive it as SelectedMediaContainer.
    /// </summary>
    public class MediaListViewPresenter : Presenter<IMediaListView>
    {
        #region Publisher

        /// <summary>
        /// Raised only from OnMediaSelected, and only while the work item is Active, carrying the
        /// view's container and the chosen items.
        /// </summary>
        [EventPublication( "MediaSelected" )]
        public event System.EventHandler<MediaEventArgs> MediaSelected;

        /// <summary>
        /// Raised by OnMediaSizeChanged with this presenter as sender; other presenters receive it
        /// in OnHandleMediaSizeChanged, which drops the copy that comes from itself.
        /// </summary>
        [EventPublication( "MediaSizeChanged" )]
        public event EventHandler<EventArgs<MediaSize>> MediaSizeChanged;

        /// <summary>
        /// The Boolean in the tuple asks subscribers to rebuild thumbnails; SetAsThumbnail
        /// publishes it as true, and OnMediaChanged in this class subscribes to the same topic.
        /// </summary>
        [EventPublication( "MediaChanged" )]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        /// <summary>
        /// Invoked directly in PrintMediaReport, which skips tracing and publishing when nothing is
        /// attached.
        /// </summary>
        [EventPublication("Publish_MediaItemReport")]
        public event EventHandler<EventArgs<IMedia>> PublishMediaReport;

        /// <summary>
        /// Global scope carries the command state beyond this work item's own hierarchy.
        /// </summary>
        [EventPublication("MediaCommandStateChanged", PublicationScope.Global)]
        public event System.EventHandler<EventArgs<MediaCommandStateEventArgs>> MediaCommandStateChanged;

        /// <summary>
        /// Raised by ResyncMedia with the list it received, after the optional single-item date
        /// touch.
        /// </summary>
        [EventPublication("ResyncMedia", PublicationScope.Global)]
        public event System.EventHandler<EventArgs<IList<IMedia>>> ResyncMediaEvent;


        #endregion

        #region Services

        /// <summary>
        /// Injected by the CompositeUI builder; supplies the read-only flag and the full media list
        /// used when building command state.
        /// </summary>
        [ServiceDependency]
        public IDataService DataService
        {
            get;
            set;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Set while the work item tears down so a late Activated callback does not touch the view;
        /// reset in OnBuiltUp.
        /// </summary>
        bool _tearingDown;

        #endregion

        #region Properties

        /// <summary>
        /// Owner of the listed media; may be null, which PasteMedia treats specially by hiding the
        /// drag-and-drop items from the paste command.
        /// </summary>
        internal IMediaContainer MediaContainer
        {
            get;
            set;
        }

        internal bool AllowPublishOverride
        {
            get
            {
                // A missing entry and a false value both yield false; Convert.ToBoolean also
                // accepts a string such as "True" and throws FormatException for a string that is
                // not a Boolean.
                return WorkItem.RootWorkItem.State["MediaAllowPublishOverride"] != null && 
                    Convert.ToBoolean(WorkItem.RootWorkItem.State["MediaAllowPublishOverride"]);
            }
        }

        internal bool PublishOverride
        {
            get
            {
                // Same null-then-convert rule as AllowPublishOverride, read from a separate root
                // state key.
                return WorkItem.RootWorkItem.State["MediaPublishOverride"] != null &&
                    Convert.ToBoolean(WorkItem.RootWorkItem.State["MediaPublishOverride"]);
            }
        }

        internal bool IsOnline
        {
            get
            {
                // Only the Connected state counts as online; every other state returns false.
                return WorkItem.Services.Get<IConnectionManager>().ConnectionState == ConnectionState.Connected;
            }
        }

        internal bool IsTreeSynced
        {
            get
            {
                // All three must hold: a current sync state exists, it names a tree with a
                // positive ID, and sync validation is set to Active. For example, TreeId 0 gives
                // false even when validation is Active.
                var state = WorkItem.RootWorkItem.Services.Get<ISyncService>(true).GetCurrentState();
                return state != null && state.TreeId > 0 && Settings.Default.SyncValidateState == SyncValidateState.Active;
            }
        }

        #endregion

        #region ctor

        public MediaListViewPresenter()
            : base()
        {
        }

        #endregion

        #region WorkItem Events

        /// <summary>
        /// WorkItem has been built up from the container.
        /// </summary>
        public override void OnBuiltUp(string id)
        {
            // Cleared here so a work item that is built up again handles activations normally.
            _tearingDown = false;
            WorkItem.Activated += WorkItem_Activated;

            // The download event lives on the concrete SyncManager, so the handler is attached
            // only when the registered sync service is that type; OnTearingDown removes it with
            // the same check.
            var syncManager = WorkItem.RootWorkItem.Services.Get<ISyncService>(true) as SyncManager;
            if (syncManager != null)
            {
                syncManager.SyncMediaItemDownloaded += MediaManager_SyncMediaItemDownloaded;
            }

            base.OnBuiltUp(id);
        }

        /// <summary>
        /// WorkItem is tearing down
        /// </summary>
        public override void OnTearingDown()
        {
            // Set before the handlers are detached so an activation already under way returns
            // early in WorkItem_Activated.
            _tearingDown = true;
            WorkItem.Activated -= WorkItem_Activated;

            // Detaching mirrors OnBuiltUp; while attached, the sync manager holds a reference to
            // this presenter and would keep calling into its view.
            var syncManager = WorkItem.RootWorkItem.Services.Get<ISyncService>(true) as SyncManager;
            if (syncManager != null)
            {
                syncManager.SyncMediaItemDownloaded -= MediaManager_SyncMediaItemDownloaded;
            }

            base.OnTearingDown();
        }

        private void MediaManager_SyncMediaItemDownloaded(object sender, EventArgs<Tuple<string, long?, string>> e)
        {
            int id = 0;
            // Item2 is a nullable long. A null value formats as an empty string and an ID above
            // int.MaxValue does not parse, so in both cases the view is left alone. For example,
            // 42 parses to id 42 and that entry is updated.
            if (int.TryParse(e.Data.Item2.ToString(), out id))
            {
                View.UpdateMediaView(id);
            }
        }

        /// <summary>
        /// We've been activated.
        /// We use this method to restore the thumbnail size and enable commands
        /// </summary>
        private void WorkItem_Activated(object sender, System.EventArgs args)
        {
            // Activation can still arrive after teardown starts; returning here leaves the view
            // and commands untouched.
            if (_tearingDown)
			{
				return;
			}

            if (!View.IgnoreSavedMediaSize)
            {
                // The stored setting is an integer cast to MediaSize; a view that manages its own
                // size sets IgnoreSavedMediaSize to skip this restore.
                View.ImageSize = (MediaSize)Settings.Default.MediaSizeInTabPanel;
            }

            // Activation republishes command state for this view's current selection.
            EnableCommands();
        }

        #endregion

        #region Event Handlers

        [EventSubscription("GlobalRefresh", ThreadOption.UserInterface)]
        public void HandleGlobalRefresh(object sender, EventArgs e)
        {
            // A global refresh only redraws the view; command state is left as is.
            View.RefreshView();
        }

        /// <summary>
        /// SetAsThumbnail in this class publishes the same topic, so this presenter's own photo
        /// change also arrives here.
        /// </summary>
        [EventSubscription("MediaChanged", ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, EventArgs<Tuple<MediaEventArgs, bool>> args)
        {
            // A null MediaEventArgs in the tuple is ignored entirely, including the refresh flag.
            if (args.Data.Item1 != null)
            {
                IList<IMedia> filtered = args.Data.Item1.Media;
                View.UpdateMedia(filtered);

                // True requests a thumbnail rebuild for each changed item after the view entries
                // are updated; RefreshThumbnail then skips files that are not images, PDFs or tap
                // files.
                if (args.Data.Item2)
                {
                    foreach (IMedia media in filtered)
                    {
                        RefreshThumbnail(media);
                    }
                }
            }
        }

        [EventSubscription("MediaPrivatized", ThreadOption.UserInterface)]
        public void OnMediaPrivatized(object sender, MediaEventArgs args)
        {
            // HasMedia guards against an empty payload; the watermark handler below follows the
            // same rule.
            if (args.HasMedia)
            {
                View.UpdateMedia(args.Media);
            }
        }

        [EventSubscription("MediaWatermarkUsed", ThreadOption.UserInterface)]
        public void OnMediaWatermarkUsed(object sender, MediaEventArgs args)
        {
            if (args.HasMedia)
            {
                View.UpdateMedia(args.Media);
            }
        }

        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            // Deleting media can change whether any media or selection remains, so only command
            // state is recomputed here.
            EnableCommands();
        }

        /// <summary>
        /// No ThreadOption is given, so this handler uses CompositeUI's default and runs on the
        /// publisher's thread.
        /// </summary>
        [EventSubscription("ProgramSettingsChanged")]
        public void OnProgramSettingsChanged(object sender, EventArgs<SettingsChanged> args)
        {
          // SettingsChanged is a flag set tested bit by bit. For example, ItemsFavorites combined
          // with ItemsMedia both recomputes command state and refreshes the view.
          if ((args.Data & SettingsChanged.ItemsFavorites) > 0)
            {
                EnableCommands();
            }

            // Either the smart-item bit or the media bit alone is enough to refresh.
            if ((args.Data & SettingsChanged.ItemsSmartitem) > 0 ||  (args.Data & SettingsChanged.ItemsMedia) > 0)
            {
                View.RefreshView();
            }
        }

        #endregion

        #region Commands

        [EventSubscription("MediaSizeChanged", ThreadOption.UserInterface)]
        public void OnHandleMediaSizeChanged(object sender, EventArgs<MediaSize> args)
        {
            // This presenter publishes the same topic from OnMediaSizeChanged, so its own event is
            // skipped here; only sizes chosen in other views are applied.
            if (this != sender)
            {
                using (new PublishBehavior(this, WorkItem))
                {
                    View.ChangeThumbSize(args.Data);
                }
            }
        }

        /// <summary>
        /// The five thumbnail commands differ only in the MediaSize passed to the view.
        /// </summary>
        [CommandHandler( "MediaThumbnailIcon" )]
        public void CommandThumbnailIcon(object sender, EventArgs args)
        {
            View.ChangeThumbSize(MediaSize.Icon);
        }

        [CommandHandler("MediaThumbnailSmall")]
        public void CommandThumbnailSmall(object sender, EventArgs args)
        {
            View.ChangeThumbSize(MediaSize.Small);
        }

        [CommandHandler( "MediaThumbnailMedium" )]
        public void CommandThumbnailMedium(object sender, EventArgs args)
        {
            View.ChangeThumbSize(MediaSize.Medium);
        }

        [CommandHandler( "MediaThumbnailLarge" )]
        public void CommandThumbnailLarge(object sender, EventArgs args)
        {
            View.ChangeThumbSize(MediaSize.Large);
        }

        [CommandHandler("MediaThumbnailExtraLarge" )]
        public void CommandThumbnailExtraLarge(object sender, EventArgs args)
        {
            View.ChangeThumbSize(MediaSize.ExtraLarge);
        }

        #endregion

        #region Methods

        internal void OnMediaSelected(IList<IMedia> media)
        {
            // Selection changes made while the work item is not Active are dropped and not
            // published.
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                MediaSelected.Raise(this, new MediaEventArgs(View.MediaContainer, media));
            }
        }

        internal void OnMediaSizeChanged(MediaSize size)
        {
            MediaSizeChanged.Raise(this, new EventArgs<MediaSize>(size));
        }

        internal void OnMediaCommandStateChanged()
        {
            // The view decides whether this presenter publishes at all; when PublishEvents is
            // false, no command state is sent.
            if (View.PublishEvents)
            {
                // The counts drive the flags: with two selected items, both HasSelected and
                // HasMultipleSelected are true; with one, only HasSelected.
                var args = new MediaCommandStateEventArgs()
                {
                    IsReadOnly = DataService.IsReadOnly,
                    HasMedia = DataService.Media.Count > 0,
                    HasSelected = View.SelectedItems.Count > 0,
                    HasMultipleSelected = View.SelectedItems.Count > 1,
                    HasImages = View.MediaCollection.HasImages,
                };
                // Checks the disk for each selected file and stops at the first missing one. It
                // runs only when the data service holds any media, so an empty media list never
                // reports missing files. Null entries in the selection are skipped.
                args.HasMissingMedia = args.HasMedia && View.SelectedItems.Any(media => media != null && !System.IO.File.Exists(media.Filename));

                MediaCommandStateChanged.Raise(this, new EventArgs<MediaCommandStateEventArgs>(args));
            }
        }

        internal void EnableCommands()
        {
            // Single entry point used by activation, deletion and settings changes to republish
            // command state.
            OnMediaCommandStateChanged();
        }

        /// <summary>
        /// Add media to the view.
        /// </summary>
        internal void AddMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Add", null);

            // Commands run on whichever work item is currently active, not necessarily this
            // presenter's own; the cast reaches ActiveWorkItem on the concrete service.
            var activeworkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeworkItem.State))
            {
                // SelectedMediaFiles lives on the root work item and is set to null so the
                // new-media command does not see files from an earlier call; the overload below
                // fills it with the caller's list instead.
                activeworkItem.RootWorkItem.State["SelectedMediaFiles"] = null;
                activeworkItem.State["SelectedMediaContainer"] = MediaContainer;

                // The command is disabled before it runs when the data service is read-only; see
                // CheckCommandStatus.
                activeworkItem.Commands["MediaNewMedia"].Status = CheckCommandStatus();
                activeworkItem.Commands["MediaNewMedia"].Execute();
            }
        }

        /// <summary>
        /// Add the given files as media to the view.
        /// </summary>
        internal void AddMedia(IList<string> files)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Add", null);

            var activeworkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeworkItem.State))
            {
                // The caller's file list is handed to the command through root state, while the
                // target container goes on the active work item.
                activeworkItem.RootWorkItem.State["SelectedMediaFiles"] = files;
                activeworkItem.State["SelectedMediaContainer"] = MediaContainer;

                activeworkItem.Commands["MediaNewMedia"].Execute();
            }
        }

        internal void ImportFromAlbumWALKfromTV()
        {
            var activeworkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeworkItem.State))
            {
                // Only the target container is passed before the gallery command runs.
                activeworkItem.State["SelectedMediaContainer"] = MediaContainer;

                activeworkItem.Commands["OpenAlbumWalkGallery"].Execute();
            }
        }

        /// <summary>
        /// Delete one or more pieces of media.
        /// </summary>
        internal void DeleteMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Delete", null);

            WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            workItem.State["SelectedMedia"] = FixMedia(View.SelectedItems);
            // Here the container comes from the view, and these values are written straight into
            // the active work item's state without a VolatileState scope.
            workItem.State["SelectedMediaContainer"] = View.MediaContainer;

            workItem.Commands["MediaDeleteMedia"].Execute();
        }

        /// <summary>
        /// Link to other containers.
        /// </summary>
        internal void LinkMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.LinkToPerson", null);

            var activeworkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeworkItem.State))
            {
                // Cleared first so the check after the find command only sees a selection that the
                // command itself placed in SelectedMedia.
                activeworkItem.State["SelectedMedia"] = null;
                activeworkItem.State["MediaAllowMultiple"] = true;

                activeworkItem.Commands["MediaFindMedia"].Execute();

                // A null result means the find step chose nothing, and no link is attempted.
                if (activeworkItem.State["SelectedMedia"] != null)
                {
                    activeworkItem.State["SelectedMediaContainer"] = MediaContainer;
                    activeworkItem.Commands["MediaLinkMedia"].Execute();
                }
            }
        }

        /// <summary>
        /// Link to other containers.
        /// </summary>
        internal void LinkMedia(IList<IMedia> media)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.LinkToPerson", null);

            var activeworkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeworkItem.State))
            {
                // The caller supplies the media, so the find step of the parameterless overload is
                // skipped.
                activeworkItem.State["SelectedMedia"] = media;
                activeworkItem.State["SelectedMediaContainer"] = MediaContainer;
                activeworkItem.Commands["MediaLinkMedia"].Execute();
            }
        }

        /// <summary>
        /// Unlink the selected media from this container.
        /// </summary>
        internal void UnlinkMedia()
        {
            // When the view is set to show usage instead, this action opens the usage dialog and
            // nothing is unlinked.
            if (View.ShowUsageInsteadOfUnlink)
            {
                ViewUsage();
                return;
            }

            WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = View.SelectedItems;
                workItem.State["SelectedMediaContainer"] = MediaContainer;
                workItem.Commands["MediaUnlinkMedia"].Execute();
            }
        }

        /// <summary>
        /// Mark the selected media as private
        /// </summary>
        internal void PrivatizeMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.MarkPrivate", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;
                activeWorkItem.State["SelectedMediaContainer"] = MediaContainer;

                activeWorkItem.Commands["MediaPrivatizeMedia"].Execute();
            }
        }

        /// <summary>
        /// Apply a watermark to the selected media
        /// </summary>
        internal void UseWatermarkForMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.EditMediaWatermark", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;
                activeWorkItem.State["SelectedMediaContainer"] = MediaContainer;

                activeWorkItem.Commands["MediaUseWatermark"].Execute();
            }
        }

        /// <summary>
        /// Scan one or more media
        /// </summary>
        internal void ScanMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Scan", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMediaContainer"] = MediaContainer;
                activeWorkItem.Commands["MediaScanImage"].Execute();
            }
        }

        /// <summary>
        /// Display the rename file dialog
        /// </summary>
        internal void RenameMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Rename", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                // Only the selection is passed; the rename command receives no container.
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;
                activeWorkItem.Commands["MediaRenameFile"].Execute();
            }
        }

        /// <summary>
        /// Launch the link to person workflow
        /// </summary>
        internal void LinkToPerson()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.LinkToPerson", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                // The MediaLinkToPerson flag is set alongside the selection before the command
                // runs.
                activeWorkItem.State["MediaLinkToPerson"] = true;
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;

                activeWorkItem.Commands["MediaLinkToPerson"].Execute();
            }
        }

        internal void LinkToSource()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.LinkToSource", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;

                activeWorkItem.Commands["MediaLinkToSource"].Execute();
            }
        }

        internal void OpenFile()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Open", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMediaContainer"] = MediaContainer;
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;
                activeWorkItem.Commands["MediaOpenMedia"].Execute();
            }
        }

        [EventSubscription("ContainerMediaChanged", ThreadOption.UserInterface)]
        public void HandleMediaCollectionChanged(object sender, MediaEventArgs args)
        {
            // Events that this presenter raised itself are ignored.
            if (sender == this)
                return;

            // Interface operands compare by reference, so only the exact same container clears the
            // collection; changes to other containers leave this view alone.
            if (args.Container == MediaContainer)
            {
                View.MediaCollection.Clear();
            }
        }

        /// <summary>
        /// Display the usage dialog for the selected image
        /// </summary>
        internal void ViewUsage()
        {
            WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = View.SelectedItems;
                workItem.State["SelectedMediaContainer"] = MediaContainer;
                workItem.State["MediaAllowLinking"] = true;
                workItem.Commands["MediaViewUsage"].Execute();
            }
        }

        /// <summary>
        /// Display the view mode for the media
        /// </summary>
        internal void ViewDetails()
        {
            WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(workItem.State))
            {
                workItem.State["SelectedMedia"] = View.SelectedItems;
                workItem.State["MediaAllowLinking"] = true;
                InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.ViewDetails", null);
                // ShowDetailsView picks the command: true runs MediaEditMedia, false runs
                // MediaViewDetails, and both see the same selection and linking flag.
                if (View.ShowDetailsView)
                {
                    workItem.Commands["MediaEditMedia"].Execute();
                }
                else
                {
                    workItem.Commands["MediaViewDetails"].Execute();
                }
            }
        }

        /// <summary>
        /// Categorize one or more media
        /// </summary>
        internal void CategorizeMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Categorize", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                // CategoryType tells the category editor that it works on media categories.
                activeWorkItem.State["CategoryType"] = CategoryType.Media;
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;

                activeWorkItem.Commands["CategoyEditCategories"].Execute();
            }
        }

        /// <summary>
        /// Print one or more media
        /// </summary>
        internal void PrintMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Print", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMedia"] = View.SelectedItems;

                activeWorkItem.Commands["MediaPrintMedia"].Execute();
            }
        }

        internal void PrintMediaReport()
        {
            // With no subscriber, nothing is traced or published; with one, only the first
            // selected item is sent.
            if (PublishMediaReport != null)
            {
                InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Print", null);

                PublishMediaReport(this, new EventArgs<IMedia>(View.SelectedItems[0]));
            }
        }

        internal void SetupRelink()
        {
            // Called when a drag starts: the source container and dragged items go into root
            // state, so RelinkMedia can read them on drop in whichever presenter receives it.
            WorkItem.RootWorkItem.State["SelectedMediaContainer"] = MediaContainer;
            WorkItem.RootWorkItem.State["MediaDragDropItems"] = View.SelectedItems;
        }

        /// <summary>
        /// Media has been dropped on the media list.
        /// Link it to this container and unlink it from the source container.
        /// </summary>
        internal void RelinkMedia()
        {
            var srcContainer = WorkItem.RootWorkItem.State["SelectedMediaContainer"] as IMediaContainer;
            var media = WorkItem.RootWorkItem.State["MediaDragDropItems"] as IList<IMedia>;

            // Both entries must still be present with the expected types; otherwise the drop does
            // nothing.
            if (srcContainer != null && media != null)
            {
                // Root SelectedMediaContainer and SelectedMedia are set to null first, so only the
                // values written on the active work item below take part in the move.
                WorkItem.RootWorkItem.State["SelectedMediaContainer"] = null;
                WorkItem.RootWorkItem.State["SelectedMedia"] = null;

                WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
                using (new VolatileState(workItem.State))
                {
                    workItem.State["SelectedMediaContainer"] = MediaContainer;
                    workItem.State["SelectedMedia"] = media;

                    workItem.Commands["MediaLinkMedia"].Execute();
                    // The list is read back after linking, and whatever the link command leaves in
                    // SelectedMedia is what gets unlinked from the source. A null or empty result
                    // skips the unlink, so media leave the source only when the link step returned
                    // them.
                    media = workItem.State["SelectedMedia"] as IList<IMedia>;
                    if (media != null && media.Count > 0)
                    {

                        workItem.State["SelectedMediaContainer"] = srcContainer;
                        workItem.State["SelectedMedia"] = media;
                        // Warnings are suppressed for the unlink half of a move.
                        workItem.State["MediaSupressWarnings"] = true;
                        workItem.Commands["MediaUnlinkMedia"].Execute();
                    }
                }
            }
        }

        /// <summary>
        /// Paste an object into the media list.
        /// </summary>
        internal void PasteMedia()
        {
            WorkItem workItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            // Save the drag drop items and restore after the paste
            object dragdropitems = workItem.RootWorkItem.State["MediaDragDropItems"];

            using (new VolatileState(workItem.State))
            {
                // Clear the drag drop items to prevent the command from finding them and deleting them
                if (MediaContainer == null)
                {
                    workItem.RootWorkItem.State["MediaDragDropItems"] = null;
                }

                // The target container is written even when it is null, and the paste command runs
                // with it.
                workItem.State["SelectedMediaContainer"] = MediaContainer;
                workItem.Commands["MediaPasteMedia"].Execute();
            }

            // Restore the drag drop items
            if (dragdropitems != null)
            {
                workItem.RootWorkItem.State["MediaDragDropItems"] = dragdropitems;
            }
        }

        /// <summary>
        /// Copy the selected items to the clipboard
        /// </summary>
        internal void CopyMedia()
        {
            // Runs on this presenter's own work item rather than the active one, and sets no state
            // first.
            Command cmd = WorkItem.Commands["MediaCopyMedia"];
            cmd.Execute();
        }

        internal void CreateSlideshow()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.CreateSlideShow", null);

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["SelectedMediaContainer"] = MediaContainer;
                activeWorkItem.Commands["MediaCreateSlideShow"].Execute();
            }
        }

        internal void FindMissingMedia()
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.FindMissing", null);

            Command cmd = WorkItem.Commands["MediaFindMissingMedia"];
            cmd.Execute();
        }

        internal void LaunchStoryDialog(IMedia story)
        {
            InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.NewSmartStory", null);

            // The command is used as MyCommand so Execute can take the container and story
            // together as a tuple argument; its status follows the read-only check.
            var cmd = (MyCommand)WorkItem.Commands["LaunchStoryDialog"];
            cmd.Status = CheckCommandStatus();
            cmd.Execute(new EventArgs<Tuple<IMediaContainer, IMedia>>(Tuple.Create(MediaContainer, story)));
        }

        /// <summary>
        /// Force a thumbnail refresh
        /// </summary>
        internal void RefreshThumbnails()
        {
            // The command rebuilds the thumbnails first, then the view is redrawn to show them.
            Command cmd = WorkItem.Commands["MediaRefreshThumbnail"];
            cmd.Execute();

            View.RefreshView();
        }

        /// <summary>
        /// Force a thumbnail refresh
        /// </summary>
        internal void RefreshThumbnail(IMedia media)
        {
            var activeWorkItem = (WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>();
            // Only images, PDFs and tap files have thumbnails rebuilt; any other file is left
            // untouched.
            if (ImageUtils.IsImage(media.Filename) || ImageUtils.IsPdf(media.Filename) || ImageUtils.IsTap(media.Filename))
            {
                // FindMedia must locate the file through the active work item first; if it fails,
                // neither the thumbnail nor the media cache is updated.
                if (FindMediaHelper.FindMedia(activeWorkItem.ActiveWorkItem, media))
                {
                    FTM.Shared.Controls.ImageProcessing.ImageUtils.RefreshThumbnail(media);
                    Internal.MediaCache.UpdateMedia(media);
                }
            }
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// Returns a new list the same length as the input: each SlideshowMedia is replaced by its
        /// Original, and all other items are kept in order. For example, a photo followed by a
        /// slideshow entry wrapping a scan becomes the photo followed by the scan.
        /// </summary>
        private IList<IMedia> FixMedia(IList<IMedia> media)
        {
            List<IMedia> fixedmedia = new List<IMedia>(media.Count);
            foreach (IMedia item in media)
            {
                if (item is Slideshow.SlideshowMedia)
                {
                    fixedmedia.Add(((Slideshow.SlideshowMedia)item).Original);
                }
                else
                {
                    fixedmedia.Add(item);
                }
            }
            return fixedmedia;
        }

        /// <summary>
        /// Return if the given medium has a mapping entry in the sync tree
        /// </summary>
        /// <param name="medium"></param>
        /// <returns></returns>
        internal bool MediaHasSyncMappingEntry(IMedia medium)
        {
            // Shortcut
            if (medium == null || Settings.Default.SyncValidateState != SyncValidateState.Active)
            {
                // A null medium or inactive sync validation counts as no mapping, without asking
                // the sync service.
                return false;
            }

            // A non-empty artifact ID from the sync service means a mapping exists; a null or
            // empty ID means none.
            return !string.IsNullOrEmpty(WorkItem.Services.Get<ISyncService>().GetArtifactAmtIdByFtmId(medium.ID.ToString()));
        }

        internal void ResyncMedia(IList<IMedia> media)
        {
            // A tool to allow a mapping entry to be added to the sync export file
            // by "changing" the item so it's dirty -- while not being dirty.
            // It must be a valid change that the DB allows so just setting Dirty
            // without any changes won't work.
            if (media != null && media.Count == 1 && !MediaHasSyncMappingEntry(media[0]))
            {
                media[0].Date = media[0].Date; // set date so it's in tree
            }

            // The event is raised in every case, including for a null or multi-item list; only the
            // single unmapped item has its date touched first.
            ResyncMediaEvent.Raise(this, new EventArgs<IList<IMedia>>(media));
        }

        internal void SetAsThumbnail(IList<IMedia> mediaList)
        {
            if (mediaList != null && mediaList.Count > 0)
            {
                // The person selected in root state is the fallback, and a container that is
                // itself a person takes precedence. The cast is direct, so that root entry must
                // hold an IPerson or null.
                IPerson person = (IPerson)WorkItem.RootWorkItem.State["SelectedPerson"];

                if (MediaContainer is IPerson)
                {
                    person = MediaContainer as IPerson;
                }

                if (person != null)
                {
                    // The photo is assigned inside the CommandSetPhoto scope created from the
                    // person's text and ID; only the first media item is used.
                    using (FTM.Data.Commands.CommandCreators.PersonCommandCreator.Create<FTM.Data.Commands.Person.CommandSetPhoto>(person.ToString(), (int)person.ID))
                    {
                        person.Photo = mediaList[0];
                    }

                    // The refresh flag is true so OnMediaChanged rebuilds the new photo's
                    // thumbnail.
                    MediaChanged.Raise(this, new EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(MediaEventArgs.MediaToList(mediaList[0])), true)));
                }
            }
        }

        public void SeatAsProfilePicture(IPerson person, IMedia media)
        {
            // Missing input or no active work item ends the call silently.
            if (person == null || media == null)
                return;

            var activeWorkItem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            if (activeWorkItem == null)
                return;

            // These entries are written without a VolatileState scope; WorkFlow tells the crop
            // viewer which flow it runs in.
            activeWorkItem.State["SelectedMedia"] = MediaEventArgs.MediaToList(media);
            activeWorkItem.State["SelectedMediaContainer"] = person;
            activeWorkItem.State["WorkFlow"] = "LinkToExistingPicture";
            activeWorkItem.Commands["MediaCropViewer"].Execute();
        }

        private CommandStatus CheckCommandStatus()
        {
            // Read-only data disables the command; every other case enables it.
            if (DataService.IsReadOnly)
            {
                return CommandStatus.Disabled;
            }
            return CommandStatus.Enabled;
        }

        #endregion

        #region Media Sync

        internal bool CanDownloadAWALKFromTV()
        {
            var connectionManager = WorkItem.Services.Get<IConnectionManager>();
            // A missing connection manager counts as offline.
            if (connectionManager == null || connectionManager.ConnectionState != ConnectionState.Connected)
            {
                return false;
            }

            var cloudSyncService = WorkItem.RootWorkItem.Services.Get<global::Sync.SMK.ICloudSyncService>();
            // A signed-out cloud sync session also hides the download.
            if (!cloudSyncService.IsLoggedIn)
            {
                return false;
            }

            // hide download content from AlbumWALK when the gallery is open
            if (WorkItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status != CommandStatus.Enabled)
            {
                return false;
            }

            return true;
        }

        #endregion

		#region AlbumWALK

        public int GetAWSpotsCount(IMedia media)
        {
            // Anything that is not a tap file has no spots.
            if (!ImageUtils.IsTap(media?.Filename))
                return 0;

            // The tap file comes from a shared pool indexed by media; a missing pool or entry
            // yields null and a count of 0.
            IAlbumWalkTapFile tapFile = WorkItem.RootWorkItem.Services.Get<IAlbumWalkTapFilePool>(true)?[media];
            // Only spots with a positive radius count; for example, radii 5, 0 and 3 give 2. Any
            // null along the chain gives 0.
            return tapFile?.Story?.Spots?.Count(b => b.Radius > 0) ?? 0;
        }

        #endregion
    }
}
