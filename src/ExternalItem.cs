/*
 * Watches the folder of one media file and, when that file is written or renamed, rebuilds its
 * thumbnail, updates its stored hash and raises ItemChanged. The constructor sets up the watcher,
 * but nothing is raised until Watch is called, and Dispose stops it for good.
 */
using FTM.Shared;
using FTM.Shared.Controls.ImageProcessing;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;
using MyFamily.Shared.Interfaces;
using System;
using System.IO;

namespace FTM.Media
{
    public class ExternalItem : IDisposable
    {
        private FileSystemWatcher fileWatcher;

        internal event EventHandler<EventArgs<IMedia>> ItemChanged;

        internal IMedia Media { get; private set; }

        internal ExternalItem(IMedia media)
        {
            Media = media;

            fileWatcher = new FileSystemWatcher();
            // The whole folder is watched; the handler narrows events down to this file.
            fileWatcher.Path = Path.GetDirectoryName(media.Filename);
            fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            fileWatcher.Filter = "*.*";
            fileWatcher.Changed += new FileSystemEventHandler(fileWatcher_Changed);
            fileWatcher.Renamed += new RenamedEventHandler(fileWatcher_Changed);
        }

        internal void Watch()
        {
            fileWatcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            if (fileWatcher != null)
            {
                fileWatcher.Dispose();
                fileWatcher = null;
            }
        }

        private void fileWatcher_Changed(object sender, System.IO.FileSystemEventArgs args)
        {
            // Nothing runs unless a handler is attached. The path test is a substring match, so a
            // path such as the media filename with ".bak" appended also counts.
            if (ItemChanged != null && Media != null && args.FullPath.Contains(Media.Filename))
            {
                try
                {
                    Media.Thumbnail = ImageUtils.RefreshThumbnail(Media);
                }
                catch (Exception)
                {
                    // A failed refresh leaves no thumbnail rather than a stale one, and the hash
                    // step still runs.
                    Media.Thumbnail = null;
                }

                var serviceContainer = Media as IMediaServiceContainer;

                if (serviceContainer != null)
                {
                    var mediaHashService = serviceContainer.GetHashService();

                    try
                    {
                        if (mediaHashService != null)
                        {
                            mediaHashService.UpdateFileHash();
                        }
                    }
                    catch (Exception)
                    {
                        if (mediaHashService != null)
                        {
                            // A failed hash update is deferred through Postpone instead of ending
                            // the handler before ItemChanged is raised.
                            mediaHashService.Postpone();
                        }
                    }
                }

                // Raised on the watcher's thread pool thread, so handlers that touch controls must
                // marshal to the UI thread.
                ItemChanged(this, new EventArgs<IMedia>(Media));
            }
        }
    }
}
