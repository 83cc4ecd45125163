/*
 * Tracks whether a single image file exists and raises ImageDeleted or ImageRestored as it
 * disappears or reappears. Nothing is watched until InitFileSystemWatecher runs. Subscribe before
 * calling it, because a missing path raises ImageDeleted during that call and no watcher is
 * created. FileSystemWatcher callbacks arrive on worker threads, so handlers must marshal to their
 * own thread.
 */
using System;
using System.IO;
using FTM.Media.Views.CropMediaDialog.EventsArgs;

namespace FTM.Media.Views.CropMediaDialog.Services
{
    public class ImageWatcherService : IDisposable
    {
        private FileSystemWatcher _fileWatcher;

        #region Events
        public event EventHandler<FileSourceArgs> ImageRestored;
        public event EventHandler<FileSourceArgs> ImageDeleted;
        #endregion

        #region Properties
        public bool IsExistFile { get; private set; }
        public string FileName { get; private set; }
        public string FilePath { get; private set; }
        #endregion

        #region Constructor

        public ImageWatcherService(string path)
        {
            FilePath = path;
        }

        #endregion
        #region Methods


        public void InitFileSystemWatecher()
        {
            // An empty path leaves IsExistFile false and FileName null, and raises no event.
            if (string.IsNullOrEmpty(FilePath))
            {
                return;
            }
            try
            {
                IsExistFile = File.Exists(FilePath);
                FileName = Path.GetFileName(FilePath);
                if (!IsExistFile)
                {
                    // Thrown only to reach the catch below, which reports the file as deleted.
                    throw new ArgumentException("Bad path " + FilePath);
                }
                // The watcher is filtered to this one file name within its directory.
                _fileWatcher = new FileSystemWatcher(Path.GetDirectoryName(FilePath), FileName);
                _fileWatcher.Deleted += OnDeletedFile;
                _fileWatcher.Renamed += OnRenamedFile;
                _fileWatcher.Created += OnRestoredFile;
                _fileWatcher.EnableRaisingEvents = true;
            }
            catch
            {
                ImageDeleted?.Invoke(this, new FileSourceArgs(false));
            }
        }

        private void OnRenamedFile(object sender, RenamedEventArgs e)
        {
            // A rename that ends in the watched name means the file is back. A rename to any other
            // name means it has gone.
            if (e.Name.Equals(FileName))
            {
                OnRestoredFile(sender, System.EventArgs.Empty);
            }
            else
            {
                OnDeletedFile(sender, System.EventArgs.Empty);
            }
        }

        private void OnDeletedFile(object sender, System.EventArgs args)
        {
            IsExistFile = false;
            ImageDeleted?.Invoke(this, new FileSourceArgs(false));
        }

        private void OnRestoredFile(object sender, System.EventArgs args)
        {
            IsExistFile = true;
            ImageRestored?.Invoke(this, new FileSourceArgs(true));
        }


        public void Dispose()
        {
            _fileWatcher?.Dispose();
            _fileWatcher = null;
        }

        #endregion
    }
}
