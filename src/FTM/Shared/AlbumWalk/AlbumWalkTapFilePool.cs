// Album-walk (.tap) files: a zip archive holding the photo, its sounds and story.json (spots, creator, linked people).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Shared.AlbumWalk.Interfaces;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace FTM.Shared.AlbumWalk
{
    /// <summary>
    /// Keeps one extracted tap file per path. Keys ignore case, so differently cased paths share
    /// one instance.
    /// </summary>
    public class AlbumWalkTapFilePool : IAlbumWalkTapFilePool
    {
        private readonly Dictionary<string, AlbumWalkTapFile> _files = new Dictionary<string, AlbumWalkTapFile>(StringComparer.OrdinalIgnoreCase);

        public IAlbumWalkTapFile this[IMedia media]
        {
            get
            {
                var path = media?.Filename;
                // Gives null for null media, for a path that is not a tap file, or for a file that
                // does not exist.
                if (!ImageUtils.IsTap(path) || !File.Exists(path))
                {
                    return null;
                }
                // The lock makes lookup and creation one step, so concurrent callers for the same
                // path get one instance and the archive is extracted only once.
                lock (_files)
                {
                    // A disposed instance has lost its extracted directory, so it is replaced by a
                    // fresh extraction. Entries are never removed otherwise.
                    if (!_files.TryGetValue(path, out var file) || file.IsDisposed)
                    {
                        _files[path] = file = new AlbumWalkTapFile(path);
                    }
                    return file;
                }
            }
        }
    }

    public class AWLinkedPerson
    {
        public string SyncId { get; set; }
        public long PersonId { get; set; }
    }

    /// <summary>
    /// The explicit interface members expose the concrete spot list and sounds as a read-only view.
    /// LinkedPeople is reachable only through this class.
    /// </summary>
    public class AWStory : IAWStory
    {
        public AWCreator Creator { get; set; }
        public AWSound BackgroundSound { get; set; }
        public List<AWSpot> Spots { get; set; } = new List<AWSpot>();
        public List<AWLinkedPerson> LinkedPeople { get; set; } = new List<AWLinkedPerson>();
        public bool LoopOption { get; set; }
        IAWCreator IAWStory.Creator => Creator;
        IAWSound IAWStory.BackgroundSound => BackgroundSound;
        IEnumerable<IAWSpot> IAWStory.Spots => Spots;

        /// <summary>
        /// Opens the archive on its own, apart from the extraction. A missing story.json, or JSON
        /// that deserializes to null, gives an empty story with empty lists.
        /// </summary>
        public static AWStory Read(string tapPath)
        {
            using (var zip = new ZipFile(tapPath))
            {
                var entry = zip.GetEntry(AlbumWalkTapFile.StoryEntry);
                if (entry == null)
                {
                    return new AWStory();
                }
                using (var reader = new StreamReader(zip.GetInputStream(entry)))
                {
                    return JsonConvert.DeserializeObject<AWStory>(reader.ReadToEnd()) ?? new AWStory();
                }
            }
        }
    }

    public class AWCreator : IAWCreator
    {
        public string CreatorName { get; set; }
    }

    public class AWSound : IAWSound
    {
        public string File { get; set; }
        /// <summary>
        /// Defaults to 1.0 when story.json leaves the volume out.
        /// </summary>
        public double Volume { get; set; } = 1.0;
    }

    public class AWSpot : IAWSpot, IAWSpotMetadata
    {
        public string Id { get; set; }
        /// <summary>
        /// The center is kept as text, and "{0,0}" is the value when JSON omits it.
        /// </summary>
        public string Center { get; set; } = "{0,0}";
        public double Radius { get; set; }
        public int PlayIdx { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
        public string Relation { get; set; }
        public string AudioFile { get; set; }
        public string CitationText { get; set; }
    }

    /// <summary>
    /// The constructor extracts the whole archive into a new temp directory and reads the story.
    /// Edits change the in-memory story, Save packs the directory back into the tap file, and
    /// Dispose deletes the directory.
    /// </summary>
    public class AlbumWalkTapFile : IAlbumWalkTapFile, IAlbumWalkTapFileBackup
    {
        internal const string StoryEntry = "story.json";
        private readonly string _tapPath;
        private readonly string _dir;
        private readonly AWStory _story;

        public AlbumWalkTapFile(string tapPath)
        {
            _tapPath = tapPath;
            _dir = FileUtils.GetNextTempDir(true);
            new FastZip().ExtractZip(tapPath, _dir, null);
            _story = AWStory.Read(tapPath);
            // Takes the first top-level extracted file that ImageUtils.IsImage accepts, or null if
            // none does.
            ImageFilePath = Directory.GetFiles(_dir).FirstOrDefault(ImageUtils.IsImage);
        }

        public event EventHandler SoundSpotChanged;

        internal bool IsDisposed { get; private set; }

        public string ImageFilePath { get; }

        public string BackgroundAudioFilePath => InDir(_story.BackgroundSound?.File);

        public IAWStory Story => _story;

        /// <summary>
        /// Always false.
        /// </summary>
        public bool HasBackup => false;

        /// <summary>
        /// The spot id must match exactly. An unknown id, or a spot without an audio file, gives
        /// null.
        /// </summary>
        public string GetSpotAudioFilePath(string id) => InDir(_story.Spots.FirstOrDefault(s => s.Id == id)?.AudioFile);

        public void SetStorySpotCenter(string id, string center, bool save) => ChangeSpot(id, s => s.Center = center, save);

        public void SetStorySpotRadius(string id, double radius, bool save) => ChangeSpot(id, s => s.Radius = radius, save);

        /// <summary>
        /// Writes story.json into the extracted directory, zips only the top-level files of that
        /// directory into a temporary file beside the tap, then moves that file over the tap. A
        /// failure while zipping therefore leaves the old tap in place.
        /// </summary>
        public void Save()
        {
            File.WriteAllText(Path.Combine(_dir, StoryEntry), JsonConvert.SerializeObject(_story, Formatting.Indented));
            var temp = _tapPath + ".tmp";
            new FastZip().CreateZip(temp, _dir, false, null);
            FileUtils.Move(temp, _tapPath);
        }

        public void Dispose()
        {
            // The flag is set before deleting, so the pool replaces this instance even if the
            // delete fails. An IOException is swallowed and leaves the directory behind.
            IsDisposed = true;
            try
            {
                Directory.Delete(_dir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Only the file-name part of the stored name is kept, so the path always points at the top
        /// level of the extraction directory. An empty or null name gives null.
        /// </summary>
        private string InDir(string name) => string.IsNullOrEmpty(name) ? null : Path.Combine(_dir, Path.GetFileName(name));

        /// <summary>
        /// An unknown id changes nothing and raises no event. Otherwise the change is applied and
        /// saved if asked, and SoundSpotChanged is raised even when nothing was saved.
        /// </summary>
        private void ChangeSpot(string id, Action<AWSpot> change, bool save)
        {
            var spot = _story.Spots.FirstOrDefault(s => s.Id == id);
            if (spot == null)
            {
                return;
            }
            change(spot);
            if (save)
            {
                Save();
            }
            SoundSpotChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
