// The open family tree: records held in memory, read from and written back to one JSON tree file.
namespace FTM.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using FTM.Data.NextDB;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;
    using TaldaTor.Shared.Data;
    using TaldaTor.Shared.HistoricalWeather;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// The in-memory tree: Doc holds the records, and each map holds wrapper objects keyed by
    /// record ID. Business rules use Current whenever they are given a container that is not a
    /// DataManager.
    /// </summary>
    public class DataManager : NextDBProvider, IDataService
    {
        /// <summary>
        /// Open, Restore and Serialize all share these settings. Null and default values are
        /// omitted, enums are written as names, and CompactContractResolver drops empty
        /// collections.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Converters = { new StringEnumConverter() },
            ContractResolver = new CompactContractResolver()
        };

        /// <summary>
        /// Load replaces Doc as a whole and rebuilds every map from it, so the wrappers always
        /// belong to the current document.
        /// </summary>
        internal TreeDocument Doc;
        internal readonly Dictionary<int, TreePerson> PersonMap = new Dictionary<int, TreePerson>();
        internal readonly Dictionary<int, TreeRelationship> RelationshipMap = new Dictionary<int, TreeRelationship>();
        internal readonly Dictionary<int, Fact> FactMap = new Dictionary<int, Fact>();
        internal readonly Dictionary<int, TreePlace> PlaceMap = new Dictionary<int, TreePlace>();
        internal readonly Dictionary<int, TreeCitation> CitationMap = new Dictionary<int, TreeCitation>();
        internal readonly Dictionary<int, TreeMasterSource> MasterSourceMap = new Dictionary<int, TreeMasterSource>();
        internal readonly Dictionary<int, TreeMedia> MediaMap = new Dictionary<int, TreeMedia>();
        internal readonly List<FTM.Shared.Commands.CommandBoundary> UndoStack = new List<FTM.Shared.Commands.CommandBoundary>();
        internal int BoundaryDepth;
        private readonly MediaLinkList _media;

        public static DataManager Current { get; private set; }

        /// <summary>
        /// The record lists read the maps through lambdas, so they reflect later additions and
        /// removals. A null document loads an empty tree. Current is set only after Load completes.
        /// </summary>
        public DataManager(string fileName, TreeDocument document = null)
        {
            FileName = Path.GetFullPath(fileName);
            NextDB = new NextDatabase(this);
            _media = new MediaLinkList(this, null);
            People = new PersonList(this);
            Relationships = new RecordList<RelationshipID, IRelationship>(() => RelationshipMap.Values, id => Get(RelationshipMap, id));
            Facts = new RecordList<FactID, IFact>(() => FactMap.Values, id => Get(FactMap, id));
            Citations = new RecordList<SourceID, ICitation>(() => CitationMap.Values, id => Get(CitationMap, id));
            MasterSources = new MasterSourceList(this);
            Load(document ?? new TreeDocument());
            Current = this;
        }

        /// <summary>
        /// A tree file with the read-only attribute opens with IsReadOnly set, and Save then writes
        /// nothing.
        /// </summary>
        public static DataManager Open(string path)
        {
            var document = JsonConvert.DeserializeObject<TreeDocument>(File.ReadAllText(path), JsonSettings);
            var manager = new DataManager(path, document);
            manager.IsReadOnly = (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
            return manager;
        }

        public IRecordList<PersonID, IPerson> People { get; }
        public IRecordList<RelationshipID, IRelationship> Relationships { get; }
        public IRecordList<FactID, IFact> Facts { get; }
        public IRecordList<SourceID, ICitation> Citations { get; }
        public IRecordList<SourceID, IMasterSource> MasterSources { get; }
        public IMediaList Media => _media;
        public string FileName { get; }
        /// <summary>
        /// With no stored directory, the default is "&lt;tree name&gt; Media" next to the tree
        /// file; for example C:\Trees\Smith.ftm gives C:\Trees\Smith Media. A stored relative value
        /// is resolved against the tree folder.
        /// </summary>
        public string MediaDirectory => ToFullPath(string.IsNullOrEmpty(Doc.MediaDirectory) ? Path.GetFileNameWithoutExtension(FileName) + " Media" : Doc.MediaDirectory);
        public bool IsReadOnly { get; set; }
        public PersonID CurrentPerson { get; set; }
        public IHistoricalWeatherManager HistoricalWeather { get; set; }
        internal bool IsDirty { get; private set; }
        internal IDictionary<long, string> Watermarks => Doc.Watermarks;

        /// <summary>
        /// Combines the document's category list with the categories on every media record.
        /// Duplicates are removed case-insensitively, keeping the first spelling met, and the
        /// result is sorted the same way. For example, "Family" in Doc and "family" on a record
        /// yield one entry, "Family".
        /// </summary>
        public IList<string> GetCategories(CategoryType type = CategoryType.Media)
        {
            return Doc.Categories.Concat(MediaMap.Values.SelectMany(m => m.Record.Categories))
                .Distinct(StringComparer.CurrentCultureIgnoreCase).OrderBy(c => c, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// True when at least one media record carries the category, compared case-insensitively in
        /// the current culture.
        /// </summary>
        public bool IsCategoryUsed(CategoryType type, string category)
        {
            return MediaMap.Values.Any(FilterMedia_ByCategory(category).Invoke);
        }

        public Predicate<IMedia> FilterMedia_ByCategory(string category)
        {
            return media => media?.Categories != null && media.Categories.Contains(category, StringComparer.CurrentCultureIgnoreCase);
        }

        public override string ToString() => Path.GetFileNameWithoutExtension(FileName);

        public void Save()
        {
            if (IsReadOnly)
            {
                return;
            }

            // Paths are written relative to the tree folder. IsDirty is cleared only after the
            // write succeeds, so a failed write leaves the tree dirty.
            File.WriteAllText(FileName, Serialize(true));
            IsDirty = false;
        }

        internal void MarkDirty() => IsDirty = true;

        /// <summary>
        /// Media file names are rewritten to relative form only for the length of the
        /// serialization. The finally block puts back the absolute names, held in a map keyed by
        /// record object, even if serialization throws.
        /// </summary>
        internal string Serialize(bool relativePaths)
        {
            var files = Doc.Media.ToDictionary(m => m, m => m.Filename);
            try
            {
                if (relativePaths)
                {
                    Doc.Media.ForEach(m => m.Filename = ToRelativePath(m.Filename));
                }

                return JsonConvert.SerializeObject(Doc, JsonSettings);
            }
            finally
            {
                Doc.Media.ForEach(m => m.Filename = files[m]);
            }
        }

        /// <summary>
        /// Every record and wrapper is replaced from the JSON. The tree is then marked dirty,
        /// because the restored state differs from what is on disk.
        /// </summary>
        internal void Restore(string json)
        {
            Load(JsonConvert.DeserializeObject<TreeDocument>(json, JsonSettings));
            MarkDirty();
        }

        /// <summary>
        /// Both kinds of separator are converted to the platform's separator, and the result is
        /// resolved against the tree folder. A rooted path stays as it is, because Path.Combine
        /// returns a rooted second argument unchanged. For example, "Smith Media/a.jpg" for
        /// C:\Trees\Smith.ftm gives C:\Trees\Smith Media\a.jpg.
        /// </summary>
        internal string ToFullPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            path = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(FileName), path));
        }

        /// <summary>
        /// Only paths under the tree folder are shortened, matched by prefix ignoring case, and
        /// they use '/' as the separator. For example, C:\Trees\Smith Media\a.jpg becomes "Smith
        /// Media/a.jpg". Paths outside the folder are kept absolute.
        /// </summary>
        private string ToRelativePath(string path)
        {
            var folder = Path.GetDirectoryName(FileName) + Path.DirectorySeparatorChar;
            return !string.IsNullOrEmpty(path) && path.StartsWith(folder, StringComparison.OrdinalIgnoreCase)
                ? path.Substring(folder.Length).Replace(Path.DirectorySeparatorChar, '/')
                : path;
        }

        /// <summary>
        /// Media file names are made absolute here, which Serialize reverses. Facts of people and
        /// of relationships share FactMap, and a later record with a duplicate ID overwrites the
        /// earlier entry in any map.
        /// </summary>
        private void Load(TreeDocument document)
        {
            Doc = document;
            PersonMap.Clear();
            RelationshipMap.Clear();
            FactMap.Clear();
            PlaceMap.Clear();
            CitationMap.Clear();
            MasterSourceMap.Clear();
            MediaMap.Clear();
            Doc.Places.ForEach(r => PlaceMap[r.ID] = new TreePlace(this, r));
            Doc.MasterSources.ForEach(r => MasterSourceMap[r.ID] = new TreeMasterSource(this, r));
            Doc.Citations.ForEach(r => CitationMap[r.ID] = new TreeCitation(this, r));
            Doc.Media.ForEach(r =>
            {
                r.Filename = ToFullPath(r.Filename);
                MediaMap[r.ID] = new TreeMedia(this, r);
            });
            foreach (var record in Doc.People)
            {
                var person = TreePerson.Create(this, record);
                PersonMap[record.ID] = person;
                record.Facts.ForEach(f => FactMap[f.ID] = new Fact(this, person, f));
            }

            foreach (var record in Doc.Relationships)
            {
                var relationship = new TreeRelationship(this, record);
                RelationshipMap[record.ID] = relationship;
                record.Facts.ForEach(f => FactMap[f.ID] = new Fact(this, relationship, f));
            }
        }

        internal TreeMedia AddMedia(MediaRecord record)
        {
            // The new ID is the current maximum plus one, or 1 for an empty list. For example, IDs
            // 1, 2 and 5 give 6. If the highest record has been deleted, its ID can be issued
            // again.
            record.ID = Doc.Media.Select(m => m.ID).DefaultIfEmpty().Max() + 1;
            Doc.Media.Add(record);
            var media = new TreeMedia(this, record);
            MediaMap[record.ID] = media;
            MarkDirty();
            return media;
        }

        /// <summary>
        /// Besides the record, this removes every link that points at it and resets the PhotoID of
        /// any person that used it to 0.
        /// </summary>
        internal void RemoveMedia(TreeMedia media)
        {
            Doc.Media.Remove(media.Record);
            Doc.Links.RemoveAll(l => l.MediaID == media.Record.ID);
            MediaMap.Remove(media.Record.ID);
            foreach (var person in Doc.People.Where(p => p.PhotoID == media.Record.ID))
            {
                person.PhotoID = 0;
            }

            MarkDirty();
        }

        /// <summary>
        /// Returns false for any other container; kind and id are then Person and 0. The first
        /// matching case wins for an object that implements several of these interfaces.
        /// </summary>
        internal static bool TryGetOwnerKey(object container, out LinkKind kind, out int id)
        {
            kind = LinkKind.Person;
            id = 0;
            switch (container)
            {
                case IPerson p: id = p.ID; break;
                case IRelationship r: kind = LinkKind.Relationship; id = r.ID; break;
                case IFact f: kind = LinkKind.Fact; id = f.ID; break;
                case ICitation c: kind = LinkKind.Citation; id = c.ID; break;
                case IMasterSource s: kind = LinkKind.MasterSource; id = s.ID; break;
                case IPlace pl: kind = LinkKind.Place; id = pl.ID; break;
                default: return false;
            }

            return true;
        }

        /// <summary>
        /// Any kind not listed explicitly is looked up in the place map. The result is null when
        /// the owner ID is not in the map.
        /// </summary>
        internal object GetOwner(LinkRecord link)
        {
            switch (link.Kind)
            {
                case LinkKind.Person: return Get(PersonMap, link.OwnerID);
                case LinkKind.Relationship: return Get(RelationshipMap, link.OwnerID);
                case LinkKind.Fact: return Get(FactMap, link.OwnerID);
                case LinkKind.Citation: return Get(CitationMap, link.OwnerID);
                case LinkKind.MasterSource: return Get(MasterSourceMap, link.OwnerID);
                default: return Get(PlaceMap, link.OwnerID);
            }
        }

        internal bool IsLinked(int mediaId, LinkKind kind, int ownerId)
        {
            return Doc.Links.Any(l => l.MediaID == mediaId && l.Kind == kind && l.OwnerID == ownerId);
        }

        /// <summary>
        /// Returns false, leaving the document unchanged, if the container is not a supported
        /// owner, the media is not in this tree, or the same link already exists. Duplicate links
        /// are therefore never stored.
        /// </summary>
        internal bool Link(IMediaContainer container, IMedia media)
        {
            if (!TryGetOwnerKey(container, out var kind, out var id) || !MediaMap.ContainsKey(media.ID) || IsLinked(media.ID, kind, id))
            {
                return false;
            }

            Doc.Links.Add(new LinkRecord { MediaID = media.ID, Kind = kind, OwnerID = id });
            MarkDirty();
            return true;
        }

        /// <summary>
        /// A person's photo is cleared if it is this media, even when no link was removed. The tree
        /// is marked dirty only when at least one link was removed.
        /// </summary>
        internal bool Unlink(IMediaContainer container, IMedia media)
        {
            if (!TryGetOwnerKey(container, out var kind, out var id))
            {
                return false;
            }

            var removed = Doc.Links.RemoveAll(l => l.MediaID == media.ID && l.Kind == kind && l.OwnerID == id) > 0;
            if (kind == LinkKind.Person && container is IPerson person && person.Photo?.ID == media.ID)
            {
                person.Photo = null;
            }

            if (removed)
            {
                MarkDirty();
            }

            return removed;
        }

        /// <summary>
        /// Any property whose type implements ICollection is written only when it is non-null and
        /// has at least one item, so empty lists are left out of the file.
        /// </summary>
        private class CompactContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
            {
                var property = base.CreateProperty(member, serialization);
                if (typeof(ICollection).IsAssignableFrom(property.PropertyType))
                {
                    property.ShouldSerialize = o => (property.ValueProvider.GetValue(o) as ICollection)?.Count > 0;
                }

                return property;
            }
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        internal static T Get<T>(Dictionary<int, T> map, int id) where T : class
        {
            return map.TryGetValue(id, out var value) ? value : null;
        }
    }
}
