/*
 * Runs the media viewer dialog for the first selected media item, read from the work item state.
 * It also wraps the dialog in an undoable edit command when a person is selected. Before showing
 * the dialog, a command-manager bookmark is taken. The command is chosen by workflow: setting a
 * person's photo, or editing the media. The dialog runs inside a global publish scope. OK with
 * cropping publishes MediaChanged, and Cancel undoes back to the bookmark.
 */
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Data.Commands.Person;
using FTM.Shared;
using FTM.Shared.Commands;
using TaldaTor.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FTM.Media.Views
{
    /// <summary>
    /// The Media Viewer Dialog controller
    /// </summary>
    public class MediaViewerDialogController : WorkItemController
    {
        private MediaViewerDialog _viewerDialog;

        /// <summary>
        /// Runs once, before the class is first used, so object detector modules are ready before
        /// any dialog is shown.
        /// </summary>
        static MediaViewerDialogController()
        {
            // Init DetectorModules
            FTM.Shared.Controls.OpenCV.Library.InitObjectDetectorModules();
        }

        [EventPublication("MediaChanged", PublicationScope.Global)]
        public event EventHandler<FTM.Shared.EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        /// <summary>
        /// Display the MediaViewerDialog UserControl to the user
        /// </summary>
        public override void Run()
        {
            // grab the media from the workitemstates
            var media = WorkItem.State["SelectedMedia"] as IList<IMedia>;

            // With no selected media, Run does nothing.
            if ((media != null) && (media.Count > 0))
            {
                // instantiate the view on demand
                if (_viewerDialog == null)
                {
                    // Created once and reused on later Run calls, so settings such as EnableUsage
                    // persist between runs.
                    _viewerDialog = WorkItem.Items.AddNew<MediaViewerDialog>();
                }

                if (WorkItem.State["MediaAllowLinking"] != null)
                {
                    // EnableUsage is only changed when the key is present. Otherwise it keeps the
                    // previous run's value.
                    _viewerDialog.EnableUsage = Convert.ToBoolean(WorkItem.State["MediaAllowLinking"]);
                }

                IPerson person = WorkItem.RootWorkItem.State["SelectedPerson"] as IPerson;

                // media workflow
                string workFlow = Convert.ToString(WorkItem.State["WorkFlow"]);

                _viewerDialog.Size = FTM.Shared.Settings.Default.MediaViewerDialogSize;


                // Only the first selected item is shown, even when several are selected.
                IMedia currentMedia = media[0];

                _viewerDialog.Media = currentMedia;



                // Only to show in Media-Profile
                if (person == null)
                {
                    // Without a selected person, the dialog's media and size are set but the
                    // dialog is not shown modally here.
                    return;
                }

                var commandManager = WorkItem.Services.Get<CommandManager>();
                // The bookmark is taken before the command opens, so Cancel can roll back
                // everything done during the dialog.
                var bookmarkID = commandManager.GetBookmark();

                DialogResult dialogResult;

                // The EditCropMedia workflow records a set-photo command for the person. Any other
                // workflow records an edit of the current media item. The command is disposed
                // after the dialog closes.
                using (var command = "EditCropMedia" == workFlow ? (FTM.Shared.Commands.CommandBoundary)PersonCommandCreator.Create<CommandSetPhoto>(person.ToString(), (int)person.ID) : (FTM.Shared.Commands.CommandBoundary)MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { currentMedia }, null, true, true))
                {
                    using (new PublishBehavior(this, WorkItem, PublicationScope.Global))
                    {
                        // and then, run it with the MediaViewerController as parent
                        dialogResult = _viewerDialog.ShowDialog();

                        // After the dialog closes, its presenter stops using media-changed events.
                        _viewerDialog.MediaViewer.Presenter.UseMediaChangedEvents = false;
                    }

                    // Only an accepted dialog with cropping active publishes the change.
                    if (dialogResult == DialogResult.OK && _viewerDialog.IsCropActive)
                    {
                        UpdatePersonMedia(media, person);
                    }
                }

                if (dialogResult == DialogResult.Cancel)
                {
                    commandManager.Undo(bookmarkID);

                    if ("AddNewPicture" == workFlow)
                    {
                        // The AddNewPicture workflow makes one extra Undo call past the bookmark.
                        commandManager.Undo();
                    }
                }
            }
        }

        private void UpdatePersonMedia(IList<IMedia> media, IPerson person)
        {
            if ((media != null) && (media.Count > 0))
            {
                // The content-changed flag is published as true.
                IMedia _media = media[0];
                // Fire a notification that media has changed
                MediaChanged.Raise(this, new FTM.Shared.EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(MediaEventArgs.MediaToList(_media)), true)));
            }
        }
    }
}
