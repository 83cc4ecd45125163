// The live objects of the open tree: each wraps its record in the tree document and marks the tree changed on edits.
namespace FTM.Data
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using FTM.Data.DB;
    using TaldaTor.Shared;
    using TaldaTor.Shared.Data;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Wraps a PersonRecord held by the document: getters read the record, and setters write it and
    /// call MarkDirty. The fact, citation and note lists are built over the record's own lists, so
    /// note edits made through Notes land in the document.
    /// </summary>
    public class TreePerson : IPerson, IDbDataObject
    {
        private readonly DataManager _db;
        internal readonly PersonRecord Record;

        internal TreePerson(DataManager db, PersonRecord record)
        {
            _db = db;
            Record = record;
            Media = new MediaLinkList(db, this);
            Facts = new FactList(db, this, record.Facts);
            Citations = new CitationList(db, record.CitationIDs);
            Notes = new NoteList(record.Notes, NoteType.PersonNote);
        }

        /// <summary>
        /// Chooses the subclass at run time. When WPF's BitmapSource can be loaded from
        /// PresentationCore (GetType with throwOnError false gives null otherwise), it looks up
        /// TreePersonWithCrop in this assembly and calls its non-public constructor. If either
        /// lookup gives null, a plain TreePerson is built.
        /// </summary>
        internal static TreePerson Create(DataManager db, PersonRecord record)
        {
            var withCrop = Type.GetType("System.Windows.Media.Imaging.BitmapSource, PresentationCore", false) == null ? null : typeof(TreePerson).Assembly.GetType("FTM.Data.TreePersonWithCrop");
            return withCrop == null
                ? new TreePerson(db, record)
                : (TreePerson)Activator.CreateInstance(withCrop, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { db, record }, null);
        }

        public PersonID ID => Record.ID;
        public IName Name => Facts.GetPreferred(FactTypeID.Name) as IName;
        public Sex Sex => Record.Sex;
        public IFact Birth => Facts.GetPreferred(FactTypeID.Birth);
        public IFact Death => Facts.GetPreferred(FactTypeID.Death);
        /// <summary>
        /// The marriage fact of the first relationship in which this person is a partner; null when
        /// there is none.
        /// </summary>
        public IFact Marriage => GetPreferredRelationship()?.Facts.GetPreferred(FactTypeID.Marriage);
        public IMediaList Media { get; }
        public IFactList Facts { get; }
        public ICitationList Citations { get; }
        public INoteList Notes { get; }

        public IMedia Photo
        {
            get => DataManager.Get(_db.MediaMap, Record.PhotoID);
            // Choosing a different photo drops the crop, which was drawn on the old image; setting
            // the same photo keeps it. Null stores 0. Example: with PhotoID 7 and a crop, setting
            // media 9 clears the crop and stores 9, while setting media 7 keeps the crop.
            // MarkDirty runs in every case.
            set
            {
                if (Record.PhotoID != (value?.ID ?? 0))
                {
                    Record.Crop = null;
                }

                Record.PhotoID = value?.ID ?? 0;
                _db.MarkDirty();
            }
        }

        /// <summary>
        /// Null when there is no photo. A photo without a saved crop gives a CroppedMedia with a
        /// null shape; otherwise the stored rectangle, image size and hash are rebuilt into a
        /// CropRect.
        /// </summary>
        public IFtmCroppedMedia GetCroppedMedia()
        {
            var crop = Record.Crop;
            return Photo == null ? null : new CroppedMedia(Photo, crop == null ? null : new CropRect(new System.Windows.Rect(crop.X, crop.Y, crop.Width, crop.Height), new System.Windows.Size(crop.ImageWidth, crop.ImageHeight), crop.FileHash));
        }

        /// <summary>
        /// Photo is set first because its setter clears Crop when the photo changes; assigning the
        /// crop afterwards keeps the new one. A shape that is not a CropRect stores no crop.
        /// </summary>
        public void UpdateCroppedMedia(IMedia media, ICropShape shape)
        {
            Photo = media;
            var crop = shape as CropRect;
            Record.Crop = crop == null ? null : new CropRecord { X = crop.Rect.X, Y = crop.Rect.Y, Width = crop.Rect.Width, Height = crop.Rect.Height, ImageWidth = crop.ImageSize.Width, ImageHeight = crop.ImageSize.Height, FileHash = crop.OriginalFileHash };
            _db.MarkDirty();
        }

        public IPerson Spouse
        {
            get
            {
                var relationship = GetPreferredRelationship();
                // Returns Secondary when this person is the Primary of the preferred relationship,
                // and Primary otherwise.
                return relationship == null ? null : relationship.Primary == this ? relationship.Secondary : relationship.Primary;
            }
        }

        /// <summary>
        /// Partner relationships come first, followed, when includeParents is true, by those that
        /// list this person as a child. The result is built as a list now, so later edits to the
        /// map do not change it.
        /// </summary>
        public IEnumerable<IRelationship> GetRelationships(bool includeParents)
        {
            var own = _db.RelationshipMap.Values.Where(r => r.Record.Primary == Record.ID || r.Record.Secondary == Record.ID);
            return (includeParents ? own.Concat(_db.RelationshipMap.Values.Where(r => r.Record.Children.Contains(Record.ID))) : own).ToList();
        }

        /// <summary>
        /// Also searches relationships in which this person is a child.
        /// </summary>
        public IRelationship GetRelationship(RelationshipID id) => GetRelationships(true).FirstOrDefault(r => r.ID == id);

        public IEnumerable<IRelationship> GetParents() => _db.RelationshipMap.Values.Where(r => r.Record.Children.Contains(Record.ID)).ToList();

        public IEnumerable<IChild> GetChildren(IRelationship relationship) => relationship?.GetChildren(true) ?? new List<IChild>();

        /// <summary>
        /// "Preferred" here and in GetPreferredRelationship means first in the relationship map's
        /// enumeration order; no other ranking is applied.
        /// </summary>
        public IRelationship GetPreferredParents() => GetParents().FirstOrDefault();

        public IRelationship GetPreferredRelationship() => GetRelationships(false).FirstOrDefault();

        public string GetAutoReferenceNumber() => Record.ID.ToString();

        /// <summary>
        /// Returns the first link row that ties this media id to this person, or null when there is
        /// none.
        /// </summary>
        public object GetMediaLink(MediaID id) => _db.Doc.Links.FirstOrDefault(l => l.MediaID == id && l.Kind == LinkKind.Person && l.OwnerID == Record.ID);

        /// <summary>
        /// Compares by ID only.
        /// </summary>
        public bool Equals(IPerson other) => other != null && other.ID == ID;

        /// <summary>
        /// Empty when the person has no name fact.
        /// </summary>
        public override string ToString() => Name?.ToString() ?? string.Empty;

        public string ToString(string format) => Name?.ToString(format) ?? string.Empty;
    }

    /// <summary>
    /// Only TreePerson.Create builds this, through reflection and only when WPF is present; its
    /// constructor is internal.
    /// </summary>
    public class TreePersonWithCrop : TreePerson, IPerson2
    {
        internal TreePersonWithCrop(DataManager db, PersonRecord record)
            : base(db, record)
        {
        }

        public void RefreshPersonPhoto(System.Windows.Media.Imaging.BitmapSource image)
        {
        }
    }

    /// <summary>
    /// Pairs a media item with an optional crop shape.
    /// </summary>
    public class CroppedMedia : IFtmCroppedMedia
    {
        public CroppedMedia(IMedia media, ICropShape shape)
        {
            SourceMedia = media;
            CropShape = shape;
        }

        public IMedia SourceMedia { get; }
        public string Filename => SourceMedia.Filename;
        public ICropShape CropShape { get; }
        public bool IsImageSizeChanged => false;
        /// <summary>
        /// True when the media's file is not on disk.
        /// </summary>
        public bool HasThumbnailOnly => !File.Exists(Filename);
        /// <summary>
        /// True only when a crop exists, the media has a stored hash, and the two hashes differ.
        /// Example: crop hash "A1" with media hash "B2" gives true; an empty media hash gives
        /// false.
        /// </summary>
        public bool IsOriginalImageChanged => CropShape != null && !string.IsNullOrEmpty(SourceMedia.FileHash) && CropShape.OriginalFileHash != SourceMedia.FileHash;
    }

    /// <summary>
    /// Like TreePerson, reads its RelationshipRecord directly. Partners are resolved from the
    /// person map on each access, so a person id the map does not resolve gives null.
    /// </summary>
    public class TreeRelationship : IRelationship, IDbDataObject
    {
        private readonly DataManager _db;
        internal readonly RelationshipRecord Record;

        internal TreeRelationship(DataManager db, RelationshipRecord record)
        {
            _db = db;
            Record = record;
            Media = new MediaLinkList(db, this);
            Facts = new FactList(db, this, record.Facts);
            Citations = new CitationList(db, record.CitationIDs);
            Notes = new NoteList(record.Notes, NoteType.PersonNote);
        }

        public RelationshipID ID => (RelationshipID)Record.ID;
        public IPerson Primary => DataManager.Get(_db.PersonMap, Record.Primary);
        public IPerson Secondary => DataManager.Get(_db.PersonMap, Record.Secondary);
        public string Nature => Record.Nature;
        public IMediaList Media { get; }
        public IFactList Facts { get; }
        public ICitationList Citations { get; }
        public INoteList Notes { get; }

        public IList<IChild> GetChildren(bool includeAll)
        {
            // Child ids that resolve to no person are dropped, and each person found is wrapped in
            // a new TreeChild.
            return Record.Children.Select(id => DataManager.Get(_db.PersonMap, id)).Where(p => p != null).Select(p => (IChild)new TreeChild(p)).ToList();
        }

        public string GetAutoReferenceNumber() => Record.ID.ToString();

        /// <summary>
        /// Joins the partners with " &amp; " and leaves out a missing partner, so a relationship
        /// with one partner shows just that person.
        /// </summary>
        public override string ToString() => string.Join(" & ", new[] { Primary, Secondary }.Where(p => p != null));
    }

    public class TreeChild : IChild
    {
        public TreeChild(IPerson person)
        {
            Person = person;
        }

        public IPerson Person { get; }
    }

    /// <summary>
    /// Keeps only its record and media list; it holds no DataManager after construction.
    /// </summary>
    public class TreePlace : IPlace
    {
        internal readonly PlaceRecord Record;

        internal TreePlace(DataManager db, PlaceRecord record)
        {
            Record = record;
            Media = new MediaLinkList(db, this);
        }

        public int ID => Record.ID;
        public string Name => Record.Name;
        public IMediaList Media { get; }

        public override string ToString() => Name ?? string.Empty;
    }

    public class TreeMasterSource : IMasterSource, IDbDataObject
    {
        internal readonly MasterSourceRecord Record;

        internal TreeMasterSource(DataManager db, MasterSourceRecord record)
        {
            Record = record;
            Media = new MediaLinkList(db, this);
        }

        public SourceID ID => (SourceID)Record.ID;
        public string Title => Record.Title;
        public IMediaList Media { get; }

        public override string ToString() => Title ?? string.Empty;
    }

    public class TreeCitation : ICitation, IDbDataObject
    {
        private readonly DataManager _db;
        internal readonly CitationRecord Record;

        internal TreeCitation(DataManager db, CitationRecord record)
        {
            _db = db;
            Record = record;
            Media = new MediaLinkList(db, this);
            Notes = new NoteList(record.Notes, NoteType.PersonNote);
        }

        public SourceID ID => (SourceID)Record.ID;
        public ExternalID PID => new ExternalID(Record.PID);
        /// <summary>
        /// The master source is resolved from the map on each access.
        /// </summary>
        public IMasterSource Master => DataManager.Get(_db.MasterSourceMap, Record.MasterSourceID);
        public string Location => Record.Location;
        public IMediaList Media { get; }
        public INoteList Notes { get; }

        public string ToString(FormatInfo info) => ToString();

        /// <summary>
        /// Joins the master's title and the location with ", ", skipping empty parts. Example:
        /// title "Census" and location "p. 4" give "Census, p. 4"; with no master the result is "p.
        /// 4".
        /// </summary>
        public override string ToString() => string.Join(", ", new[] { Master?.Title, Location }.Where(s => !string.IsNullOrEmpty(s)));
    }

    /// <summary>
    /// A note holds no DataManager, so edits mark the tree changed through the static
    /// DataManager.Current. When that is null, the text is still stored but nothing is marked.
    /// </summary>
    public class TreeNote : INote
    {
        private readonly NoteRecord _record;

        public TreeNote(NoteRecord record, NoteType type)
        {
            _record = record;
            Type = type;
        }

        public int ID => _record.ID;
        public NoteType Type { get; }

        public string Text
        {
            get => _record.Text;
            set
            {
                _record.Text = value;
                DataManager.Current?.MarkDirty();
            }
        }

        public override string ToString() => Text ?? string.Empty;
    }

    /// <summary>
    /// Works on the owner's own List&lt;NoteRecord&gt;, so Add and Remove change the document
    /// directly. The type given here is applied to the notes GetAll returns.
    /// </summary>
    public class NoteList : INoteList
    {
        private readonly List<NoteRecord> _notes;
        private readonly NoteType _type;

        public NoteList(List<NoteRecord> notes, NoteType type)
        {
            _notes = notes;
            _type = type;
        }

        public int Count => _notes.Count;

        public IList<INote> GetAll() => _notes.Select(n => (INote)new TreeNote(n, _type)).ToList();

        public INote Add(NoteType type, string text)
        {
            // The new id is the largest existing id plus one, or 1 for an empty list; ids 1 and 4
            // give 5. The type argument is kept only on the returned wrapper, since NoteRecord has
            // no type field.
            var record = new NoteRecord { ID = _notes.Count == 0 ? 1 : _notes.Max(n => n.ID) + 1, Text = text };
            _notes.Add(record);
            DataManager.Current?.MarkDirty();
            return new TreeNote(record, type);
        }

        public void Remove(INote note)
        {
            // Removes every record with that id.
            _notes.RemoveAll(n => n.ID == note.ID);
            DataManager.Current?.MarkDirty();
        }
    }

    /// <summary>
    /// Reads the owner's list of citation ids.
    /// </summary>
    public class CitationList : ICitationList
    {
        private readonly DataManager _db;
        private readonly List<int> _ids;

        public CitationList(DataManager db, List<int> ids)
        {
            _db = db;
            _ids = ids;
        }

        /// <summary>
        /// Counts only ids that resolve to a citation, so it can be lower than the number of ids
        /// stored.
        /// </summary>
        public int Count => GetAll().Count();

        /// <summary>
        /// Returns a citation only when its id is in this owner's list, even if the map holds that
        /// citation.
        /// </summary>
        public ICitation Get(SourceID id) => _ids.Contains(id) ? DataManager.Get(_db.CitationMap, id) : null;

        public IEnumerable<ICitation> GetAll() => _ids.Select(id => (ICitation)DataManager.Get(_db.CitationMap, id)).Where(c => c != null).ToList();
    }

    public class FactList : IFactList
    {
        private readonly DataManager _db;
        private readonly object _owner;
        private readonly List<FactRecord> _facts;

        public FactList(DataManager db, object owner, List<FactRecord> facts)
        {
            _db = db;
            _owner = owner;
            _facts = facts;
        }

        public int Count => _facts.Count;

        /// <summary>
        /// The id must belong to this owner's facts; the object returned is the shared one from the
        /// fact map. GetAll likewise drops ids the map does not resolve.
        /// </summary>
        public IFact Get(FactID id) => _facts.Any(f => f.ID == id) ? DataManager.Get(_db.FactMap, id) : null;

        public IEnumerable<IFact> GetAll() => _facts.Select(f => (IFact)DataManager.Get(_db.FactMap, f.ID)).Where(f => f != null).ToList();

        /// <summary>
        /// The first fact of that type in the owner's list order.
        /// </summary>
        public IFact GetPreferred(FactTypeID type) => GetAll().FirstOrDefault(f => f.Type.ID == type);

        public IEnumerable<IFact> FindAll(Predicate<IFact> match) => GetAll().Where(f => match(f)).ToList();
    }

    /// <summary>
    /// Calls its delegates on every access, so Count enumerates the whole source each time and
    /// results always follow the current data.
    /// </summary>
    public class RecordList<TId, T> : IRecordList<TId, T>
        where T : class
    {
        private readonly Func<IEnumerable<T>> _all;
        private readonly Func<TId, T> _get;

        public RecordList(Func<IEnumerable<T>> all, Func<TId, T> get)
        {
            _all = all;
            _get = get;
        }

        public int Count => _all().Count();

        public T Get(TId id) => _get(id);

        public IList<T> GetAll() => _all().ToList();
    }

    /// <summary>
    /// Wraps a MediaRecord. Every property setter goes through Set, which writes the record and
    /// then calls MarkDirty.
    /// </summary>
    public class TreeMedia : IMedia, IOrdered, IOwned, INoteContainer, IMediaServiceContainer, IDbDataObject
    {
        private readonly DataManager _db;
        internal readonly MediaRecord Record;
        private MediaHashService _hashService;

        internal TreeMedia(DataManager db, MediaRecord record)
        {
            _db = db;
            Record = record;
            Notes = new NoteList(record.Notes, NoteType.Media);
            Backuper = new MediaFileBackuper(this);
        }

        public MediaID ID => (MediaID)Record.ID;
        public MediaID PID => (MediaID)Record.PID;
        public string Filename { get => Record.Filename; set => Set(() => Record.Filename = value); }
        public string Caption { get => Record.Caption; set => Set(() => Record.Caption = value); }
        public string Description { get => Record.Description; set => Set(() => Record.Description = value); }
        public string Date { get => Record.Date; set => Set(() => Record.Date = value); }
        public string Type { get => Record.Type; set => Set(() => Record.Type = value); }
        public bool IsPrivate { get => Record.IsPrivate; set => Set(() => Record.IsPrivate = value); }
        public long? WatermarkId { get => Record.WatermarkId; set => Set(() => Record.WatermarkId = value); }
        public string FileHash { get => Record.FileHash; set => Set(() => Record.FileHash = value); }
        public DateTime FileModifiedTime { get => Record.FileModifiedTime; set => Set(() => Record.FileModifiedTime = value); }
        public int Order { get => Record.Order; set => Set(() => Record.Order = value); }
        public IList<string> Categories => Record.Categories;
        /// <summary>
        /// Not part of MediaRecord, so it lives only on this object and is not saved.
        /// </summary>
        public Image Thumbnail { get; set; }
        public IMediaBackuper Backuper { get; }
        public INoteList Notes { get; }
        /// <summary>
        /// True only while the media map holds this very instance under its id; a wrapper left over
        /// after its record is removed or rebuilt reports false.
        /// </summary>
        public bool IsValid => _db.MediaMap.TryGetValue(Record.ID, out var live) && live == this;
        /// <summary>
        /// Walks this media's link rows in document order and returns the first owner that
        /// DataManager.GetOwner resolves, skipping nulls; null when none resolve.
        /// </summary>
        public object Owner => _db.Doc.Links.Where(l => l.MediaID == Record.ID).Select(_db.GetOwner).FirstOrDefault(o => o != null);

        /// <summary>
        /// Created on first use and kept, so Disable/Enable calls on it persist for this media
        /// object.
        /// </summary>
        public IMediaHashService GetHashService() => _hashService ??= new MediaHashService(this);

        /// <summary>
        /// Clears the cached thumbnail, takes the file's write time when the file exists, then
        /// recomputes the hash unless calculation is disabled; a missing file makes the hash null.
        /// Each setter call here marks the tree dirty.
        /// </summary>
        public void MediaFileContentChanged()
        {
            Thumbnail = null;
            if (File.Exists(Filename))
            {
                FileModifiedTime = File.GetLastWriteTime(Filename);
            }

            GetHashService().UpdateFileHash();
        }

        public void MediaItemUpdateCreationDateToNowUtc() => _db.MarkDirty();

        /// <summary>
        /// The caption is used only when it is non-empty and the setting asks for captions;
        /// otherwise the file name without folder or extension, so "C:\pics\farm.jpg" gives "farm".
        /// This text drives media sorting and prefix search.
        /// </summary>
        public override string ToString()
        {
            return !string.IsNullOrEmpty(Caption) && FTM.Shared.Settings.Default.UseMediaCaptionInsteadOfFilename
                ? Caption
                : Path.GetFileNameWithoutExtension(Filename ?? string.Empty);
        }

        /// <summary>
        /// Two wrappers with the same record id are equal, and the hash is that id, so Equals and
        /// GetHashCode agree.
        /// </summary>
        public override bool Equals(object obj) => obj is TreeMedia media && media.Record.ID == Record.ID;

        public override int GetHashCode() => Record.ID;

        private void Set(Action assign)
        {
            assign();
            _db.MarkDirty();
        }
    }

    public class MediaHashService : IMediaHashService
    {
        private readonly IMedia _media;
        private bool _disabled;

        public MediaHashService(IMedia media)
        {
            _media = media;
        }

        /// <summary>
        /// Returns null for a missing file; otherwise the SHA-256 of the content as 64 upper-case
        /// hex digits, since BitConverter writes dash-separated pairs and the dashes are removed.
        /// </summary>
        public static string ComputeHash(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Writes through the media's FileHash setter, so on a TreeMedia this marks the tree dirty.
        /// </summary>
        public void UpdateFileHash()
        {
            if (!_disabled)
            {
                _media.FileHash = ComputeHash(_media.Filename);
            }
        }

        public void Postpone()
        {
        }

        public void DisableCalculation() => _disabled = true;

        public void EnableCalculation() => _disabled = false;

        /// <summary>
        /// True when the media has no stored hash, since there is nothing to compare; otherwise
        /// compares with the file's hash, ignoring case. A missing file hashes to null and so never
        /// matches a stored hash.
        /// </summary>
        public bool IsEqual(string path) => string.IsNullOrEmpty(_media.FileHash) || string.Equals(_media.FileHash, ComputeHash(path), StringComparison.OrdinalIgnoreCase);
    }

    public class MediaFileBackuper : IMediaBackuper
    {
        private readonly IMedia _media;

        public MediaFileBackuper(IMedia media)
        {
            _media = media;
        }

        /// <summary>
        /// Builds a unique name inside the temp folder from a new GUID in "N" form (32 hex digits)
        /// plus the media file's extension. No file is created.
        /// </summary>
        public string GetTempFilePath()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(_media.Filename));
        }

        public string GetBackupPath()
        {
            // Prefixes the file name with the media id's string form and an underscore, inside the
            // shared backup directory.
            return Path.Combine(FTM.Shared.MediaBackuper.BackupDirectory, _media.ID + "_" + Path.GetFileName(_media.Filename));
        }

        /// <summary>
        /// Checks only that a file exists at the backup path.
        /// </summary>
        public bool IsBackupExists() => File.Exists(GetBackupPath());
    }
}
