/*
 * Presenter for the media viewer dialog, holding the media item it shows. Actions such as
 * categories, opening, usage, notes and printing put the media into work item state and run named
 * commands. Edits run inside a CommandEditMedia command and are published through the global
 * MediaChanged event. The presenter also subscribes to MediaChanged and the tag events to refresh
 * the view when other parts change the same media. Its own publications are ignored through the
 * sender check.
 */
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Shared;
using static FTM.Shared.Utils;
using FTM.UI.Common;
using TaldaTor.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace FTM.Media.Views
{
    /// <summary>
    /// The media viewer's presenter
    /// </summary>
    public class MediaViewerDialogPresenter : Microsoft.Practices.SmartClient.Library.Presenter<MediaViewerDialog>
    {
        [Microsoft.Practices.CompositeUI.ServiceDependency]
        public IDataService DataService { get; set; }

        internal IMedia Media { get; set; }

        /// <summary>
        /// Check we reference anything
        /// </summary>
        internal bool HasLinks
        {
            get
            {
                // True when the data service reports one or more references to this media.
                return (0 < DataService.Media.GetReferences(Media).Count);
            }
        }

        /// <summary>
        /// Check we have a media note
        /// </summary>
        internal bool HasNotes
        {
            get
            {
                INoteContainer noteContainer = Media as INoteContainer;
                // Both conditions must hold: at least one note, and a first note with non-empty
                // text. A single note with empty text returns false.
                return (0 < noteContainer.Notes.Count) && !string.IsNullOrEmpty(noteContainer.Notes.GetAll()[0].Text);
            }
        }

        [Microsoft.Practices.CompositeUI.EventBroker.EventPublication("MediaChanged", Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        /// <summary>
        /// Changes categories
        /// </summary>
        [Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("MediaChanged", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, FTM.Shared.EventArgs<Tuple<MediaEventArgs, bool>> args)
        {
            // check if we have changed already
            if ((sender != this) && (Media != null) && (null != args.Data))
            {
                // The event's list is searched by ID. The view updates only when this dialog's
                // media is included, and Media is then replaced by the instance from the event.
                if (null != args.Data.Item1.Media.SingleOrDefault(m => m.ID == Media.ID))
                {
                    // update our media reference
                    Media = args.Data.Item1.Media.SingleOrDefault(m => m.ID == Media.ID);

                    View.UpdateView();
                }
            }
        }

        /// <summary>
        /// if a tag is added or removed, we want to update the Media Is Tagged checkbox
        /// </summary>
        /// <param name="sender"></param>
        [Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("TagAdded", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        [Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("TagDeleted", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        [Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("TagChanged", Microsoft.Practices.CompositeUI.EventBroker.ThreadOption.UserInterface)]
        public void HandleTagChanged(object sender, EventArgs args)
        {
            // Any tag added, deleted or changed refreshes the whole view, without checking which
            // media the tag belongs to.
            View.UpdateView();
        }

        /// <summary>
        /// Show the categories dialog
        /// </summary>
        internal void ShowCategoriesDialog()
        {
            InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 3, "Media.Categorize", null);

            using (new Microsoft.Practices.SmartClient.Library.VolatileState(WorkItem.State))
            {
                // set the categories you want to show
                WorkItem.State["SelectedCategories"] = Media.Categories;

                WorkItem.State["CategoryType"] = CategoryType.Media;

                // SelectedMedia goes to the root work item's state, not to the WorkItem.State
                // wrapped by VolatileState above.
                WorkItem.RootWorkItem.State["SelectedMedia"] = MediaToList(Media);

                WorkItem.Commands["CategoyEditCategories"].Execute();
            }
        }

        // bring up the media file
        internal void OpenMediaFile()
        {
            InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 3, "Media.Open", null);

            using (new Microsoft.Practices.SmartClient.Library.VolatileState(WorkItem.State))
            {
                WorkItem.State["SelectedMedia"] = MediaToList(Media);

                WorkItem.Commands["MediaOpenMedia"].Execute();
            }
        }

        // bring up the links page for this media file
        internal void ShowMediaUsage()
        {
            // State goes to whichever work item is active, not this presenter's, so the usage
            // command reads it from there. The cast needs the concrete activation service.
            var workItem = ((Microsoft.Practices.SmartClient.Library.WorkItemActivationService)WorkItem.Services.Get<Microsoft.Practices.CompositeUI.IWorkItemActivationService>()).ActiveWorkItem;

            using (new Microsoft.Practices.SmartClient.Library.VolatileState(workItem.State))
            {
                workItem.State["MediaAllowLinking"] = true;

                // push the media to this work item so that whatever opens it can get it
                workItem.State["SelectedMedia"] = MediaToList(Media);

                // execute the task of showing the media usage
                workItem.Commands["MediaViewUsage"].Execute();
            }
        }

        internal void ShowMediaNotes()
        {
            if (Media != null)
            {
                // The active work item is captured before the notes work item is created and run,
                // so it can be reactivated afterwards.
                var workItem = (WorkItem.Services.Get<Microsoft.Practices.CompositeUI.IWorkItemActivationService>() as Microsoft.Practices.SmartClient.Library.WorkItemActivationService).ActiveWorkItem;

                var notesWorkItem = WorkItem.WorkItems.AddNew<Microsoft.Practices.SmartClient.Library.ControlledWorkItem<NotesDialogController>>();
                notesWorkItem.Controller.Title = GlobalStrings.MediaNote;
                notesWorkItem.Controller.NoteContainer = Media as INoteContainer;
                notesWorkItem.Controller.NoteType = NoteType.Media;
                notesWorkItem.Run();

                // this will give our EnableUsage a chance to refresh
                workItem.Activate();
            }
        }

        internal void BrowseMediaFile(string filepath)
        {
            try
            {
                // The path is opened through the shell. Any failure is shown to the user as a
                // warning box with the exception message instead of being thrown.
                System.Diagnostics.Process.Start(filepath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        internal bool FindMissingMedia()
        {
            InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 3, "Media.FindMissing", null);

            // first, see if we can find it
            if (FindMediaHelper.FindMedia(WorkItem.RootWorkItem, Media))
            {
                // then let everyone else know we changed the media
                OnMediaChanged(Media, true);

                View.UpdateView();

                return true;
            }
            else
            {
                // we sure didn't find
                return false;
            }
        }

        internal void PrintMediaItemReport()
        {
            InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 3, "Media.Print", null);

            // push the media to this work item so that whatever opens it can get it
            WorkItem.RootWorkItem.State["SelectedMedia"] = new List<IMedia> { Media };

            // execute the task of printing the media item report
            WorkItem.RootWorkItem.Commands["MediaPrintMediaReport"].Execute();
        }

        internal void UpdateMedia(string caption, string description, string date, bool isPrivate, string watermarkName, bool refresh, IEnumerable<Shared.Commands.FTMCommand> mediaChanges)
        {
            // The data service is the default container. Media owned by another media container is
            // looked up in its owner instead.
            IMediaContainer mediaContainer = DataService;

            if (Media is IOwned owned && owned.Owner is IMediaContainer container)
                mediaContainer = container;

            // Missing containers or a missing item end the update silently, with no change and no
            // event.
            if (mediaContainer == null || mediaContainer.Media == null)
                return;

            IMedia mediaItem = mediaContainer.Media.Get(Media.ID);

            if (mediaItem == null)
                return;

            using (var command = MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { mediaItem }, null, true, true))
            {
                // Add changes that happened outside this context
                if (mediaChanges != null)
                {
                    // Changes from outside this dialog are added first, so they belong to the same
                    // command as the field edits below.
                    foreach (var change in mediaChanges)
                    {
                        ((FTM.Shared.Commands.CommandBoundary)command).Add(change);
                    }
                }

                mediaItem.Caption = caption;

                mediaItem.Date = date;

                mediaItem.Description = description;

                mediaItem.IsPrivate = isPrivate;

                // If the data service is not a DataManager, this assigns null and clears the
                // watermark.
                mediaItem.WatermarkId = (WorkItem.Services.Get<IDataService>() as DataManager)?.NextDB.DbWatermarkManager.GetWatermarkIdByName(watermarkName);

                // Published inside the command's scope, before the command is disposed.
                OnMediaChanged(mediaItem, refresh);
            }
        }

        /// <summary>
        /// Fires change notification
        /// </summary>
        /// <param name="mediaItem"></param>
        private void OnMediaChanged(IMedia mediaItem, bool mediaContentChanged)
        {
            // The media file content is only flagged as changed when content changed and an item
            // is given.
            if (mediaContentChanged && mediaItem != null)
                mediaItem.MediaFileContentChanged();

            // With no subscribers, nothing is published and no trace event is written.
            if (MediaChanged != null)
            {
                InstrumentationTracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 3, "Media.Edit", null);

                MediaChanged(this, new FTM.Shared.EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(MediaEventArgs.MediaToList(mediaItem)), mediaContentChanged)));
            }
        }

        private IList<IMedia> MediaToList(IMedia media)
        {
            // Builds a one-item list, capacity 1, in the form the commands and state entries take.
            List<IMedia> mediaList = new List<IMedia>(1);
            mediaList.Add(media);
            return mediaList;
        }
    }
}
