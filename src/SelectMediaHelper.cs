/*
 * Shows an open-file dialog over the main form and returns the chosen paths, using the properties
 * as both input and remembered state. Filename sets the starting file and folder; when it is
 * empty, Directory is used if it exists. After OK, Filename holds the first selected file, so the
 * next call opens in that folder. After cancel or rejection, Filename is cleared and an empty list
 * is returned. ImagesOnly narrows the filter to image types and rejects any selection that
 * contains a tap file.
 */
using FTM.Shared;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FTM.Media
{
    public class SelectMediaHelper
    {
        public string Title { get; set; }
        public string Filename { get; set; }
        public bool ImagesOnly { get; set; }
        public bool Multiselect { get; set; }
        public string Directory { get; set; }

        /// <summary>
        /// Multiple selection stays on unless a caller turns it off.
        /// </summary>
        public SelectMediaHelper() {
            Multiselect = true;
        }

        public IList<string> SelectFiles()
        {
            var fileNames = new List<string>();

            if (string.IsNullOrEmpty(Title))
            {
                // Written back into Title, so the default also holds for later calls.
                Title = GlobalStrings.SelectMediaItem;
            }

            using (var fileDialog = new OpenFileDialog())
            {
                fileDialog.AddExtension = true;
                fileDialog.CheckFileExists = true;
                fileDialog.Multiselect = this.Multiselect;
                fileDialog.RestoreDirectory = true;
                fileDialog.Title = Title;

                // Provide support to send the user to help file

                fileDialog.ShowHelp = true;
                fileDialog.HelpRequest += new System.EventHandler(Dialog_HelpRequest);

                if (string.IsNullOrEmpty(Filename))
                {
                    // Turns null into empty, so the dialog starts with a blank file name.
                    Filename = string.Empty;
                    fileDialog.FileName = Filename;
                    if (!string.IsNullOrEmpty(Directory) && System.IO.Directory.Exists(Directory))
                    {
                        fileDialog.InitialDirectory = Directory;
                    }
                }
                else
                {
                    // Splits a full path: C:\Photos\a.jpg gives the file name a.jpg in the folder
                    // C:\Photos.
                    fileDialog.FileName = Path.GetFileName(Filename);
                    fileDialog.InitialDirectory = Path.GetDirectoryName(Filename);
                }

                if (ImagesOnly)
                {
                    fileDialog.Filter = GlobalStrings.ImageFiles + " (*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.png)|*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.png;";
                    fileDialog.FilterIndex = 0;        // Image Files            
                }
                else
                {
                    // The filter string is description|pattern pairs, giving three entries: common
                    // files, images and all files.
                    fileDialog.Filter = GlobalStrings.CommonFiles
                                        + " (*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.png;*.tap;*.pdf;*.txt;*.rtf;*.doc*;*.wpd;*.wps;*.xls*;*.ppt*;*.wmv;*.avi;*.mp3;)"
                                        + "|*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.png;*.tap;*.pdf;*.txt;*.rtf;*.doc*;*.wpd;*.wps;*.xls*;*.ppt*;*.wmv;*.avi;*.mp3;"
                                        + "|" + GlobalStrings.ImageFiles + " (*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.png;*.tap)|*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff;*.png;*.tap;"
                                        + "|All Files (*.*)|*.*";
                    // FilterIndex counts from one, so 1 selects the common-files entry.
                    fileDialog.FilterIndex = 1;        // Common Files
                }

                // Show the Dialog
                if (fileDialog.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
                {
                    // A tap file can still be typed in by name, so every selected file is checked,
                    // and one hit rejects the whole selection.
                    if (ImagesOnly && fileDialog.FileNames.Any(f => ImageUtils.IsTap(f)))
                    {
                        // Background Image
                        MessageBox.Show(GlobalStrings.FileIsNotASupportedImageType, GlobalStrings.BackgroundImageType);

                        Filename = string.Empty;
                    }
                    else
                    {
                        fileNames.AddRange(fileDialog.FileNames);

                        Filename = fileDialog.FileName;
                    }
                }
                else
                {
                    Filename = string.Empty;
                }
            }

            return fileNames;
        }

        private void Dialog_HelpRequest(object sender, System.EventArgs e)
        {
            try
            {
                // Exceptions are swallowed so that a missing or broken help file never breaks the
                // open dialog.
                HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, @"f_Media/To_add_a_media_file.htm");
            }
            catch (System.Exception)
            {
            }
        }
    }

}
