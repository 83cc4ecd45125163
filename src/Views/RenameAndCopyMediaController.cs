/*
 * Runs the media copy flow with a rename step. It clears "SelectedMedia" at both work-item levels
 * and lets the base Run fill "SelectedMediaFiles". It then shows RenameAndCategorizeView, seeded
 * with the first file's name. On OK, a changed name moves the files on disk to numbered names,
 * then categories are saved and the files are copied. On Cancel, CopyFilesCancelled runs instead.
 */
using System.Collections.Generic;
using System.IO;
using FTM.Shared;
using System;
using System.Windows.Forms;

namespace FTM.Media.Views
{
    public class RenameAndCopyMediaController : CopyMediaViewController
    {
        public RenameAndCopyMediaController() : base()
        {
        }

        public override void Run()
        {
            WorkItem.RootWorkItem.State["SelectedMedia"] = null;
            WorkItem.State["SelectedMedia"] = null;
            base.Run();
            var mediaFiles = WorkItem.State["SelectedMediaFiles"] as IList<string>;
            // When the list is missing or empty, no dialog is shown and nothing is copied or
            // cancelled.
            if (mediaFiles != null && mediaFiles.Count > 0)
            {
                using (RenameAndCategorizeView dlg = new RenameAndCategorizeView(categoryManager))
                {
                    string originalName = Path.GetFileNameWithoutExtension(mediaFiles[0]);
                    dlg.Filename = originalName;
                    if (!string.IsNullOrEmpty(FilePrompt))
                    {
                        dlg.Message = FilePrompt;
                    }
                    if (!string.IsNullOrEmpty(DialogTitle))
                    {
                        dlg.Text = DialogTitle;
                    }
                    if (dlg.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
                    {
                        // The comparison ignores case, so changing "Photo" to "photo" counts as
                        // unchanged and no file is moved.
                        if (string.Compare(originalName, dlg.Filename, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            // With the name "Wedding" and the files a.jpg, b.png and c.jpg, the
                            // results are Wedding.jpg, Wedding1.png and Wedding2.jpg. Each file
                            // keeps its own folder and extension.
                            List<string> temp = new List<string>(mediaFiles.Count);
                            temp.Add(RenameTempFile(mediaFiles[0], dlg.Filename));
                            for (int i = 1; i < mediaFiles.Count; i++)
                            {
                                temp.Add(RenameTempFile(mediaFiles[i], Path.GetFileNameWithoutExtension(dlg.Filename) + i.ToString() + Path.GetExtension(dlg.Filename)));
                            }
                            mediaFiles = temp;
                        }
                        SaveSelectedCategories();
                        CopySelectedFiles(mediaFiles);
                    }
                    else
                    {
                        CopyFilesCancelled();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the file within its own directory and returns the new path, which replaces the old
        /// one in the list. GetFileNameWithoutExtension strips any folder part and the last dotted
        /// part of the typed name, so "Mom.v2" plus ".jpg" becomes "Mom.jpg".
        /// </summary>
        private string RenameTempFile(string originalName, string changedName)
        {
            string directory = Path.GetDirectoryName(originalName);
            string extension = Path.GetExtension(originalName);
            string temp = string.Format("{0}{1}", Path.GetFileNameWithoutExtension(changedName), extension);
            string renamedTempFile = Path.Combine(directory, temp);
            FileUtils.Move(originalName, renamedTempFile);
            return renamedTempFile;
        }

        public string DialogTitle { get; set; }

        public string FilePrompt { get; set; }

        public override bool CopyFiles { get { return true; } }
    }
}
