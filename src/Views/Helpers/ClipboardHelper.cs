/*
 * Wraps the Windows Forms clipboard for media items. Files are placed on it as a file-drop list.
 * They are read back either as file paths or as media IDs stored under the private media format.
 * Every clipboard call sits in a catch-all, so failures come back as false or an empty list, never
 * as an exception.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using FTM.Media.Views.Internal;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views.Helpers
{
    public class ClipboardHelper
    {
        public static bool HasData
        {
            get { return HasFiles || HasMedia; }
        }

        public static bool HasFiles
        {
            get
            {
                try
                {
                    // Any exception from the clipboard, such as when another process holds it,
                    // reads as no files.
                    return Clipboard.ContainsData(DataFormats.FileDrop);
                }
                catch
                {
                    return false;
                }
            }
        }

        public static bool HasMedia
        {
            get
            {
                try
                {
                    return Clipboard.ContainsData(MediaListViewDragDrop.MediaFormat.Name);
                }
                catch
                {
                    return false;
                }
            }
        }

        static ClipboardHelper()
        {
        }

        /// <summary>
        /// Only files that exist on disk are copied. If none exist, the clipboard is left
        /// unchanged, and a failed write is ignored.
        /// </summary>
        public static void AddData(IList<IMedia> mediaList)
        {
            StringCollection fileNames = new StringCollection();
            foreach (IMedia media in mediaList)
            {
                if (FileUtils.Exists(media.Filename))
                {
                    fileNames.Add(media.Filename);
                }
            }

            if (fileNames.Count > 0)
            {
                try
                {
                    Clipboard.SetFileDropList(fileNames);
                }
                catch
                    {}
            }
        }

        public static IList<string> GetData()
        {
            IList<string> result = new List<string>();
            try
            {
                if (Clipboard.ContainsData(DataFormats.FileDrop))
                {
                    foreach (string filename in Clipboard.GetFileDropList())
                    {
                        result.Add(filename);
                    }
                }
            }
            catch
                {}

            return result;
        }

        public static IList<MediaID> GetMedia()
        {
            IList<MediaID> mediaList = new List<MediaID>();
            try
            {
                if (Clipboard.ContainsData(MediaListViewDragDrop.MediaFormat.Name))
                {
                    // The data under the media format must be a StringCollection of integer
                    // strings. If the cast or a parse fails, any IDs added before the failure are
                    // still returned.
                    foreach (string media in (StringCollection) Clipboard.GetData(MediaListViewDragDrop.MediaFormat.Name))
                    {
                        mediaList.Add((MediaID) int.Parse(media));
                    }
                }
            }
            catch
                {}

            return mediaList;
        }
    }
}
