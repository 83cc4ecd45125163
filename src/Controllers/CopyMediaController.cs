/*
 * Brings user-selected media files into the data service's media directory, or just records them,
 * and tracks which paths should be treated as the resulting media files. Run reads the
 * "SelectedMediaFiles" list from the work item state, passes it through CopyFilesToMediaDirectory,
 * and writes the accumulated CopiedFiles list back under the same key. Whether files are
 * physically copied depends on the CopyFiles setting. Name clashes in the media directory are
 * resolved by RenameFile. DownloadFileToMediaDirectory adds already-cached downloads to the same
 * list. The drive helpers compare the drive of a source path with the drive holding
 * DataService.FileName.
 */
using FTM.Data;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.SmartClient;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace FTM.Media.Controllers
{
    public class CopyMediaController : OldCategorizeController
    {
        #region Declarations
        /// <summary>
        /// A path whose first two characters equal this prefix is handled as a UNC path by
        /// GetDriveName and GetDriveType.
        /// </summary>
        private const string UncPath = @"\\";
        private const string PathSeperator = @"\";
        List<string> copiedFiles;
        /// <summary>
        /// Both lists are filled by the public methods and exposed as-is through the properties
        /// below.
        /// </summary>
        List<(string, string, string, string, string)> downloadedFiles;
        #endregion
        
        #region Properties
        /// <summary>
        /// True when the CopyMediaFiles setting equals CopyMediaFilesWarning.No, or when
        /// CopyMediaFilesDefault is set; otherwise files are only recorded, never copied.
        /// </summary>
        public virtual bool CopyFiles
        {
            get
            {
                return Shared.Settings.Default.CopyMediaFiles == CopyMediaFilesWarning.No || Shared.Settings.Default.CopyMediaFilesDefault; 
            }
        }
        public List<string> CopiedFiles
        {
            get { return copiedFiles; }
        }
        /// <summary>
        /// Entries are built positionally in DownloadFileToMediaDirectory, so srcWeb fills
        /// OrignFilename, OrignSource fills Extension, the cached path fills DwnldedFilename,
        /// OrignSourceDB fills OrignSource, and OrignSourceID fills OrignSourceID.
        /// </summary>
        public List<(string OrignFilename, string Extension, string DwnldedFilename, string OrignSource, string OrignSourceID)> DownloadedFiles
        {
            get { return downloadedFiles; }
        }
        #endregion
        
        #region Constructors
        /// <summary>
        /// Instantiates a new CopyMediaController object.
        /// </summary>
        public CopyMediaController()
        {
            copiedFiles = new List<string>();
            downloadedFiles = new List<(string, string, string, string, string)>();
        }
        #endregion

        #region Public Methods
        public void CopyFilesToMediaDirectory(IList<string> files)
        {
            foreach (var file in files)
            {
                var srcFile = new FileInfo(file);
                // The target keeps only the source's file name, so any source folder structure is
                // flattened into the media directory.
                var destFile = new FileInfo(Path.Combine(DataService.MediaDirectory, srcFile.Name));

                if (CopyFiles)
                {
                    if (destFile.Exists)
                    {
                        // does the medium exist in the medialist?
                        if (DataService.Media.GetMediaByFileName(destFile.FullName) != null)
                        {
                            // The name is already used by a media record, so a free "_n" name is
                            // chosen; if RenameFile finds none it returns null, and the copy below
                            // is skipped for this file.
                            destFile = RenameFile(destFile.FullName);
                        }
                        else if (srcFile.FullName == destFile.FullName)
                        {
                            // Source and target are the same file that no media record uses yet,
                            // so the existing path is recorded without copying.
                            copiedFiles.Add(srcFile.FullName);
                            destFile = null;    // No more operations in this file.  File is already where it is supposed to be
                        }
                    }

                    if (destFile != null)
                    {
                        // Create media directory if it doesn't exist.
                        if (!Directory.Exists(DataService.MediaDirectory))
                        {
                            Directory.CreateDirectory(DataService.MediaDirectory);
                        }
                        // If a file with this name exists but no media record uses it and it is a
                        // different file, execution reaches here with the original name and copies
                        // onto that name.
                        Shared.FileUtils.Copy(srcFile.FullName, destFile.FullName, true);
                        copiedFiles.Add(destFile.FullName);
                    }
                }
                else
                {
                    // In no-copy mode the original path is kept, and files already known to a
                    // media record are dropped from the result.
                    if (DataService.Media.GetMediaByFileName(srcFile.FullName) == null)
                    {
                        copiedFiles.Add(srcFile.FullName);
                    }
                }
            }
        }

        public void DownloadFileToMediaDirectory(IList<(string srcWeb, string OrignSource, string cachedFile, string OrignSourceDB, string OrignSourceID)> tvList)
        {
            foreach (var tv in tvList)
            {
                // Missing cache files are skipped silently; an existing one is recorded both as a
                // media file and as a download entry.
                if (new FileInfo(tv.cachedFile) is FileInfo fInfo && fInfo.Exists)
                {
                    copiedFiles.Add(fInfo.FullName);
                    downloadedFiles.Add((tv.srcWeb, tv.OrignSource, fInfo.FullName, tv.OrignSourceDB, tv.OrignSourceID) );
                }
            }

        }
        #endregion

        #region Controller Overrides
        public override void Run()
        {
            // When the state holds no IList<string> under this key, nothing is copied and the
            // state is left unchanged.
            if (WorkItem.State["SelectedMediaFiles"] is IList<string> files && files != null)
            {
                CopyFilesToMediaDirectory(files);

                WorkItem.State["SelectedMediaFiles"] = CopiedFiles;
            }
        }
        #endregion
        
        #region Protected Properties
        #endregion

        #region Protected Methods
        /// <summary>
        /// Only the disk is checked here, not the media list: for "C:\Media\photo.jpg" it tries
        /// "photo_1.jpg" through "photo_10.jpg" in the same folder and returns the first that does
        /// not exist.
        /// </summary>
        protected virtual FileInfo RenameFile(string filename)
        {
            string dirName = Path.GetDirectoryName(filename);
            string fileNameOnly = Path.GetFileNameWithoutExtension(filename);
            string extension = Path.GetExtension(filename);

            // append an incrementing number suffix up to 10 times.
            for (int n = 1; n <= 10; n++)
            {
                var newFile = new FileInfo(Path.Combine(dirName, string.Format("{0}_{1}{2}", fileNameOnly, n, extension)));
                if (!newFile.Exists)
                {
                    return newFile;
                }
            }

            // file weren't moved
            return null;
        }
        /// <summary>
        /// Checks to see if the path is a removable drive 
        /// </summary>
        protected virtual bool CheckRemovableDrive(string source)
        {
            // True when the two paths are on different drives and either one is not a fixed drive;
            // e.g. source "E:\pic.jpg" on a removable drive with the data file on fixed "C:\"
            // gives true, while two paths on the same drive always give false.
            return (GetDriveType(source) != DriveType.Fixed && !GetDriveName(source).Equals(GetDriveName(DataService.FileName))) ||
                   (GetDriveType(DataService.FileName) != DriveType.Fixed && !GetDriveName(source).Equals(GetDriveName(DataService.FileName)));
        }

        #endregion

        #region Private Properties
        #endregion

        #region Private Methods
        private string GetDriveName(string path)
        {
            // For "\\server\share\a.jpg", Substring(2) is "server\share\a.jpg" whose first
            // separator is at index 6, so the result is the first 8 characters, "\\server"; a path
            // shorter than two characters makes Substring throw.
            if (path.Substring(0, 2).Equals(UncPath))
                return path.Substring(0, path.Substring(2).IndexOf(PathSeperator) + 2);

            // Directory.GetDirectoryRoot yields the root such as "C:\", and DriveInfo.Name returns
            // that root, so drive names compare as root strings.
            DriveInfo drive = new DriveInfo(Directory.GetDirectoryRoot(path));
            return drive.Name;
        }
        private DriveType GetDriveType(string path)
        {
            // UNC paths are reported as network drives without querying DriveInfo, so
            // CheckRemovableDrive treats them as not fixed.
            if (path.Substring(0, 2).Equals(UncPath))
                return DriveType.Network;

            DriveInfo drive = new DriveInfo(Directory.GetDirectoryRoot(path));
            return drive.DriveType;
        }
        #endregion
    }
}
