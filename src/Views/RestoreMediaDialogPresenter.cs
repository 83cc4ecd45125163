/*
 * Finds media records whose file no longer exists and relinks them, either to a file picked by
 * hand or to one located by a background file search, optionally copying it through the
 * MediaCopyFiles command. Each activation of the work item rebuilds the view's
 * MissingMediaItemCollection. Manual picks and search results update items in that collection, and
 * UpdateMissingMediaTask then walks the checked items to rename records, reset thumbnails and
 * publish MediaChanged. The view's item collection is the shared state that every method reads or
 * edits. UpdateMissingMediaTask returns a task that has not been started; the caller must start it
 * and can stop it with CancelUpdateMissingMediaAsunc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.Services;
using FTM.Data;
using FTM.Shared;
using System.Linq;
using FTM.Media.Properties;
using System.Threading.Tasks;
using FTM.Data.Commands.Media;
using System.Threading;
using FTM.Data.Commands.CommandCreators;
using FTM.Shared.Search;

namespace FTM.Media.Views
{
    public class RestoreMediaDialogPresenter : Presenter<IRestoreMediaDialog>
    {
        /// <summary>
        /// Set from DataService.MediaDirectory each time FindMissingMedia runs; because it is
        /// static, all instances see the last value set.
        /// </summary>
        public static string MediaDirectory { get; private set; }

        /// <summary>
        /// Published globally through the event broker under the MediaChanged topic.
        /// UpdateMissingMediaTask raises it with the relinked media and false when a record already
        /// names its restored file.
        /// </summary>
        [Microsoft.Practices.CompositeUI.EventBroker.EventPublication("MediaChanged", Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global)]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

        private SearchFilesService _searchFilesService;
        /// <summary>
        /// Replaced on every UpdateMissingMediaTask call, after the previous source has been
        /// cancelled. Each task polls the token of its own call once per processed item.
        /// </summary>
        private CancellationTokenSource _updateMissingMediaCancellationToken;

        [Microsoft.Practices.CompositeUI.ServiceDependency]
        public IDataService DataService { get; set; }

        public RestoreMediaDialogPresenter()
        {
            _searchFilesService = new SearchFilesService();
        }

        public override void OnBuiltUp(string identity)
        {
            // Every activation rescans for missing media. The handler is removed in OnTearingDown
            // so a torn-down presenter stops rescanning.
            WorkItem.Activated += new EventHandler(WorkItem_Activated);
            base.OnBuiltUp(identity);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;
            base.OnTearingDown();
        }

        internal void CloseDialog()
        {
            CloseView();
        }

        internal void FindMissingMedia()
        {
            MediaDirectory = DataService.MediaDirectory;
            MissingMediaItemCollection missingCollection = new MissingMediaItemCollection();

            // A record counts as missing only if it has a non-empty file name whose file is
            // absent; records with no file name are skipped.
            List<IMedia> mediaList = Utils.DeDuplicateMediaList(((IMediaContainer)DataService).Media.GetAll(true));
            foreach (IMedia media in mediaList)
            {
                if (!string.IsNullOrEmpty(media.Filename) && !File.Exists(media.Filename))
                {
                    missingCollection.Add(media);
                }
            }
            // When nothing is missing, the user is told so and the dialog closes instead of
            // showing an empty list.
            if (missingCollection.Count > 0)
            {
                View.ItemCollection = missingCollection;
            }
            else
            {
                MessageBox.Show(Resources.MissingMediaNone, Resources.MissingMediaTitle);
                CloseDialog();
            }
        }

        internal void UpdateItemSource()
        {
            // Removes from the view every de-duplicated record whose file exists again, so
            // relinked items leave the list. Records with a null or empty file name never match,
            // because File.Exists returns false for those.
            List<IMedia> mediaList = Utils.DeDuplicateMediaList(((IMediaContainer)DataService).Media.GetAll(true));
            var items = mediaList.Where((x) =>
            {
                return File.Exists(x.Filename);
            });

            foreach (IMedia media in items)
            {
                View.ItemCollection.Delete(media);
            }
        }

        internal bool ShowFileDialog(MissingMediaItem mediaItem)
        {
            bool found = false;
            // The pick-media command reads and writes its arguments through WorkItem.State. The
            // caption, the single-selection flag and the starting path are placed there before it
            // runs, and its result is read back from the same key. The using block keeps these
            // entries to this call.
            using (new VolatileState(WorkItem.State))
            {
                WorkItem.State["MediaText"] = GlobalStrings.Find + mediaItem.File.Name;
                WorkItem.State["MediaAllowMultiple"] = false;
                if (!string.IsNullOrEmpty(mediaItem.File.FullName))
                {
                    WorkItem.State["SelectedMediaFiles"] = mediaItem.File.FullName;
                }
                else
                {
                    WorkItem.State["SelectedMediaFiles"] = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                WorkItem.Commands["MediaPickMedia"].Execute();

                // The seed value is a string, so if the command leaves the key unchanged the cast
                // yields null and false is returned. Only an existing first selection relinks the
                // item.
                IList<string> selectedMediaFiles = WorkItem.State["SelectedMediaFiles"] as IList<string>;
                if (selectedMediaFiles != null && selectedMediaFiles.Count > 0)
                {
                    string selectedFile = selectedMediaFiles[0];
                    if (File.Exists(selectedFile))
                    {
                        mediaItem.UpdateLocation(selectedFile);
                        found = true;
                    }
                }
            }

            return found;
        }

        internal void CancelUpdateMissingMediaAsunc()
        {
            if (_updateMissingMediaCancellationToken != null)
            {
                _updateMissingMediaCancellationToken.Cancel();
            }
        }

        internal Task UpdateMissingMediaTask(Action<string, double, string> progressAction)
        {
            // Cancels any earlier run before its token source is replaced, so that run sees
            // cancellation instead of losing its token.
            CancelUpdateMissingMediaAsunc();
            _updateMissingMediaCancellationToken = new CancellationTokenSource();
            // Each run keeps the token of its own call, so a later call cannot hand it a fresh one.
            CancellationToken cancellationToken = _updateMissingMediaCancellationToken.Token;

            // The task is only constructed here and nothing runs until the caller starts it. If
            // the token is cancelled before then, the task will not start.
            Task task = new Task(() =>
                {
                    IList<string> errorList = new List<string>(1);
                    // Progress denominator: the number of checked items, held as a double so the
                    // percentage below divides without truncation.
                    double missingMediaItemCount = View.ItemCollection.Count((x) => x.ItemChecked);

                    // The copy command below runs with CopyMediaFilesDefault forced on. The user's
                    // value is saved here and written back after the loop.
                    bool originalCopyMediaFilesDefaultSettingValue = FTM.Shared.Settings.Default.CopyMediaFilesDefault;

                    double percentDone = 0;
                    // A command scope built from the checked media encloses the whole loop. It is
                    // disposed when the loop ends or breaks on cancel.
                    using (MediaCommandCreator.Create<CommandRelinkMedia>(View.ItemCollection.Where(item => item.ItemChecked).Select(x => x.Media).ToList()))
                    {
                        for (int i = 0; i < View.ItemCollection.Count; i++)
                        {
                            MissingMediaItem currentMissingMediaItem = View.ItemCollection[i];
                            FileInfo newMediaFileInfo = currentMissingMediaItem.File;
                            // Only checked items whose chosen file currently exists are processed;
                            // all other items are left unchanged.
                            if (newMediaFileInfo != null && newMediaFileInfo.Exists == true && currentMissingMediaItem.ItemChecked == true)
                            {
                                // When the found file has a different name, the record keeps its
                                // old folder but takes the new name. For example, C:\Pics\a.jpg
                                // matched to D:\Scans\b.jpg becomes C:\Pics\b.jpg, which then
                                // differs from the found path and goes through Rename below.
                                if (Path.GetFileName(currentMissingMediaItem.Media.Filename) != Path.GetFileName(newMediaFileInfo.FullName))
                                {
                                    currentMissingMediaItem.Media.Filename = Path.Combine(Path.GetDirectoryName(currentMissingMediaItem.Media.Filename) ?? string.Empty, Path.GetFileName(newMediaFileInfo.FullName));
                                }

                                // Cancellation is polled once per processed item. Breaking here
                                // still disposes the command scope and restores the setting.
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    break;
                                }
                                // Records that FindMediaHelper reports as already in the database
                                // are skipped and do not advance the progress count.
                                if (!FindMediaHelper.IsMediaInDatabase(WorkItem, currentMissingMediaItem.Media))
                                {
                                    string mediaFileName = newMediaFileInfo.FullName;
                                    // For CopyType All, the file is copied by the MediaCopyFiles
                                    // command. The command takes a one-item list in
                                    // SelectedMediaFiles and writes back the resulting paths. The
                                    // first returned path becomes the file to link; if none comes
                                    // back, mediaFileName stays null.
                                    if (currentMissingMediaItem.CopyType == MediaCopyType.Copy)
                                    {
                                        errorList.Clear();
                                        errorList.Add(mediaFileName);
                                        mediaFileName = null;
                                        FTM.Shared.Settings.Default.CopyMediaFilesDefault = true;
                                        using (new VolatileState(WorkItem.State))
                                        {
                                            WorkItem.State["SelectedMediaFiles"] = errorList;
                                            WorkItem.Commands["MediaCopyFiles"].Execute();

                                            errorList = WorkItem.State["SelectedMediaFiles"] as IList<string>;
                                        }
                                        if (errorList != null && errorList.Count > 0)
                                        {
                                            mediaFileName = errorList[0];
                                        }
                                    }

                                    // Relinking happens only when the target path exists;
                                    // otherwise the item only advances the progress.
                                    if (FileUtils.Exists(mediaFileName))
                                    {
                                        // With no stored hash, the new file is compared through
                                        // the hash service, and the thumbnail is cleared when the
                                        // content differs. A missing service gives null rather
                                        // than false, so in that case the thumbnail is kept.
                                        if (string.IsNullOrEmpty(currentMissingMediaItem.Media.FileHash))
                                        {
                                            IMediaServiceContainer mediaServiceContainer = currentMissingMediaItem.Media as IMediaServiceContainer;
                                            if (mediaServiceContainer != null)
                                            {
                                                if (mediaServiceContainer.GetHashService()?.IsEqual(newMediaFileInfo.FullName) == false)
                                                {
                                                    currentMissingMediaItem.Media.Thumbnail = null;
                                                }
                                            }
                                        }
                                        // If the record already names the target file, only
                                        // MediaChanged is published. Otherwise Media.Rename is
                                        // applied with the target path and its result is stored in
                                        // Restored.
                                        if (currentMissingMediaItem.Media.Filename == mediaFileName)
                                        {
                                            MediaChanged.Raise(this, new EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(MediaEventArgs.MediaToList(currentMissingMediaItem.Media)), false)));
                                        }
                                        else
                                        {
                                            currentMissingMediaItem.Restored = FTM.Data.BusinessRules.Media.Rename(currentMissingMediaItem.Media, mediaFileName);
                                        }
                                        currentMissingMediaItem.Media.FileModifiedTime = currentMissingMediaItem.Media.FileModifiedTime; //force update of file modified time on database
                                        // Touching the file's write time is best effort: any
                                        // exception is swallowed so that one file cannot stop the
                                        // loop.
                                        try
                                        {
                                            if (currentMissingMediaItem.Media.Filename != null)
                                            {
                                                File.SetLastWriteTimeUtc(currentMissingMediaItem.Media.Filename, DateTime.UtcNow); // set file modified
                                            }
                                        }
                                        catch { }
                                    }

                                    //update percentage
                                    percentDone++;
                                    // Example: with 4 checked items, after the second processed
                                    // item percentDoneValue is 2 / 4 * 100 = 50. The message then
                                    // reports 2 remaining and 50.00%, formatted with the current
                                    // culture.
                                    double percentDoneValue = (percentDone / missingMediaItemCount) * 100;
                                    string mediaMessage = $"Left hendle media {(missingMediaItemCount - percentDone)}, percent {percentDoneValue.ToString("N2")}%";
                                    // The callback receives the bare file name, the percentage and
                                    // the message, and it runs on whatever thread executes the
                                    // task.
                                    progressAction?.Invoke(Path.GetFileName(mediaFileName), percentDoneValue, mediaMessage);
                                }
                            }
                        }
                    }
                    FTM.Shared.Settings.Default.CopyMediaFilesDefault = originalCopyMediaFilesDefaultSettingValue;
                }, cancellationToken);

            return task;
        }

        internal async Task<List<FindFileInfo>> FindMediaItems()
        {
            // Progress<T> raises ProgressChanged on the synchronization context captured here.
            // When this method is called from the UI thread, OnProgressChanged can therefore
            // update the view directly.
            Progress<IList<FindFileInfo>> progress = new Progress<IList<FindFileInfo>>();
            progress.ProgressChanged += OnProgressChanged;

            // Only items that are selected and not yet restored are searched for, by file name.
            // The query is deferred until the search service enumerates it.
            IEnumerable<string> mediaList = View.ItemCollection.Where(x => x.Selected == true &&  x.Restored != true).Select(y => y.FileName);

            return await _searchFilesService.SearchFiles(mediaList, progress);
        }

        void OnProgressChanged(object sender, IList<FindFileInfo> e)
        {
            foreach (var itemInfo in e)
            {
                // A result counts only if its first found path exists; any later paths are
                // ignored.
                if(FileUtils.Exists(itemInfo.FindFilePaths.FirstOrDefault()))
                {
                    // Matches the first item whose FileName equals the searched name exactly,
                    // using an ordinal, case-sensitive comparison. With duplicate names, only the
                    // first matching item is relinked.
                    MissingMediaItem missingMedia = View.ItemCollection.FirstOrDefault(x => x.FileName.Equals(itemInfo.SearchFileName));
                    missingMedia.UpdateLocation(itemInfo.FindFilePaths.FirstOrDefault());
                    View.UpdateItemStatus(missingMedia);
                }
            }
        }

        internal void CancelSearch()
        {
            _searchFilesService.CancelSearch();
        }

        private void WorkItem_Activated(object sender, EventArgs args)
        {
            FindMissingMedia();
        }
    }
}
