/*
 * Runs the copy-or-link step for newly selected media. The selection is held in work item state
 * either as local file paths or as tuples describing remote items to download. After the base
 * class sets up the category manager, the code decides whether to copy, asking through
 * CopyAndCategorizeView only when the setting is WarningEveryTime. It then copies the local files
 * or downloads the remote ones, and the CopyMediaViewController helpers write the results back
 * into the same state keys. A cancel or failure clears those keys so nothing is added.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.Media.Views
{
    public class CopyAndCategorizeViewController : CopyMediaViewController
    {
        public CopyAndCategorizeViewController()
            : base()
        {
        }

        public override void Run()
        {
            // process the copy functionality using the core copying class
            base.Run();  

            // The as casts give null when a key is absent or holds another type, and the ?. checks
            // below treat null like an empty list.
            IList<(string From, string Source, string UniqueMediaId, string ItemId, string FileType)> tvFileList = WorkItem.State["SelectedMediaFromTV"] as IList<(string From, string Source, string UniqueMediaId, string ItemId, string FileType)>;
            IList<string> mediaFileList = WorkItem.State["SelectedMediaFiles"] as IList<String>;
            if ((mediaFileList?.Count > 0) || (tvFileList?.Count > 0))
            {
                // let the user decide?
                bool copyFiles = false;
                if (Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.WarningEveryTime)
                {
                    CopyAndCategorizeView copyOrLinkView = new CopyAndCategorizeView(categoryManager);
                    WorkItem.Items.Add(copyOrLinkView);

                    using (copyOrLinkView)
                    {
                        // the Link button needs to be disabled for family specific photos
                        copyOrLinkView.AllowLinking = Convert.ToBoolean(WorkItem.State["MediaAllowLinking"]);

                        copyOrLinkView.CopyFiles = Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.AlwaysCopy || Settings.Default.CopyMediaFilesDefault;
                        // Plural labels are used whenever either list has more than one entry.
                        if (mediaFileList?.Count > 1 || tvFileList?.Count > 1)
                        {
                            copyOrLinkView.ShowMultipleItemText();
                        }

                        if (copyOrLinkView.ShowDialog(FTMApplicationContext.Instance.MainForm) == System.Windows.Forms.DialogResult.OK)
                        {
                            // The choice becomes both this run's decision and the next preselected
                            // default. Ticking 'always use' also fixes the setting so later runs
                            // skip the dialog.
                            copyFiles = Settings.Default.CopyMediaFilesDefault = copyOrLinkView.CopyFiles;
                            if (copyOrLinkView.AlwaysUseOptions == true)
                            {
                                Settings.Default.CopyMediaFiles = copyOrLinkView.CopyFiles ? CopyMediaFilesWarning.AlwaysCopy : CopyMediaFilesWarning.AlwaysLink;
                            }

                            // Categories are saved only on this path. The settings-driven path
                            // below leaves SelectedCategories as it was.
                            SaveSelectedCategories();
                        }
                        else
                        {
                            // The user cancelled so do not add files to media object.
                            CopyFilesCancelled();
                            // Nulling the local lists makes every later step skip.
                            mediaFileList = null;
                            tvFileList = null;
                        }
                    }
                }
                else
                {
                    // Without the dialog only AlwaysCopy copies, and AlwaysLink leaves copyFiles
                    // false.
                    copyFiles = Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.AlwaysCopy;
                }

                // copy it
                if (mediaFileList?.Count > 0)
                {
                    // When linking, the state keeps the originally selected paths, because nothing
                    // below rewrites them.
                    if (copyFiles == true)
                    {
                        try
                        {
                            CopySelectedFiles(mediaFileList);
                        }
                        catch (Exception)
                        {
                            // On a copy failure the user is told and both state keys are cleared,
                            // so no files are added.
                            MessageBox.Show(
                                Properties.Resources.CopyFailedMessage,
                                Properties.Resources.CopyFailedTitle);
                            CopyFilesCancelled();
                            mediaFileList = null;
                        }
                    }
                }
                else if (tvFileList?.Count > 0)
                {
                    // download the selected files
                    try
                    {
                        // Local files take precedence. Remote items are downloaded only when no
                        // local paths are selected, and they are downloaded whether or not
                        // copyFiles is set.
                        DownloadSelectedFiles(tvFileList);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(
                            Properties.Resources.CopyFailedMessage,
                            Properties.Resources.CopyFailedTitle);
                        CopyFilesCancelled();
                        mediaFileList = null;
                    }
                }
            }
        }
    }
}
