// Searches the disks of this machine, in the background, for files with the given names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Shared.Search
{
    /// <summary>
    /// One found file: the requested name and the paths where it was found; Search gives exactly
    /// one path per entry.
    /// </summary>
    public class FindFileInfo
    {
        public FindFileInfo(string searchFileName, IEnumerable<string> paths)
        {
            SearchFileName = searchFileName;
            FindFilePaths = paths;
        }

        public string SearchFileName { get; }

        public IEnumerable<string> FindFilePaths { get; }
    }

    public class SearchFilesService
    {
        /// <summary>
        /// Exact paths that are never entered. Because the folder itself is skipped, its subfolders
        /// are not reached through it.
        /// </summary>
        private static readonly string[] SkippedDirectories = { "/proc", "/sys", "/dev", "/run" };
        private readonly IEnumerable<string> _roots;
        /// <summary>
        /// Source of the running search; starting a new search cancels the previous one.
        /// </summary>
        private CancellationTokenSource _cts;

        public SearchFilesService()
            : this(null)
        {
        }

        public SearchFilesService(IEnumerable<string> roots)
        {
            _roots = roots;
        }

        public void CancelSearch() => _cts?.Cancel();

        public Task<List<FindFileInfo>> SearchFiles(IEnumerable<string> fileNames, IProgress<IList<FindFileInfo>> progress)
        {
            _cts?.Cancel();
            var cts = _cts = new CancellationTokenSource();
            // Names are reduced to their file-name part and compared without regard to case, so
            // "C:\a\Photo.JPG" and "photo.jpg" are one wanted entry.
            var wanted = new HashSet<string>(fileNames.Where(n => !string.IsNullOrEmpty(n)).Select(Path.GetFileName), StringComparer.OrdinalIgnoreCase);
            // The local cts keeps this search tied to its own token after _cts is replaced by a
            // later search.
            return Task.Run(() => Search(wanted, progress, cts.Token), cts.Token);
        }

        private IEnumerable<string> Roots()
        {
            if (_roots != null)
            {
                return _roots;
            }
            var drives = DriveInfo.GetDrives()
                .Where(d => d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable))
                .Select(d => d.RootDirectory.FullName);
            // Without explicit roots, the user profile is searched before every ready fixed or
            // removable drive. When the drive walk later reaches a profile folder by the same
            // path, the visited set skips it.
            return new[] { Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) }.Concat(drives);
        }

        private List<FindFileInfo> Search(HashSet<string> wanted, IProgress<IList<FindFileInfo>> progress, CancellationToken token)
        {
            var found = new List<FindFileInfo>();
            var visited = new HashSet<string>(StringComparer.Ordinal);
            // Roots are pushed in reverse so the first root is popped first, giving a depth-first
            // walk in the given order.
            var pending = new Stack<string>(Roots().Where(r => !string.IsNullOrEmpty(r)).Reverse());
            // The walk stops when every name has been found, when cancellation is requested, or
            // when no folders remain.
            while (pending.Count > 0 && wanted.Count > 0 && !token.IsCancellationRequested)
            {
                var dir = pending.Pop();
                if (!visited.Add(dir) || SkippedDirectories.Contains(dir))
                {
                    continue;
                }
                // A folder that cannot be read, or whose subfolders cannot be listed, is skipped
                // without ending the search.
                try
                {
                    var batch = new List<FindFileInfo>();
                    foreach (var file in Directory.EnumerateFiles(dir))
                    {
                        var name = Path.GetFileName(file);
                        // Removing the name means only its first location is reported, and the
                        // name is not looked for again.
                        if (wanted.Remove(name))
                        {
                            batch.Add(new FindFileInfo(name, new[] { file }));
                        }
                    }
                    if (batch.Count > 0)
                    {
                        found.AddRange(batch);
                        // Each folder's finds are reported as soon as that folder is done; the
                        // returned list holds all of them.
                        progress?.Report(batch);
                    }
                    foreach (var sub in Directory.EnumerateDirectories(dir).Reverse())
                    {
                        // Reparse points, such as symbolic links and junctions, are not followed.
                        if ((File.GetAttributes(sub) & FileAttributes.ReparsePoint) == 0)
                        {
                            pending.Push(sub);
                        }
                    }
                }
                catch (Exception e) when (e is UnauthorizedAccessException || e is IOException || e is System.Security.SecurityException)
                {
                }
            }
            return found;
        }
    }
}
