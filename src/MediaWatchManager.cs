/*
 * Keeps one watcher per opened media item, matched by media ID, and opens each file in its default
 * application; watched items report edits through MediaItemChanged until ClearItems disposes them.
 */
using FTM.Shared;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FTM.Media
{
    public class MediaWatchManager : List<ExternalItem>
    {
        public event EventHandler<EventArgs<IMedia>> MediaItemChanged;

        public MediaWatchManager()
        {
        }

        public void OpenItem(IMedia mediaItem)
        {
            if (FileUtils.Exists(mediaItem.Filename))
            {
                if (!ContainsItem(mediaItem))
                {
                    var externalItem = new ExternalItem(mediaItem);

                    // Copies only the handlers subscribed at this moment; with none, the item gets
                    // no handler and its edits are ignored.
                    externalItem.ItemChanged += MediaItemChanged;
                    externalItem.Watch();

                    Add(externalItem);
                }
                // Runs even when the item is already watched, so reopening starts the application
                // again without a second watcher.
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + mediaItem.Filename + "\"") : new ProcessStartInfo(mediaItem.Filename));
            }
        }

        public void ClearItems()
        {
            foreach (var item in this)
            {
                item.Dispose();
            }

            Clear();
        }

        private bool ContainsItem(IMedia mediaItem)
        {
            foreach (var item in this)
            {
                if (item.Media.ID == mediaItem.ID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
