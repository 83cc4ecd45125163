/*
 * Removes the selected media records, optionally also deleting their files, and reports the
 * removed items through the MediaRemove event. Run sorts the selection into media whose file
 * exists on disk and media without a file, and asks for confirmation only for the former, unless
 * warnings are suppressed. It then builds a background thread over DeleteItems(object) and hands
 * it to a ProgressDialog shown modally. The worker re-partitions the list and removes each group
 * through the protected DeleteItems overload, which calls the Media.Delete business rule. The
 * dialog, the cancellation source and the media list are shared between the UI thread and the
 * worker.
 */
using FTM.Data;
using FTM.Shared;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.Shared.Controls;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FTM.Media.Controllers
{
    public class DeleteMediaController : WorkItemController
    {
        #region Declarations
        /// <summary>
        /// Created in Run and used from the worker thread; the worker's progress, completion and
        /// error handling all go through this instance.
        /// </summary>
        private ProgressDialog _progressDlg;
        /// <summary>
        /// Replaced on every Run and cancelled by CancelBackup; its token is what lets the business
        /// rule stop mid-deletion.
        /// </summary>
        private CancellationTokenSource _cts;
        #endregion

        #region Event Publications
        [EventPublication(Topics.MediaRemove)]
        public event EventHandler<MediaEventArgs> MediaRemoved;
        #endregion

        #region Dependancy and State Injections
        [ServiceDependency]
        public IDataService DataService { get; set; }

        [ServiceDependency]
        public IAlbumWalkTapFilePool AlbumWalkTapFilePool { get; set; }

        [State(StateConstants.SelectedMediaContainer)]
        public IMediaContainer MediaContainer { get; set; }

        [State(StateConstants.SelectedMedia)]
        public IList<IMedia> MediaList { get; set; }

        [State(StateConstants.MediaSupressWarnings)]
        public bool SupressWarnings { get; set; }
        #endregion

        public override void Run()
        {
            try
            {
                // Media with an empty file name count as having no file, so they never trigger the
                // confirmation dialog.
                List<IMedia> existingMediaList = MediaList.Where(m => !string.IsNullOrEmpty(m.Filename) && File.Exists(m.Filename)).ToList();
                IEnumerable<IMedia> nonExistinMediaList = MediaList.Except(existingMediaList);
                DialogResult dialogResult = DialogResult.No;
                bool checkForAlbumWalkTapFilePoolItem = false;
                if (existingMediaList.Any() && !SupressWarnings)
                {
                    // The first open form serves as the dialog owner; ConfirmMediaDeletion is
                    // marshalled onto its thread when Run is called off the UI thread.
                    Form mainForm = Application.OpenForms[0];
                    if (mainForm.InvokeRequired)
                    {
                        (IList<IMedia> mediaFiles, bool deleteAlbumWalkTapFilesPool, DialogResult result) = mainForm.Invoke(new Func<IList<IMedia>, Tuple<IList<IMedia>, bool, DialogResult >>(ConfirmMediaDeletion),
                                             new object[] { existingMediaList }) as Tuple<IList<IMedia>, bool, DialogResult>;
                        checkForAlbumWalkTapFilePoolItem = deleteAlbumWalkTapFilesPool;
                        dialogResult = result;
                    }
                    else {
                        (IList<IMedia> mediaFiles, bool deleteAlbumWalkTapFilesPool, DialogResult result) = ConfirmMediaDeletion(existingMediaList);
                        checkForAlbumWalkTapFilePoolItem = deleteAlbumWalkTapFilesPool;
                        dialogResult = result;
                    }
                }

                // Deletion goes ahead when the user confirmed, when there is at least one fileless
                // record to remove, or when warnings are suppressed.
                if (dialogResult == DialogResult.Yes || nonExistinMediaList.Any() || (existingMediaList.Any() && SupressWarnings))
                {
                    // Without confirmation only the fileless records are removed: the declined
                    // existing files stay untouched by narrowing MediaList before the worker reads
                    // it.
                    if (dialogResult != DialogResult.Yes && !SupressWarnings && existingMediaList.Any())
                    {
                        MediaList = nonExistinMediaList.ToList();
                    }
                    // DeleteItems takes its argument as a bool that says whether existing files go
                    // to the recycle path; the thread is not started here but handed to
                    // ProgressDialog along with the confirmed flag.
                    var thread = new System.Threading.Thread(DeleteItems);
                    // The worker writes localized GlobalStrings text into the dialog, so it gets
                    // the UI thread's culture.
                    thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    thread.IsBackground = true;

                    _cts?.Dispose();
                    _cts = new CancellationTokenSource();
                    _progressDlg = new ProgressDialog(GlobalStrings.DeleteMedia, true, 100, true, checkForAlbumWalkTapFilePoolItem, thread, new string[] { GlobalStrings.DeleteMedia });
                    _progressDlg.CanCancel = true; 
                    // Subscribed only while the dialog is modal and removed right after, so a
                    // later Run does not cancel through a stale handler.
                    _progressDlg.Canceled += CancelBackup;

                    if (_progressDlg.Enabled)
                    {
                        _progressDlg.ShowDialog();
                    }
                    _progressDlg.Canceled -= CancelBackup;
                    // If the worker is still running after the dialog closes, the dialog is left
                    // undisposed because the worker may still call into it.
                    if (!thread.IsAlive)
                    {
                        _progressDlg.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalStrings.DeleteMedia, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void DeleteItems(object deleteFilesObj)
        {
            // A null argument ends the worker before any work or progress update.
            if (deleteFilesObj == null) return;
            var recycleFiles = (bool)deleteFilesObj;

            try
            {
                IList<IMedia> fileNotExistMediaList = new List<IMedia>();
                IList<IMedia> fileExistMediaList = new List<IMedia>();
                _progressDlg.SetText(0, GlobalStrings.Processing);
                _progressDlg.SetRange(0, MediaList.Count);
                // The whole selection is wrapped in one CommandDeleteMedia, and both group
                // deletions below run inside its using block.
                using (var command = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandDeleteMedia>(MediaList))
                {
                    foreach (var media in MediaList)
                    {
                        if (!string.IsNullOrEmpty(media.Filename) && File.Exists(media.Filename))
                        {
                            fileExistMediaList.Add(media);
                        }
                        else
                        {
                            fileNotExistMediaList.Add(media);
                        }
                        _progressDlg.Increment(1);
                    }
                    // With no selected container, the data service itself is used as the container
                    // to remove media from.
                    var mediaContainer = MediaContainer ?? DataService;

                    //delete media that doesn't exist on the drive
                    if (fileNotExistMediaList.Count > 0)
                    {
                        DeleteItems(mediaContainer, fileNotExistMediaList, false);
                    }

                    if (fileExistMediaList.Count > 0)
                    {
                        //delete media that exist on the drive - handle by suppress warning parameter
                        if (!SupressWarnings)
                        {
                            // Only when the user saw the dialog does the recycle choice apply;
                            // with suppressed warnings existing files are passed false as well.
                            DeleteItems(mediaContainer, fileExistMediaList, recycleFiles);
                        }
                        else
                        {
                            DeleteItems(mediaContainer, fileExistMediaList, false);
                        }
                    }

                    // On a normal finish the dialog is closed by setting its DialogResult on the
                    // UI thread; after a cancel it is left to the dialog's own cancel handling.
                    if (!_progressDlg.IsCancelling)
                        _progressDlg.BeginInvoke(new MethodInvoker(() =>
                        {
                            _progressDlg.DialogResult = DialogResult.OK;
                        }));
                }
            }
            catch (Exception ex)
            {
                // Closing the dialog and showing the error are posted to the dialog's thread,
                // since this catch runs on the worker thread.
                _progressDlg.BeginInvoke(new MethodInvoker(() =>
                {
                    _progressDlg.Close();
                    MessageBox.Show(ex.Message, GlobalStrings.DeleteMedia, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }

        }

        /// <summary>
        /// Returns the dialog's possibly edited media list, its DeleteFiles choice and Yes; any
        /// other answer yields an empty list, false and No.
        /// </summary>
        private Tuple<IList<IMedia>, bool, DialogResult> ConfirmMediaDeletion(IList<IMedia> dialogList)
        {
            using (DeleteFileDialog dialog = new DeleteFileDialog())
            {
                Form mainForm = Application.OpenForms[0];
                dialog.MediaDirectory = DataService.MediaDirectory;
                dialog.MediaFiles = dialogList;
                dialog.StartPosition = FormStartPosition.CenterParent;

                DialogResult result = dialog.ShowDialog(mainForm);
                if (result == DialogResult.Yes)
                {
                    return Tuple.Create(dialog.MediaFiles, dialog.DeleteFiles, result);
                }
            }
            return Tuple.Create<IList<IMedia>, bool, DialogResult >(new List<IMedia>(), false, DialogResult.No );
        }
        private void CancelBackup(object sender, EventArgs e)
        {
            _cts.Cancel();
        }
        protected void DeleteItems(IMediaContainer mediaContainer, IList<IMedia> mediaList) => DeleteItems(mediaContainer, mediaList, false);
        /// <summary>
        /// Both overloads do nothing for a null or empty list; the progress bar is sized once for
        /// the preparation pass and again for the per-file callbacks.
        /// </summary>
        protected void DeleteItems(IMediaContainer mediaContainer, IList<IMedia> mediaList, bool recycleItems)
        {
            if (mediaList != null && mediaList.Count > 0)
            {
                _progressDlg?.SetText(0, GlobalStrings.Calculating ?? "");
                _progressDlg?.SetRange(0, mediaList.Count);
                foreach (var media in mediaList)
                {
                    // Hash calculation is turned off and the thumbnail dropped for each item
                    // before it is deleted.
                    if (media is IMediaServiceContainer msc)
                    {
                        msc.GetHashService()?.DisableCalculation();
                    }
                    media.Thumbnail = null;

                    _progressDlg?.Increment(1);
                }

                _progressDlg?.SetRange(0, mediaList.Count);
                using (var command = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandDeleteMedia>( mediaList, mediaContainer ))
                {
                    var currentIsCleanupDisable = WeakEventManagerHelper.IsCleanupDisable;
                    // The previous cleanup state is saved so the finally block restores it rather
                    // than forcing it back on.
                    WeakEventManagerHelper.DisableCleanup(true);
                    (DataService as DataManager)?.NextDB.SuspendUpdateOperations();

                    IList<IMedia> deletedMedia;
                    try
                    {
                        // Media.Delete reports each file through OnMediaFileDeleting and returns
                        // the media actually deleted, which may be fewer than requested after a
                        // cancel.
                        deletedMedia = FTM.Data.BusinessRules.Media.Delete(DataService, mediaContainer, mediaList, AlbumWalkTapFilePool, recycleItems, _cts?.Token ?? CancellationToken.None, OnMediaFileDeleting);
                    }
                    finally
                    {
                        (DataService as DataManager)?.NextDB.ResumeUpdateOperations();
                        // The finally block runs even when Delete throws, so update operations and
                        // weak-event cleanup are never left suspended.
                        WeakEventManagerHelper.DisableCleanup(currentIsCleanupDisable);
                    }

                    // Listeners receive only the list returned by Delete, not the requested one.
                    OnMediaRemoved(mediaContainer, deletedMedia);
                }
            }
        }
        private void OnMediaFileDeleting(int index, int count, string fileName )
        {
            // Produces text like "Delete (3 of 10): C:\Media\a.jpg", assuming GlobalStrings.Of
            // formats the index into an "n of" phrase.
            _progressDlg?.SetText(0, $"{GlobalStrings.Delete} ({string.Format(GlobalStrings.Of, index)} {count}): {fileName}" );  
            _progressDlg?.Increment(1);
        }
        private void OnMediaRemoved(IMediaContainer mediaContainer, IList<IMedia> mediaList)
        {
            MediaRemoved?.Invoke(this, new MediaEventArgs(mediaContainer, mediaList));
        }
    }
}
