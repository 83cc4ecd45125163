/*
 * Repairs the stored path of a media record whose file is missing from disk. FindMedia shows a
 * not-found dialog, then either an automatic search or a file picker. Any path the user accepts
 * goes through FixFileLink, which links to the file in place, copies it into the media folder
 * through CopyFile, or asks through SelectSaveTypeDlg. The copy-or-link choice lives in
 * Settings.Default.CopyMediaFiles and CopyMediaFilesDefault, and the dialog can rewrite them so
 * later calls stop asking. IsFileInDatabase and IsMediaInDatabase instead look up existing records
 * by path or by name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using FTM.Data;
using MyFamily.Shared.Interfaces;
using FTM.Data.BusinessRules;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Media.Views;
using FTM.Shared;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;
using FTM.Shared.Event;
using FTM.UI.Common;

namespace FTM.Media
{
    /// <summary>
    /// Finds a media file that is referenced in the database,
    /// but is not in its correct location
    /// </summary>
    public class FindMediaHelper
    {
        // Find a media object in a media directory.
        public static bool FindMedia(WorkItem workItem, IMedia mediaFile)
        {
            // wasReplaced is thrown away here, so the result alone says whether the path was
            // changed.
            bool wasReplaced = false;
            return FindMedia(workItem, mediaFile, out wasReplaced);
        }

        // Find a media object in a media directory.
        public static bool FindMedia(WorkItem workItem, IMedia mediaFile, out bool wasReplaced)
        {
            // It is set first because an out parameter must be assigned on every return path,
            // including the early returns and the catch.
            wasReplaced = false;

            try
            {
                // check for empty param(s)
                if (workItem == null || mediaFile == null)
                {
                    return false;
                }

                // if file exist, return asap
                if(File.Exists(mediaFile.Filename))
                {
                    // A file that already exists returns true but leaves wasReplaced false, so
                    // callers can tell an intact link from a repaired one.
                    return true;
                }

                // flag to determine if stuff was fixed
                bool changedFile = false;
                
                // show the File not found dialog
                FileNotFoundDialog fileNotFoundDialog = new FileNotFoundDialog(mediaFile.Filename);

                // default for command constructor
                List<IMedia> mediaList = new List<IMedia>();
                mediaList.Add(mediaFile);

                // The edit command spans the whole dialog flow and also the date and timestamp
                // writes below, and it is disposed only after them.
                using (MediaCommandCreator.Create<CommandEditMedia>(mediaList, null, true, true))
                {
                    using (fileNotFoundDialog)
                    {
                        // loop internally for searching events
                        DialogResult result;
                        bool showFileDialog;
                        // The loop repeats only when the automatic search ends with Retry. Every
                        // other path reaches a break, so the not-found dialog is shown again only
                        // after a failed search.
                        while (true)
                        {
                            result = fileNotFoundDialog.ShowDialog(FTMApplicationContext.Instance.MainForm);
                            if (result != DialogResult.OK)
                            {
                                break; // user cancel, don't bother with any more dialogs
                            }

                            // didn't stipulate 'automatically find copy'.. Show range selection dialog
                            showFileDialog = !fileNotFoundDialog.AutoSearch;

                            // if they checked auto search, then do quick search first
                            if (fileNotFoundDialog.AutoSearch)
                            {
                                SearchingForDialog searchingForDialog = new SearchingForDialog(mediaFile.Filename);
                                using (searchingForDialog)
                                {
                                    // Retry reports failure and shows the first dialog again with
                                    // auto search off. No falls through to the file picker. OK
                                    // applies the found file and leaves the loop. Any other result
                                    // leaves showFileDialog false and ends at the final break.
                                    result = searchingForDialog.ShowDialog(FTMApplicationContext.Instance.MainForm);
                                    if (result == DialogResult.Retry) // user clicked rename
                                    {
                                        MessageBox.Show(string.Format(GlobalStrings.CouldNotFindFile, mediaFile.Filename),
                                            GlobalStrings.FileNotFound, MessageBoxButtons.OK);
                                        // With AutoSearch cleared, showFileDialog becomes true on
                                        // the next pass, so pressing OK again goes straight to the
                                        // file picker.
                                        fileNotFoundDialog.AutoSearch = false;
                                        continue; // looping
                                    }

                                    if (result == DialogResult.No) // user clicked 'Find file'
                                    {
                                        showFileDialog = true;
                                    }
                                    else if (result == DialogResult.OK) // user clicked save
                                    {
                                        // fix file paths and copy (if user setting says they should)
                                        string correctedFile = FixFileLink(workItem, searchingForDialog.Filename);

                                        // if the file ok
                                        if (!string.IsNullOrEmpty(correctedFile))
                                        {
                                            // save it as the corrected file path
                                            mediaFile.Filename = correctedFile;
                                            wasReplaced = true;

                                            // take note only when there were ACTUAL changes
                                            changedFile = true;
                                            // The thumbnail is refreshed only when a new path was
                                            // stored, so a declined or empty fix keeps the old
                                            // thumbnail.
                                            ImageUtils.RefreshThumbnail(mediaFile);
                                        }

                                        // break out of running searching for dialog
                                        break;
                                    }
                                }
                            }

                            // if the result was really user wanting to perform their own search
                            if (showFileDialog)
                            {
                                // show 'Select Image File(s)' dialog box
                                string fileTitle = GlobalStrings.Find + Path.GetFileName(mediaFile.Filename);
                                SelectMediaHelper selectMediaHelper = new SelectMediaHelper();
                                selectMediaHelper.Title = fileTitle;
                                selectMediaHelper.Filename = mediaFile.Filename;
                                // The flag comes from work item state. A missing or non-bool entry
                                // gives false, so all media types are offered.
                                selectMediaHelper.ImagesOnly = (workItem?.State["MediaImagesOnly"] as bool?).GetValueOrDefault();
                                // An empty Filename after this call is treated below as no choice
                                // made.
                                selectMediaHelper.SelectFiles();

                                // if we have a good filename
                                if (!string.IsNullOrEmpty(selectMediaHelper.Filename))
                                {
                                    // fix file paths and copy (if user setting says they should)
                                    string correctedFile = FixFileLink(workItem, selectMediaHelper.Filename);

                                    // if the file ok
                                    if (!string.IsNullOrEmpty(correctedFile))
                                    {
                                        // save it as the corrected file path
                                        mediaFile.Filename = correctedFile;
                                        wasReplaced = true;

                                        // take note only when there were ACTUAL changes
                                        changedFile = true;
                                        ImageUtils.RefreshThumbnail(mediaFile);
                                    }
                                }
                            }

                            break;
                        }
                    }

                    // fix with new file, and save at same time
                    if (changedFile)
                    {
                        // property is not CHANGED, but swapping the file will tell DS something is changing
                        // just need ot nudge it along..
                        mediaFile.Date = mediaFile.Date;

                        // chagnes wont 'save' unless 'last write' has changed
                        // this is a trick for selecting similarly named files 
                        // in different files..
                        try
                        {
                            // A failure to set the timestamp, for example on a read-only file, is
                            // ignored so the new path still stands.
                            File.SetLastWriteTimeUtc(mediaFile.Filename, DateTime.UtcNow);
                        }
                        catch
                        {
                        }
                    }
                }
                // False here covers both a cancelled flow and a fix that produced no path.
                return changedFile;
            }
            catch
            {
                // found errors, try another way
                return false;
            }
        }

        /// <summary>
        /// Returns the path the record should use. Under AlwaysCopy it is the copied path. Under
        /// AlwaysLink it is the found path unchanged. Under WarningEveryTime, once the dialog is
        /// accepted, it is the copied or the found path, as chosen. An empty string means no change, for example when the
        /// dialog is cancelled or the setting has another value, and FindMedia then keeps the old
        /// path.
        /// </summary>
        private static string FixFileLink(WorkItem workItem, string foundFilename)
        {
            string correctedFile = "";

            // do we copy files in?
            if (Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.AlwaysCopy)
            {
                correctedFile = CopyFile(workItem, foundFilename);
            }
            else if (Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.AlwaysLink)
            {
                correctedFile = foundFilename;
            }
            else if (Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.WarningEveryTime)
            {
                // ask user if they want to use category
                if (SelectSaveTypeDlg(workItem, foundFilename))
                {
                    correctedFile = Settings.Default.CopyMediaFilesDefault ? CopyFile(workItem, foundFilename) : foundFilename;
                }
            }

            return correctedFile;
        }

        // show CopyAndCategorize dialog
        public static bool SelectSaveTypeDlg(WorkItem wi, string filename)
        {
            // Returns true only when the user accepts the dialog, and only then records the choice
            // in settings.
            using (CopyAndCategorizeView view = new CopyAndCategorizeView())
            {
                view.Height = 160; // hide file list box for this dialog

                // Show the link and copy options.
                view.CopyFiles = Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.AlwaysCopy || Settings.Default.CopyMediaFilesDefault;

                // a file that.. MAYBE we want to give a warning box with these
                // can't link the file, because it is under my family, and because
                // we're doing linking from somewhere else.. bad form to have a 'link' and 'unlink'
                // a file that is probably shared across all the people..
                view.AllowLinking = filename?.StartsWith(PersonProfilesUtil.GetPersonProfileFolder(null)) != true && filename?.StartsWith(MediaBackuper.BackupDirectory) != true;
                if (view.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
                {
                    // The last choice becomes the preselected option next time, because the line
                    // that sets view.CopyFiles above reads this setting back.
                    Settings.Default.CopyMediaFilesDefault = view.CopyFiles;
                    if (view.AlwaysUseOptions)
                    {
                        // With 'always use' ticked the setting stops being WarningEveryTime, so
                        // later FixFileLink calls copy or link without showing this dialog.
                        Settings.Default.CopyMediaFiles = view.CopyFiles ? CopyMediaFilesWarning.AlwaysCopy : CopyMediaFilesWarning.AlwaysLink;
                    }

                    return true;
                }
            }
            return false;
        }

        // find a media file by name in the database
        public static IMedia IsFileInDatabase(WorkItem workItem, string fileName)
        {
            IMedia archiveFile = null;
            // The lookup uses the full path as given, unlike IsMediaInDatabase, which matches by
            // file name only.
            IDataService dataSource = workItem.Services.Get<IDataService>();

            // Check if the file exists in database
            archiveFile = dataSource.Media.GetMediaByFileName(fileName, false);
            return archiveFile;
        }

        /// <summary>
        /// Matches by file name alone, ignores the directory, and takes the first record found. The
        /// record is renamed only when that match has a path whose file exists. For example,
        /// mediaFile 'C:\old\a.jpg' with a record at 'D:\media\a.jpg' present on disk is renamed to
        /// the latter. Returns false when Media is not an IFtmMediaManager or nothing matches.
        /// </summary>
        public static bool IsMediaInDatabase(WorkItem workItem, IMedia mediaFile)
        {
            bool replaceFileName = false;
            IMedia archiveFile = null;
            IDataService dataSource = workItem.Services.Get<IDataService>();
            IFtmMediaManager mediaManager = dataSource.Media as IFtmMediaManager;

            // Check if the file exists in database
            if (mediaManager != null)
            {
                archiveFile = mediaManager.FindMediaByName(Path.GetFileName(mediaFile.Filename)).FirstOrDefault();
            }

            // If it does, then fix things up
            if (archiveFile != null && (!String.IsNullOrEmpty(archiveFile.Filename) && File.Exists(archiveFile.Filename)))
            {
                // rename the file, and tell me if we did...
                replaceFileName = FTM.Data.BusinessRules.Media.Rename(mediaFile, archiveFile.Filename);
            }

            return replaceFileName;
        }

        // copy file if need to, return new filename
        private static string CopyFile(WorkItem workItem, string filename)
        {
            // The copy controller works on a list, so the single path is wrapped in a one-item
            // list and the first copied path is read back.
            IList<string> mediaFiles = new List<string>(1);
            mediaFiles.Add(filename);
            Controllers.CopyMediaController fileCopier = new FTM.Media.Controllers.CopyMediaController();
            // Passing true makes the work item require a registered data service instead of
            // returning null.
            fileCopier.DataService = workItem.Services.Get<IDataService>(true);
            fileCopier.CopyFilesToMediaDirectory(mediaFiles);
            if (fileCopier.CopiedFiles.Count > 0)
            {
                return fileCopier.CopiedFiles[0];
            }
            // When no copy was made, the original path is returned, so the record links to the
            // found file where it is.
            return filename;
        }
    }
}
