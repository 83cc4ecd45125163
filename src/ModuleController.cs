/*
 * Runs the media module's commands by hooking a table of named handlers onto the root work item's
 * commands once the work item starts, and unhooking them when it terminates. Most handlers follow
 * one pattern: get the active work item from the activation service, add a child
 * ControlledWorkItem for a dialog controller, copy named State keys into it, call Run, copy some
 * keys back, then call Terminate. State is shared through the State dictionaries of the active
 * work item and the root work item, under keys such as "SelectedMedia", "SelectedMediaFiles" and
 * "MediaDragDropItems". Media opened for editing are tracked by a lazily created
 * MediaWatchManager, whose change notifications are republished as MediaChanged for items that
 * still exist. The manager is dropped when the database closes or the work item terminates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FileSystemFacade;
using FtmDF = FTM.Data.DF;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.Media.Controllers;
using FTM.Media.Views;
using FTM.Shared;
using FTM.Shared.Configuration.V3;
using FTM.Shared.Controls.ImageProcessing;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;
using FTM.Shared.Services;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Commands;
using TaldaTor.Shared.Interfaces;
using System.IO;
using FTM.Media.Views.Helpers;
using FTM.Media.Views.ScanMedia;

namespace FTM.Media
{
    /// <summary>
    /// Controller for the media work item; it holds no media data itself and reads or writes the
    /// current selection through work item State.
    /// </summary>
    public class ModuleController : WorkItemController
    {
        /// <summary>
        /// Maps each root command name to its handler delegate. The same stored delegate is added
        /// in WorkItem_RunStarted and removed in WorkItem_Terminated, so the -= finds an equal
        /// delegate. Dictionary.Add throws on a duplicate name, so each command can appear only
        /// once.
        /// </summary>
        private Dictionary<string, EventHandler> globalCommands;
        /// <summary>
        /// Null until InitializeWatchManager runs, and set back to null by CleanupWatchManager, so
        /// the next open after a cleanup builds a fresh manager.
        /// </summary>
        private MediaWatchManager watchManager;

        /// <summary>
        /// Builds the command table only; nothing is attached to any command until the work item
        /// raises RunStarted.
        /// </summary>
        public ModuleController()
        {
            globalCommands = new Dictionary<string, EventHandler>();
            globalCommands.Add("MediaNewMedia", CommandNewMedia);
            globalCommands.Add("LaunchStoryDialog", CommandLaunchStoryDialog);
            globalCommands.Add("MediaScanImage", CommandScanImage);
            globalCommands.Add("MediaCreateSlideShow", CommandShowSlideshow);
            globalCommands.Add("MediaCopyFiles", CommandCopyFiles);
            globalCommands.Add("MediaDeleteMedia", CommandDeleteMedia);
            globalCommands.Add("MediaFindMedia", CommandFindMedia);
            globalCommands.Add("MediaLinkMedia", CommandLinkMedia);
            globalCommands.Add("MediaUnlinkMedia", CommandUnlinkMedia);
            globalCommands.Add("MediaUnlinkAllMedia", CommandUnlinkAllMedia);
            globalCommands.Add("MediaRenameFile", CommandRenameMedia);
            globalCommands.Add("MediaOpenMedia", CommandOpenMedia);
            globalCommands.Add("MediaPickMedia", CommandPickMedia);
            globalCommands.Add("MediaPrintMedia", CommandPrintMedia);
            globalCommands.Add("MediaPrintMediaReport", CommandPrintMediaReport);
            globalCommands.Add("MediaViewUsage", CommandViewUsage);
            globalCommands.Add("MediaViewDetails", CommandViewDetails);
            globalCommands.Add("MediaCropViewer", CommandMediaCropViewer);
            globalCommands.Add("MediaCategorizeMedia", CommandCategorizeMedia);
            globalCommands.Add("MediaFindMissingMedia", CommandFindMissingMedia);
            globalCommands.Add("MediaRefreshThumbnail", CommandRefreshThumbnail);
            globalCommands.Add("MediaCopyMedia", CommandCopyMedia);
            globalCommands.Add("MediaPasteMedia", CommandPasteMedia);
            globalCommands.Add("MediaPrivatizeMedia", CommandPrivatizeMedia);
            globalCommands.Add("MediaUseWatermark", MediaUseWatermark);
        }

        /// <summary>
        /// Empty because setup is driven by the RunStarted and Terminated events subscribed in
        /// OnBuiltUp.
        /// </summary>
        public override void Run() { }

        /// <summary>
        /// Subscribes to the lifecycle events; the command handlers are attached later, when
        /// RunStarted fires.
        /// </summary>
        protected override void OnBuiltUp()
        {
            WorkItem.RunStarted += WorkItem_RunStarted;
            WorkItem.Terminated += WorkItem_Terminated;
        }

        #region Service Events
        /// <summary>
        /// The bool in the tuple is always true where this class raises the event.
        /// </summary>
        [EventPublication("MediaChanged")]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        /// <summary>
        /// Carries a single media item: CommandPrintMediaReport sends only the first selected item.
        /// </summary>
        [EventPublication("Publish_MediaItemReport")]
        public event EventHandler<EventArgs<IMedia>> PublishMediaReport;

        /// <summary>
        /// Closing the database clears the watched items and drops the manager, so a newly opened
        /// database starts with no tracked files.
        /// </summary>
        [EventSubscription("FtmDatabaseClosed")]
        public void OnFtmDatabaseClosed(object sender, EventArgs e)
        {
            CleanupWatchManager();
        }
        #endregion

        #region Subscribed Events

        /// <summary>
        /// Goes through the SelectedMedia setter, so the selection lands in both this work item's
        /// State and the root State.
        /// </summary>
        [EventSubscription("MediaSelected")]
        public void OnMediaSelected(object sender, MediaEventArgs e)
        {
            SelectedMedia = e.Media;
        }

        /// <summary>
        /// Runs on the UI thread. If any deleted item has the same ID as the root "LastMediaLinked"
        /// entry, that entry is cleared. The loop does not stop at the first match, and a second
        /// match only writes null again.
        /// </summary>
        [EventSubscription("MediaDeleted", ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs e)
        {
            var story = WorkItem.RootWorkItem.State["LastMediaLinked"] as IMedia;
            if (story != null && e.HasMedia)
            {
                foreach (var media in e.Media)
                {
                    if (media.ID == story.ID)
                    {
                        WorkItem.RootWorkItem.State["LastMediaLinked"] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the flags from the event to MediaCommands.ChangeStatus; the last two arguments
        /// are fixed at false and true here.
        /// </summary>
        [EventSubscription("MediaCommandStateChanged")]
        public void OnMediaCommandStateChanged(object sender, EventArgs<MediaCommandStateEventArgs> e)
        {
            MediaCommands.ChangeStatus(this.WorkItem, e.Data.IsReadOnly, e.Data.HasMedia, e.Data.HasSelected,
                                       e.Data.HasMultipleSelected, e.Data.HasMissingMedia, e.Data.HasImages, false,
                                       true);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Does nothing when the data service is read-only. When the arguments carry a container
        /// and story tuple, as sent by LaunchStoryEditor, both are taken from it; otherwise only
        /// the container is read from the active work item's "SelectedMediaContainer".
        /// </summary>
        [CommandHandler("LaunchStoryDialog")]
        public void CommandLaunchStoryDialog(object sender, EventArgs e)
        {
            var wia = (WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>();
            var ds = WorkItem.Services.Get<IDataService>();
            var activeWorkItem = wia.ActiveWorkItem;

            if (!ds.IsReadOnly)
            {
                var stdController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<StoryDialogController>>();

                // LaunchStoryEditor passes null for Item1, so a story opened that way reaches the
                // dialog with a null MediaContainer instead of the one held in State.
                if (e is EventArgs<Tuple<IMediaContainer, IMedia>>)
                {
                    var storyArgs = e as EventArgs<Tuple<IMediaContainer, IMedia>>;
                    stdController.Controller.MediaContainer = storyArgs.Data.Item1;
                    stdController.Controller.Story = storyArgs.Data.Item2;
                }
                else
                {
                    stdController.Controller.MediaContainer =
                        (IMediaContainer)activeWorkItem.State["SelectedMediaContainer"];
                }

                // Terminate follows Run directly. This handler copies nothing back, but in the
                // other handlers any result must be read from the child's State before this call.
                stdController.Run();
                stdController.Terminate();
            }
        }

        /// <summary>
        /// Any exception inside this handler is caught and discarded, so a failure leaves no
        /// message and may leave the active State partly updated.
        /// </summary>
        [CommandHandler("MediaNewMedia")]
        public void CommandNewMedia(object sender, EventArgs e)
        {
            try
            {
                WorkItem activeWorkItem =
                    (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>())
                                .ActiveWorkItem;

                var nmController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<NewMediaController>>();
                nmController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];

                // Selection and files come from the SelectedMedia and SelectedMediaFiles
                // properties, which read the root State rather than the active work item.
                // CommandPasteMedia relies on this by putting pasted file paths in the root State.
                nmController.State["SelectedMedia"] = SelectedMedia;
                nmController.State["SelectedMediaFiles"] = SelectedMediaFiles;
                nmController.State["SelectedMediaFromTV"] = activeWorkItem.State["SelectedMediaFromTV"];
                nmController.State["MediaImagesOnly"] = activeWorkItem.State["MediaImagesOnly"];

                nmController.Run();

                // Results go back to the active work item's State, not the root: the chosen media,
                // any TV selection, and whether the add was cancelled.
                activeWorkItem.State["SelectedMedia"] = nmController.State["SelectedMedia"];
                activeWorkItem.State["SelectedMediaFromTV"] = nmController.State["SelectedMediaFromTV"];
                activeWorkItem.State["MediaAddCancelled"] = nmController.State["MediaAddCancelled"];
                // only on first use
                SelectedMediaFiles = null;

                nmController.Terminate();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Round-trips "SelectedMediaFiles" of the active work item through the copy dialog, so the
        /// list may be replaced by the dialog's result.
        /// </summary>
        [CommandHandler("MediaCopyFiles")]
        public void CommandCopyFiles(object sender, EventArgs e)
        {
            WorkItem activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var copyController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<CopyMediaController>>();
            copyController.State["SelectedMediaFiles"] = activeWorkItem.State["SelectedMediaFiles"];
            copyController.Run();

            activeWorkItem.State["SelectedMediaFiles"] = copyController.State["SelectedMediaFiles"];

            copyController.Terminate();
        }

        /// <summary>
        /// When the sync service reports a sync in progress, this shows a warning and returns
        /// before any delete dialog is created.
        /// </summary>
        [CommandHandler("MediaDeleteMedia")]
        public void CommandDeleteMedia(object sender, EventArgs e)
        {
            var syncService = WorkItem.Services.Get<ISyncService>(true);
            if (syncService != null)
            {
                var syncState = syncService.GetCurrentState();
                if (syncState != null && syncState.IsSyncing)
                {
                    MessageBox.Show("Media cannot be deleted while syncing.\nWait for syncing completion or cancel it.",
                        GlobalStrings.DeleteMedia, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            var activeWorkItem = (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var mediaController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<DeleteMediaController>>();
            mediaController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            mediaController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];

            mediaController.Run();

            // After the dialog closes, only "MediaLinkToPerson" is copied back to the caller.
            activeWorkItem.State["MediaLinkToPerson"] = mediaController.State["MediaLinkToPerson"];
            mediaController.Terminate();
        }

        /// <summary>
        /// Passes ten State keys into the find dialog and copies five back: the selection, view
        /// mode, categories, directory and the picked images.
        /// </summary>
        [CommandHandler("MediaFindMedia")]
        public void CommandFindMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var mediaController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<FindMediaDialogController>>();
            mediaController.State["MediaViewByObject"] = activeWorkItem.State["MediaViewByObject"];
            mediaController.State["SelectedCategories"] = activeWorkItem.State["SelectedCategories"];
            mediaController.State["SelectedPerson"] = activeWorkItem.State["SelectedPerson"];
            mediaController.State["MediaImagesOnly"] = activeWorkItem.State["MediaImagesOnly"];
            mediaController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            mediaController.State["SelectedMediaDirectory"] = activeWorkItem.State["SelectedMediaDirectory"];
            mediaController.State["FindMediaDialogHideTapFiles"] = activeWorkItem.State["FindMediaDialogHideTapFiles"];
            mediaController.State["FindMediaDialogAddMediaEnabled"] = activeWorkItem.State["FindMediaDialogAddMediaEnabled"];
            mediaController.State["FindMediaDialogPickImageMode"] = activeWorkItem.State["FindMediaDialogPickImageMode"];
            mediaController.State["MediaAllowMultiple"] = activeWorkItem.State["MediaAllowMultiple"];

            mediaController.Run();

            activeWorkItem.State["SelectedMedia"] = mediaController.State["SelectedMedia"];

            activeWorkItem.State["MediaViewByObject"] = mediaController.State["MediaViewByObject"];
            activeWorkItem.State["SelectedCategories"] = mediaController.State["SelectedCategories"];
            activeWorkItem.State["SelectedMediaDirectory"] = mediaController.State["SelectedMediaDirectory"];

            activeWorkItem.State["FindMediaDialogPickedImages"] = mediaController.State["FindMediaDialogPickedImages"];

            mediaController.Terminate();
        }

        /// <summary>
        /// Creates no child work item; it configures a file picker from optional State keys and
        /// applies each key only when it is non-null. Convert.ToBoolean accepts a bool or a
        /// "True"/"False" string and throws on other text. The result of SelectFiles replaces
        /// "SelectedMediaFiles" on the active work item.
        /// </summary>
        [CommandHandler("MediaPickMedia")]
        public void CommandPickMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var filePicker = new SelectMediaHelper();
            if (activeWorkItem.State["MediaText"] != null)
            {
                filePicker.Title = activeWorkItem.State["MediaText"].ToString();
            }
            if (activeWorkItem.State["SelectedMediaDirectory"] != null)
            {
                filePicker.Directory = activeWorkItem.State["SelectedMediaDirectory"].ToString();
            }
            if (activeWorkItem.State["SelectedMediaFiles"] != null)
            {
                filePicker.Filename = activeWorkItem.State["SelectedMediaFiles"].ToString();
            }
            if (activeWorkItem.State["MediaImagesOnly"] != null)
            {
                filePicker.ImagesOnly = Convert.ToBoolean(activeWorkItem.State["MediaImagesOnly"]);
            }
            if (activeWorkItem.State["MediaAllowMultiple"] != null)
            {
                filePicker.Multiselect = Convert.ToBoolean(activeWorkItem.State["MediaAllowMultiple"]);
            }

            activeWorkItem.State["SelectedMediaFiles"] = filePicker.SelectFiles();
        }

        /// <summary>
        /// Passes the container, the container list and the selection to the link dialog, then
        /// copies the selection back. CommandPasteMedia runs this command after it has placed
        /// pasted media in "SelectedMedia".
        /// </summary>
        [CommandHandler("MediaLinkMedia")]
        public void CommandLinkMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var linkController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<LinkMediaController>>();
            linkController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];
            linkController.State["SelectedMediaContainerList"] = activeWorkItem.State["SelectedMediaContainerList"];

            linkController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            linkController.Run();

            activeWorkItem.State["SelectedMedia"] = linkController.State["SelectedMedia"];
            linkController.Terminate();
        }

        /// <summary>
        /// Unlinks the selection from one container; "MediaSupressWarnings" is passed through as
        /// is, and nothing is copied back.
        /// </summary>
        [CommandHandler("MediaUnlinkMedia")]
        public void CommandUnlinkMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var ulController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<UnlinkMediaController>>();
            ulController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];
            ulController.State["MediaSupressWarnings"] = activeWorkItem.State["MediaSupressWarnings"];

            ulController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            ulController.Run();
            ulController.Terminate();
        }

        /// <summary>
        /// Also passes the link collection and the delete flag; as with single unlinking, no result
        /// is read back.
        /// </summary>
        [CommandHandler("MediaUnlinkAllMedia")]
        public void CommandUnlinkAllMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var ulController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<UnlinkAllMediaController>>();
            ulController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];

            ulController.State["MediaLinksCollection"] = activeWorkItem.State["MediaLinksCollection"];
            ulController.State["MediaDeleteItems"] = activeWorkItem.State["MediaDeleteItems"];
            ulController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            ulController.Run();
            ulController.Terminate();
        }

        /// <summary>
        /// Same shape as the unlink handlers: container and selection in, nothing out.
        /// </summary>
        [CommandHandler("MediaPrivatizeMedia")]
        public void CommandPrivatizeMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var controller = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<PrivatizeMediaController>>();
            controller.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];
            controller.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            controller.Run();
            controller.Terminate();
        }
        /// <summary>
        /// Same shape as CommandPrivatizeMedia, but with the watermark controller.
        /// </summary>
        [CommandHandler("MediaUseWatermark")]
        public void MediaUseWatermark(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var controller = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<UseWatermarkMediaController>>();
            controller.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];
            controller.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            controller.Run();
            controller.Terminate();
        }

        /// <summary>
        /// While the static ScannerController.IsScanning flag is set, a second request is ignored
        /// with no message.
        /// </summary>
        [CommandHandler("MediaScanImage")]
        public void CommandScanImage(object sender, EventArgs e)
        {
            if (!ScannerController.IsScanning)
            {
                WorkItem activeWorkItem;
                activeWorkItem =
                    (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

                var scCon = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<ScannerController>>();
                scCon.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];
                scCon.Run();
                scCon.Terminate();
            }
        }

        /// <summary>
        /// The slideshow controller gets no State from this handler.
        /// </summary>
        [CommandHandler("MediaCreateSlideShow")]
        public void CommandShowSlideshow(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var slideshow = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<SlideShowController>>();
            slideshow.Run();
            slideshow.Terminate();
        }

        /// <summary>
        /// Only the selection is passed; any rename result stays inside the child work item.
        /// </summary>
        [CommandHandler("MediaRenameFile")]
        public void CommandRenameMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var renameController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<RenameMediaController>>();
            renameController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            renameController.Run();
            renameController.Terminate();
        }

        /// <summary>
        /// Prints whatever the active work item holds in "SelectedMedia".
        /// </summary>
        [CommandHandler("MediaPrintMedia")]
        public void CommandPrintMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var printController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<PrintMediaController>>();
            printController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            printController.Run();
            printController.Terminate();
        }

        /// <summary>
        /// Reads the selection from the root State. Only the first item is published, so with three
        /// items selected the report covers item 0 alone. Nothing happens when no one subscribes or
        /// the selection is empty.
        /// </summary>
        [CommandHandler("MediaPrintMediaReport")]
        public void CommandPrintMediaReport(object sender, EventArgs e)
        {
            var selectedMedia = SelectedMedia;

            if (PublishMediaReport != null && selectedMedia != null && selectedMedia.Count > 0)
            {
                PublishMediaReport(this, new EventArgs<IMedia>(selectedMedia[0]));
            }
        }

        /// <summary>
        /// Passes the linking permission along with the container and selection to the usage view.
        /// </summary>
        [CommandHandler("MediaViewUsage")]
        public void CommandViewUsage(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var viewController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<MediaUsageViewController>>();
            viewController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];
            viewController.State["MediaAllowLinking"] = activeWorkItem.State["MediaAllowLinking"];
            viewController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];

            viewController.Run();
            viewController.Terminate();
        }

        /// <summary>
        /// Passes the workflow, the crop-tool flag and the linking permission so the viewer can
        /// enable the matching tools.
        /// </summary>
        [CommandHandler("MediaViewDetails")]
        public void CommandViewDetails(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var viewController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<MediaViewerDialogController>>();

            viewController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            viewController.State["WorkFlow"] = activeWorkItem.State["WorkFlow"];
            viewController.State["MediaCropToolEnabled"] = activeWorkItem.State["MediaCropToolEnabled"];
            viewController.State["MediaAllowLinking"] = activeWorkItem.State["MediaAllowLinking"];
            viewController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];

            viewController.Run();
            viewController.Terminate();
        }

        [CommandHandler("MediaCropViewer")]
        public void CommandMediaCropViewer(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            // The one handler here that checks for a missing active work item before using it.
            if (activeWorkItem == null) return;

            var viewController = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<Views.CropMediaDialog.MediaCropDialogController>>();
            viewController.State["WorkFlow"] = activeWorkItem.State["WorkFlow"];
            viewController.State["SelectedMedia"] = activeWorkItem.State["SelectedMedia"];
            viewController.State["SelectedMediaContainer"] = activeWorkItem.State["SelectedMediaContainer"];

            viewController.Run();
            viewController.Terminate();
        }

        /// <summary>
        /// Opens no dialog of its own. It sets "CategoryType" to Media inside a VolatileState scope
        /// on the active State and runs the "CategoyEditCategories" command by that exact name. The
        /// scope is disposed when the block ends.
        /// </summary>
        [CommandHandler("MediaCategorizeMedia")]
        public void CommandCategorizeMedia(object sender, EventArgs e)
        {
            WorkItem activeWorkItem;
            activeWorkItem = (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            using (var scope = new VolatileState(activeWorkItem.State))
            {
                activeWorkItem.State["CategoryType"] = CategoryType.Media;
                activeWorkItem.Commands["CategoyEditCategories"].Execute();
            }
        }

        /// <summary>
        /// The restore dialog gets no State from this handler and nothing is read back.
        /// </summary>
        [CommandHandler("MediaFindMissingMedia")]
        public void CommandFindMissingMedia(object sender, EventArgs e)
        {
            WorkItem activeWorkItem;
            WorkItem controller;

            activeWorkItem = (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            controller = activeWorkItem.WorkItems.AddNew<ControlledWorkItem<RestoreMediaDialogController>>();
            controller.Run();
            controller.Terminate();
        }

        /// <summary>
        /// Ensures the watch manager exists, then takes "SelectedMedia" from the active work item
        /// and falls back to the root State when that is null or empty. Any exception shows the
        /// edit-error message instead of propagating.
        /// </summary>
        [CommandHandler("MediaOpenMedia")]
        public void CommandOpenMedia(object sender, EventArgs e)
        {
            try
            {
                var activeWorkItem =
                    (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

                InitializeWatchManager();
                var selectedItems = activeWorkItem.State["SelectedMedia"] as IList<IMedia>;
                if (selectedItems == null || selectedItems.Count == 0)
                    selectedItems = activeWorkItem.RootWorkItem.State["SelectedMedia"] as IList<IMedia>;
                // Only the first item decides the path. For [a.ftms, b.jpg], only a.ftms opens, in
                // the story editor. For [b.jpg, a.ftms], both go to the watch manager.
                if (selectedItems != null && selectedItems.Count > 0 && selectedItems[0] != null)
                {
                    // check if the item is a story
                    if (selectedItems[0].Filename.EndsWith(".ftms"))
                    {
                        LaunchStoryEditor(selectedItems[0]);
                    }
                    else
                    {
                        // Each opened item is registered with the watch manager, so later edits
                        // raise MediaItemChanged.
                        for (int i = 0; i < selectedItems.Count; i++)
                            watchManager.OpenItem(selectedItems[i]);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Shared.GlobalStrings.EditMediaFileErrorText, Shared.GlobalStrings.EditMediaFileErrorTitle,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Uses the root selection. Each item that FindMediaHelper locates gets its thumbnail
        /// rebuilt and its own MediaChanged event; items it does not locate are skipped silently.
        /// The wait cursor covers the whole loop.
        /// </summary>
        [CommandHandler("MediaRefreshThumbnail")]
        public void CommandRefreshThumbnail(object sender, EventArgs e)
        {
            WorkItem activeWorkItem;
            activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var selectedMedia = SelectedMedia;
            if (selectedMedia != null && selectedMedia.Count > 0)
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                for (int i = 0; i < selectedMedia.Count; i++)
                {
                    if (FindMediaHelper.FindMedia(activeWorkItem, selectedMedia[i]))
                    {
                        ImageUtils.RefreshThumbnail(selectedMedia[i]);
                        MediaChanged.Raise(this, new EventArgs<Tuple<MediaEventArgs, bool>>(System.Tuple.Create(new MediaEventArgs(MediaEventArgs.MediaToList(selectedMedia[i])), true)));
                    }
                }
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// Puts the selection on the clipboard through ClipboardHelper and also stores a separate
        /// list copy in the root "MediaDragDropItems". A later change to the selection list does
        /// not alter what gets pasted.
        /// </summary>
        [CommandHandler("MediaCopyMedia")]
        public void CommandCopyMedia(object sender, EventArgs e)
        {
            var selectedMedia = SelectedMedia;
            if (selectedMedia != null &&
                selectedMedia.Count > 0)
            {
                ClipboardHelper.AddData(selectedMedia);
                WorkItem.RootWorkItem.State["MediaDragDropItems"] = new List<IMedia>(selectedMedia);
            }
        }

        /// <summary>
        /// Has two paths. If "MediaDragDropItems" holds media, those are linked to the active work
        /// item; otherwise file paths on the clipboard are added as new media.
        /// </summary>
        [CommandHandler("MediaPasteMedia")]
        public void CommandPasteMedia(object sender, EventArgs e)
        {
            var activeWorkItem =
                (WorkItem)((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

            var selectedMedia = WorkItem.RootWorkItem.State["MediaDragDropItems"] as IList<IMedia>;
            if (selectedMedia != null && selectedMedia.Count > 0)
            {
                // check if media are still available
                var ds = WorkItem.Services.Get<IDataService>(true);
                // Removes, in place, items whose ID the data service no longer finds, and shows
                // one message per removed item. The i-- keeps the next item from being skipped:
                // for [A, B, C] with B gone, i=1 removes B, i drops to 0, and the loop then checks
                // C at index 1. The stored root list is changed too.
                for (int i = 0; i < selectedMedia.Count; i++)
                {
                    var media = selectedMedia[i];
                    if (ds.Media.Get(media.ID) == null)
                    {
                        selectedMedia.RemoveAt(i);
                        i--;
                        MessageBox.Show(string.Format(Properties.Resources.LinkMediaNotFound, media.ToString()),
                            Properties.Resources.NewMediaNotFoundTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // link
                if (selectedMedia.Count > 0)
                {
                    // The pasted list becomes "SelectedMedia" only for the duration of the link
                    // command run inside the VolatileState scope.
                    using (var scope = new VolatileState(activeWorkItem.State))
                    {
                        activeWorkItem.State["SelectedMedia"] = selectedMedia;
                        activeWorkItem.Commands["MediaLinkMedia"].Execute();
                    }
                }
                // clear clipboard
                Clipboard.Clear();
            }
            else
            {
                // File path branch: each missing file is reported and skipped, and the existing
                // ones are collected as full paths.
                var selectedFiles = ClipboardHelper.GetData();
                if (selectedFiles.Count > 0)
                {
                    var paths = new List<string>(selectedFiles.Count);
                    foreach (var text in selectedFiles)
                    {
                        var mediaFile = new FileInfo(text);
                        if (!mediaFile.Exists)
                        {
                            MessageBox.Show(string.Format(Properties.Resources.NewMediaNotFound, mediaFile.Name), Properties.Resources.NewMediaNotFoundTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            continue;
                        }
                        paths.Add(mediaFile.FullName);
                    }
                    if (paths.Count > 0)
                    {
                        // The paths go to the root State because CommandNewMedia reads them there
                        // through SelectedMediaFiles and clears them after one run.
                        WorkItem.RootWorkItem.State["SelectedMediaFiles"] = paths;
                        WorkItem.Commands["MediaNewMedia"].Execute();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs LaunchStoryDialog with a null container and the given story, which sends
        /// CommandLaunchStoryDialog down its tuple branch.
        /// </summary>
        internal void LaunchStoryEditor(IMedia story)
        {
            (WorkItem.Commands["LaunchStoryDialog"] as MyCommand).Execute(new EventArgs<Tuple<IMediaContainer, IMedia>>(System.Tuple.Create<IMediaContainer, IMedia>(null, story)));
        }

        #region Helpers
        /// <summary>
        /// Lazy and idempotent: RunStarted and CommandOpenMedia both call this, and only the first
        /// call after a cleanup creates a manager and subscribes to it.
        /// </summary>
        private void InitializeWatchManager()
        {
            if (watchManager == null)
            {
                watchManager = new MediaWatchManager();
                watchManager.MediaItemChanged += watchManager_MediaItemChanged;
            }
        }


        /// <summary>
        /// Clears the tracked items before dropping the reference. Calling this when there is no
        /// manager does nothing.
        /// </summary>
        private void CleanupWatchManager()
        {
            if (watchManager != null)
            {
                watchManager.ClearItems();
                watchManager = null;
            }
        }

        /// <summary>
        /// Reads only the root State but writes to both this work item and the root. It returns
        /// null when the key is missing or holds something other than an IList&lt;IMedia&gt;.
        /// </summary>
        private IList<IMedia> SelectedMedia
        {
            get { return WorkItem.RootWorkItem.State["SelectedMedia"] as IList<IMedia>; }
            set
            {
                WorkItem.State["SelectedMedia"] = value;
                WorkItem.RootWorkItem.State["SelectedMedia"] = value;
            }
        }

        /// <summary>
        /// Same split as SelectedMedia: reads from the root and writes to both. CommandNewMedia
        /// sets it to null to consume the list.
        /// </summary>
        private IList<String> SelectedMediaFiles
        {
            get { return WorkItem.RootWorkItem.State["SelectedMediaFiles"] as IList<String>; }
            set
            {
                WorkItem.State["SelectedMediaFiles"] = value;
                WorkItem.RootWorkItem.State["SelectedMediaFiles"] = value;
            }
        }

        /// <summary>
        /// Root-only list of named string tuples under "SelectedMediaFromTV"; the as cast yields
        /// null for any other stored type.
        /// </summary>
        private IList<(string storeId, string productId, string mediaId, string username)> SelectedTVMedias
        {
            get { return WorkItem.RootWorkItem.State["SelectedMediaFromTV"] as IList<(string storeId, string productId, string mediaId, string username)>; }
            set { WorkItem.RootWorkItem.State["SelectedMediaFromTV"] = value; }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Attaching to the root commands means these handlers run whichever work item executes the
        /// command. All media commands then start disabled until a MediaCommandStateChanged event
        /// updates them, and the watch manager is created up front.
        /// </summary>
        private void WorkItem_RunStarted(object sender, EventArgs e)
        {
            foreach (var item in globalCommands.Keys)
            {
                WorkItem.RootWorkItem.Commands[item].ExecuteAction += globalCommands[item];
            }
            // Publish all media disabled
            MediaCommands.UpdateStatus(this.WorkItem, CommandStatus.Disabled);
            // initialize for items that are opened in V2
            InitializeWatchManager();
        }

        private void WorkItem_Terminated(object sender, EventArgs e)
        {
            // remove the global commands handlers
            foreach (var item in globalCommands.Keys)
            {
                // Uses the same delegate instances stored in globalCommands, so each -= removes
                // exactly the handler added at start.
                WorkItem.RootWorkItem.Commands[item].ExecuteAction -= globalCommands[item];
            }
            // Termination also drops the watch manager, as a database close does.
            CleanupWatchManager();
        }

        /// <summary>
        /// Republishes an edit only when someone subscribes and the data service still finds the
        /// media by ID, so changes to deleted items are dropped. Any exception is swallowed so that
        /// a watch callback cannot propagate an error.
        /// </summary>
        private void watchManager_MediaItemChanged(object sender, EventArgs<IMedia> e)
        {
            try
            {
                if (MediaChanged != null)
                {
                    var dataService = WorkItem.Services.Get<IDataService>(true);
                    if (dataService.Media.Get(e.Data.ID) != null)
                    {
                        var me = new MediaEventArgs(MediaEventArgs.MediaToList(e.Data));
                        MediaChanged(this, new EventArgs<Tuple<MediaEventArgs, bool>>(System.Tuple.Create(me, true)));
                    }
                }
            }
            catch { }
        }
        #endregion
    }
}
