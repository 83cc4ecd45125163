/*
 * Base for media copy controllers that adds the user-facing steps of copying. It asks before
 * copying from a removable drive and prompts for a new name when a file name is not valid. Its
 * protected helpers write results back into the work item state keys SelectedMediaFiles,
 * SelectedMediaFromTV and SelectedCategories, and derived controllers call them after their own
 * dialogs.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FTM.Media.Controllers;
using FTM.Shared;
using FTM.UI.Common.Categories;

namespace FTM.Media.Views
{
    /// <summary>
    /// Provides the view for the Copy Media process.
    /// </summary>
    public class CopyMediaViewController : CopyMediaController
    {
        public CopyMediaViewController()
            : base()
        {
        }

        /// <summary>
        /// Starts up the viewer.
        /// </summary>
        public override void Run()
        {
            // This only prepares the category manager, and derived Run overrides call it first.
            base.InitializeCategoryManager();
        }

        protected void SaveSelectedCategories()
        {
            // State is left untouched when there is no manager or it has no categories.
            if (categoryManager != null && categoryManager.HasCategories == true)
            {
                WorkItem.State["SelectedCategories"] = categoryManager.Categories;
            }
        }

        protected void CopySelectedFiles(IList<string> fileList)
        {
            CopyFilesToMediaDirectory(fileList);
            // The selection is replaced with the paths the files were copied to.
            WorkItem.State["SelectedMediaFiles"] = CopiedFiles;

            // empty this so it doesn't conflict
            WorkItem.State["SelectedMediaFromTV"] = null;
        }

        protected void DownloadSelectedFiles(IList<(string From, string Source, string UniqueMediaId, string ItemId, string FileType)> tvList)
        {

            DownloadFileToMediaDirectory(tvList);
            WorkItem.State["SelectedMediaFiles"] = CopiedFiles;
            // Both keys are overwritten with the results of the download.
            WorkItem.State["SelectedMediaFromTV"] = DownloadedFiles;
        }

        protected void CopyFilesCancelled()
        {
            // Do not add files to media object.
            WorkItem.State["SelectedMediaFiles"] = null;
            WorkItem.State["SelectedMediaFromTV"] = null;
        }

        protected override bool CheckRemovableDrive(string sourceFile)
        {
            bool bContinue = base.CheckRemovableDrive(sourceFile);

            // The prompt appears only when the base check already allows going on, and answering
            // No stops the copy.
            if (bContinue &&
                MessageBox.Show(
                    GlobalStrings.RemovableMediaWarning,
                    GlobalStrings.ProgramOptionsCopyMediaCopy,
                    MessageBoxButtons.YesNo) == DialogResult.No)
            {
                bContinue = false;
            }

            return bContinue;
        }

        /// <summary>
        /// A name that is already valid is returned without any dialog. Otherwise the user is asked
        /// until a valid name is entered. Cancel returns null, and any exception falls back to the
        /// base renaming.
        /// </summary>
        protected override FileInfo RenameFile(string fileName)
        {
            try
            {
                string newName = fileName;

                // The loop exits after the user enters a valid filename.
                while (!RenameFileDialog.IsValidFileName(newName))
                {
                    // Use a default or create one for editing for display purposes.
                    RenameFileDialog renameFileDialog = new RenameFileDialog(fileName);

                    using (renameFileDialog)
                    {
                        if (renameFileDialog.ShowDialog(FTMApplicationContext.Instance.MainForm) == System.Windows.Forms.DialogResult.Cancel)
                        {
                            return null;
                        }

                        newName = renameFileDialog.FileName;
                    }
                }

                return new FileInfo(newName);
            }
            catch
            {
                return base.RenameFile(fileName);
            }
        }
    }
}
