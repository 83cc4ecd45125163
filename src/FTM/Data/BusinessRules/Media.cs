// The rules for adding, linking, unlinking, deleting and renaming media records of the open tree.
namespace FTM.Data.BusinessRules
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using FTM.Shared.AlbumWalk.Interfaces;
    using TaldaTor.Shared.Interfaces;

    public static class Media
    {
        /// <summary>
        /// Each file name is wrapped in a MediaData with only Filename set, so caption,
        /// description, date and PID stay at their defaults.
        /// </summary>
        public static IList<IMedia> Add(IMediaContainer container, IList<string> files, IList<string> categories)
        {
            return Add(container, files.Select(f => new MediaData { Filename = f }).ToList(), categories);
        }

        /// <summary>
        /// When the container is a DataManager, the records are added to that tree without links.
        /// For any other container, the current DataManager is used and each new record is linked
        /// to the container. Every new record gets the full category list. Any category the
        /// document does not yet list is then appended, compared case-insensitively in the current
        /// culture, so "family" is not added when "Family" is already present.
        /// </summary>
        public static IList<IMedia> Add(IMediaContainer container, IList<MediaData> items, IList<string> categories = null)
        {
            var db = container as DataManager ?? DataManager.Current;
            var added = new List<IMedia>();
            foreach (var item in items)
            {
                // A relative name is resolved against the process's current directory, not the
                // tree folder.
                var path = Path.GetFullPath(item.Filename);
                // Type is the extension without its dot, in lower case; for example
                // "C:\a\Photo.JPG" gives "jpg". A file that does not exist gets DateTime.MinValue
                // as its modified time.
                var record = new MediaRecord
                {
                    PID = item.PID,
                    Filename = path,
                    Caption = item.Caption,
                    Description = item.Description,
                    Date = item.Date,
                    Type = Path.GetExtension(path).TrimStart('.').ToLowerInvariant(),
                    FileModifiedTime = File.Exists(path) ? File.GetLastWriteTime(path) : DateTime.MinValue,
                    FileHash = MediaHashService.ComputeHash(path),
                    Categories = categories?.ToList() ?? new List<string>()
                };
                var media = db.AddMedia(record);
                // Linking is skipped when the container is the tree itself, because the tree is
                // not a link owner.
                if (!(container is DataManager))
                {
                    db.Link(container, media);
                }

                added.Add(media);
            }

            foreach (var category in categories ?? new List<string>())
            {
                if (!db.Doc.Categories.Contains(category, StringComparer.CurrentCultureIgnoreCase))
                {
                    db.Doc.Categories.Add(category);
                }
            }

            return added;
        }

        /// <summary>
        /// Each call goes through DataManager.Link. That method returns false, without raising an
        /// error, for duplicate links, for media not in the tree and for unsupported containers.
        /// </summary>
        public static void Link(IMediaContainer container, IList<IMedia> media)
        {
            foreach (var item in media)
            {
                (container as DataManager ?? DataManager.Current).Link(container, item);
            }
        }

        /// <summary>
        /// DataManager.Unlink also clears a person's photo when the unlinked media is that photo.
        /// </summary>
        public static void Unlink(IMediaContainer container, IList<IMedia> media)
        {
            foreach (var item in media)
            {
                (container as DataManager ?? DataManager.Current).Unlink(container, item);
            }
        }

        /// <summary>
        /// Items are handled in order until cancellation is requested. Before each item, onDeleting
        /// receives a 1-based position, the total and the file name; this happens even for items
        /// that are then skipped because their ID is not in MediaMap. The returned list holds only
        /// the records that were actually removed.
        /// </summary>
        public static IList<IMedia> Delete(IDataService dataService, IMediaContainer container, IList<IMedia> media, IAlbumWalkTapFilePool tapFilePool, bool recycleFiles, CancellationToken token, Action<int, int, string> onDeleting)
        {
            var db = dataService as DataManager ?? DataManager.Current;
            var deleted = new List<IMedia>();
            for (var i = 0; i < media.Count && !token.IsCancellationRequested; i++)
            {
                onDeleting?.Invoke(i + 1, media.Count, Path.GetFileName(media[i].Filename));
                if (!db.MediaMap.TryGetValue(media[i].ID, out var record))
                {
                    continue;
                }

                db.RemoveMedia(record);
                // The record is removed before this check, so the Any looks only at the remaining
                // records. The file goes to the recycle bin only if no other record points at the
                // same path, compared case-insensitively.
                if (recycleFiles && File.Exists(record.Filename) && !db.MediaMap.Values.Any(m => string.Equals(m.Filename, record.Filename, StringComparison.OrdinalIgnoreCase)))
                {
                    Recycle(record.Filename);
                }

                deleted.Add(record);
            }

            return deleted;
        }

        /// <summary>
        /// Returns false for null media, an empty path, or when neither the new path nor the
        /// current file exists. If newPath already exists, no file is moved and the record is
        /// simply pointed at it. Otherwise the target folder is created and the file is moved.
        /// </summary>
        public static bool Rename(IMedia media, string newPath)
        {
            if (media == null || string.IsNullOrEmpty(newPath))
            {
                return false;
            }

            if (!File.Exists(newPath))
            {
                if (!File.Exists(media.Filename))
                {
                    return false;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(newPath)));
                File.Move(media.Filename, newPath);
            }

            media.Filename = Path.GetFullPath(newPath);
            return true;
        }

        /// <summary>
        /// Windows uses the shell file operation. Other platforms use the freedesktop trash layout
        /// under $XDG_DATA_HOME/Trash, or under ~/.local/share/Trash when that variable is empty.
        /// </summary>
        private static void Recycle(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // SHFileOperation reads From as a list of null-terminated paths that ends with an
                // extra null, hence the two appended terminators.
                var operation = new ShFileOperation { Func = 3, From = Path.GetFullPath(path) + "\0\0", Flags = 0x40 | 0x10 | 0x400 | 0x4 };
                SHFileOperation(ref operation);
                return;
            }

            var home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            var trash = Path.Combine(string.IsNullOrEmpty(home) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".local", "share") : home, "Trash");
            var name = Path.GetFileName(path);
            Directory.CreateDirectory(Path.Combine(trash, "files"));
            Directory.CreateDirectory(Path.Combine(trash, "info"));
            // On a name clash a counter is inserted before the extension: "photo.jpg" becomes
            // "photo.2.jpg", then "photo.3.jpg", and so on.
            for (var n = 2; File.Exists(Path.Combine(trash, "files", name)); n++)
            {
                name = Path.GetFileNameWithoutExtension(path) + "." + n + Path.GetExtension(path);
            }

            // The .trashinfo entry is written before the move. It records the URI-escaped absolute
            // original path and the local deletion time.
            File.WriteAllText(Path.Combine(trash, "info", name + ".trashinfo"), "[Trash Info]\nPath=" + Uri.EscapeUriString(Path.GetFullPath(path)) + "\nDeletionDate=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\n");
            File.Move(path, Path.Combine(trash, "files", name));
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref ShFileOperation operation);

        /// <summary>
        /// The fields are laid out in order with Unicode strings so that the struct can be passed
        /// by reference to the native shell32 call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShFileOperation
        {
            public IntPtr Window;
            public uint Func;
            public string From;
            public string To;
            public ushort Flags;
            public bool AnyOperationsAborted;
            public IntPtr NameMappings;
            public string ProgressTitle;
        }
    }
}
