// The media linked to one container of the tree (the whole tree when the owner is null), answered from the links.
namespace FTM.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using FTM.Data.Sort;
    using FTM.Shared;
    using TaldaTor.Shared.CustomDataProviders;
    using TaldaTor.Shared.Interfaces;

    public interface IMediaManager
    {
        Task<IFtmMediaSortedList> GetSortedAssociatedMedia(MediaFileFilter filter, bool deep, bool distinct);
        Task<IFtmMediaSortedList> GetSortedAssociatedMedia(MediaFileFilter filter, bool deep, bool distinct, CancellationToken token);
    }

    public interface IFtmMediaManager : IMediaManager
    {
        IEnumerable<IMedia> FindMediaByName(string fileName);
        Task<IFtmMediaSortedList> GetSortedPhotosMedia(MediaFileFilter filter);
        Task<IFtmMediaSortedList> GetSortedStoriesMedia(MediaFileFilter filter);
        Task<IFtmMediaSortedList> GetSortedAssociatedMediaFilteredByCategory(string category, MediaFileFilter filter);
        Task<IFtmMediaSortedList> GetSortedUncategorizedMedia(MediaFileFilter filter);
        Task<IFtmMediaSortedList> GetSortedUnlinkedMasterSourceMedia(MediaFileFilter filter);
        Task<IFtmMediaSortedList> GetSortedUnlinkedPersonMedia(MediaFileFilter filter);
    }

    public interface IFtmPersonManager
    {
        Task<IFtmPersonSortedList> GetSortedByName();
    }

    public interface IFtmMasterSourceManager
    {
        Task<IFtmMasterSourceSortedList> GetSortedByTitle();
    }

    /// <summary>
    /// Every query is recomputed from Doc.Links and MediaMap at the time of the call, so results
    /// always reflect the current links. A null owner stands for the whole tree.
    /// </summary>
    public class MediaLinkList : IMediaList, IFtmMediaManager
    {
        private readonly DataManager _db;
        private readonly object _owner;

        public MediaLinkList(DataManager db, object owner)
        {
            _db = db;
            _owner = owner;
        }

        /// <summary>
        /// Count and the Has checks enumerate the linked media on every read.
        /// </summary>
        public int Count => Linked().Count();
        public bool HasItems => Linked().Any();
        public bool HasImages => Linked().Any(m => ImageUtils.IsImage(m.Filename));

        /// <summary>
        /// Pictures accepts images. PicturesAndTags also accepts tap files, and ImagesAndPdfs also
        /// accepts PDFs. Any other filter value accepts every media item.
        /// </summary>
        public static bool Matches(IMedia media, MediaFileFilter filter)
        {
            switch (filter)
            {
                case MediaFileFilter.Pictures: return ImageUtils.IsImage(media.Filename);
                case MediaFileFilter.PicturesAndTags: return ImageUtils.IsImage(media.Filename) || ImageUtils.IsTap(media.Filename);
                case MediaFileFilter.ImagesAndPdfs: return ImageUtils.IsImage(media.Filename) || ImageUtils.IsPdf(media.Filename);
                default: return true;
            }
        }

        public IMedia Get(MediaID id) => Linked().FirstOrDefault(m => m.ID == id);

        public IList<IMedia> GetAll() => Linked().ToList();

        /// <summary>
        /// The deep form always removes duplicates.
        /// </summary>
        public IList<IMedia> GetAll(bool deep) => (deep ? Deep(true) : Linked()).ToList();

        public IMedia Find(Predicate<IMedia> match) => Linked().FirstOrDefault(m => match(m));

        public IList<IMedia> FindAll(Predicate<IMedia> match) => Linked().Where(m => match(m)).ToList();

        /// <summary>
        /// When the owner is null or is not a supported container, DataManager.Link returns false
        /// and nothing is attached.
        /// </summary>
        public void Attach(IMedia media) => _db.Link(_owner as IMediaContainer, media);

        /// <summary>
        /// With fileNameOnly, only the last path segment is compared, so "D:\x\a.jpg" matches
        /// "C:\y\A.JPG". Otherwise full paths are compared after normalization. A null or empty
        /// name returns null.
        /// </summary>
        public IMedia GetMediaByFileName(string fileName, bool fileNameOnly = false)
        {
            return string.IsNullOrEmpty(fileName) ? null : Linked().FirstOrDefault(m => fileNameOnly
                ? string.Equals(Path.GetFileName(m.Filename), Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase)
                : string.Equals(Normalize(m.Filename), Normalize(fileName), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// fileName is compared with the bare file name of each record, so an argument that
        /// includes a folder matches nothing.
        /// </summary>
        public IEnumerable<IMedia> FindMediaByName(string fileName) => Linked().Where(m => string.Equals(Path.GetFileName(m.Filename), fileName, StringComparison.OrdinalIgnoreCase)).ToList();

        /// <summary>
        /// Looks at links across the whole tree, whatever this list's owner is. Links whose owner
        /// is missing, or is not an IMediaContainer, are dropped.
        /// </summary>
        public IList<IMediaContainer> GetReferences(IMedia media)
        {
            return _db.Doc.Links.Where(l => l.MediaID == media.ID).Select(_db.GetOwner).OfType<IMediaContainer>().ToList();
        }

        /// <summary>
        /// Titles come from ToLinkData and are sorted case-insensitively in the current culture.
        /// The task is already complete when returned.
        /// </summary>
        public Task<IMediaLinksSortedByOwnerList> GetReferencesSortedByOwnerTitle(int mediaId, string personNameFormat)
        {
            var links = _db.Doc.Links.Where(l => l.MediaID == mediaId).Select(l => ToLinkData(l, personNameFormat))
                .OrderBy(l => l.Title, StringComparer.CurrentCultureIgnoreCase).ToList();
            return Task.FromResult<IMediaLinksSortedByOwnerList>(new MediaLinksSortedByOwnerList(links));
        }

        public Task<IFtmMediaSortedList> GetSortedAssociatedMedia(MediaFileFilter filter, bool deep, bool distinct) => Sorted(() => deep ? Deep(distinct) : Linked(), filter);

        public Task<IFtmMediaSortedList> GetSortedAssociatedMedia(MediaFileFilter filter, bool deep, bool distinct, CancellationToken token) => GetSortedAssociatedMedia(filter, deep, distinct);

        /// <summary>
        /// Stories are recognized only by the ".ftms" extension, compared ignoring case.
        /// </summary>
        public Task<IFtmMediaSortedList> GetSortedStoriesMedia(MediaFileFilter filter) => Sorted(() => Linked().Where(m => string.Equals(Path.GetExtension(m.Filename), ".ftms", StringComparison.OrdinalIgnoreCase)), filter);

        public Task<IFtmMediaSortedList> GetSortedPhotosMedia(MediaFileFilter filter) => Sorted(() => Linked().Where(m => ImageUtils.IsImage(m.Filename)), filter);

        /// <summary>
        /// The CategoryAll value selects every linked media item instead of filtering by category.
        /// </summary>
        public Task<IFtmMediaSortedList> GetSortedAssociatedMediaFilteredByCategory(string category, MediaFileFilter filter) => Sorted(() => category == GlobalStrings.CategoryAll ? Linked() : Linked().Where(m => _db.FilterMedia_ByCategory(category)(m)), filter);

        public Task<IFtmMediaSortedList> GetSortedUncategorizedMedia(MediaFileFilter filter) => Sorted(() => Linked().Where(m => m.Categories.Count == 0), filter);

        /// <summary>
        /// This keeps the media in this list that have no link of the given kinds anywhere in the
        /// tree. For the tree-wide list, that means media not attached to any source or citation.
        /// </summary>
        public Task<IFtmMediaSortedList> GetSortedUnlinkedMasterSourceMedia(MediaFileFilter filter) => Sorted(() => Unlinked(LinkKind.MasterSource, LinkKind.Citation), filter);

        public Task<IFtmMediaSortedList> GetSortedUnlinkedPersonMedia(MediaFileFilter filter) => Sorted(() => Unlinked(LinkKind.Person, LinkKind.Relationship, LinkKind.Fact), filter);

        public override string ToString() => _owner?.ToString() ?? _db.ToString();

        /// <summary>
        /// If GetFullPath throws, for example on invalid characters, the raw string is compared
        /// instead.
        /// </summary>
        private static string Normalize(string path)
        {
            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary>
        /// With a null owner, all media are returned in record ID order. An unsupported owner
        /// yields an empty list. Otherwise the results follow link order, with links to missing
        /// media skipped and duplicates removed.
        /// </summary>
        private IEnumerable<IMedia> Linked()
        {
            if (_owner == null)
            {
                return _db.MediaMap.Values.OrderBy(m => m.Record.ID).ToList();
            }

            if (!DataManager.TryGetOwnerKey(_owner, out var kind, out var id))
            {
                return new List<IMedia>();
            }

            return _db.Doc.Links.Where(l => l.Kind == kind && l.OwnerID == id).Select(l => DataManager.Get(_db.MediaMap, l.MediaID)).Where(m => m != null).Distinct().ToList();
        }

        /// <summary>
        /// For a person, the extra containers are the person's relationships, facts, relationship
        /// facts, citations and fact citations. A relationship adds its facts and citations, a fact
        /// adds its citations, and a master source adds the citations whose MasterSourceID matches
        /// it. Their media come after the owner's own media. Containers are de-duplicated, but
        /// media only when distinct is true.
        /// </summary>
        private IEnumerable<IMedia> Deep(bool distinct)
        {
            IEnumerable<IMediaContainer> parts = new List<IMediaContainer>();
            if (_owner is IPerson person)
            {
                var relationships = person.GetRelationships(false).ToList();
                parts = relationships.Cast<IMediaContainer>().Concat(person.Facts.GetAll()).Concat(relationships.SelectMany(r => r.Facts.GetAll()))
                    .Concat(person.Citations.GetAll()).Concat(person.Facts.GetAll().SelectMany(f => f.Citations.GetAll()));
            }
            else if (_owner is IRelationship relationship)
            {
                parts = relationship.Facts.GetAll().Cast<IMediaContainer>().Concat(relationship.Citations.GetAll());
            }
            else if (_owner is IFact fact)
            {
                parts = fact.Citations.GetAll();
            }
            else if (_owner is IMasterSource source)
            {
                parts = _db.CitationMap.Values.Where(c => c.Record.MasterSourceID == source.ID);
            }

            var all = Linked().Concat(parts.Distinct().SelectMany(p => p.Media.GetAll()));
            return (distinct ? all.Distinct() : all).ToList();
        }

        private IEnumerable<IMedia> Unlinked(params LinkKind[] kinds)
        {
            return Linked().Where(m => !_db.Doc.Links.Any(l => l.MediaID == m.ID && kinds.Contains(l.Kind))).ToList();
        }

        /// <summary>
        /// The factory and the filter are passed on unevaluated, so the sorted list reads them when
        /// it runs. The returned task is already complete.
        /// </summary>
        private Task<IFtmMediaSortedList> Sorted(Func<IEnumerable<IMedia>> source, MediaFileFilter filter)
        {
            return Task.FromResult<IFtmMediaSortedList>(new FtmMediaSortedList(() => source().Where(m => Matches(m, filter))));
        }

        /// <summary>
        /// A link to a fact is reported under the fact's owner, with FactId set. For example, a
        /// person's birth fact gives that person's ID and IPerson. Any owner that matches none of
        /// the tested types, including a missing one, is typed as IPlace and gets an empty title.
        /// </summary>
        private MediaLinkData ToLinkData(LinkRecord link, string personNameFormat)
        {
            var owner = _db.GetOwner(link);
            var fact = owner as IFact;
            var factOwner = fact?.Owner ?? owner;
            var data = new MediaLinkData
            {
                MediaFileId = link.MediaID,
                FactId = fact == null ? 0 : (int)fact.ID,
                OwnerId = factOwner is IPerson p ? p.ID : factOwner is IRelationship r ? r.ID : link.OwnerID,
                OwnerType = factOwner is IPerson ? typeof(IPerson) : factOwner is IRelationship ? typeof(IRelationship)
                    : factOwner is ICitation ? typeof(ICitation) : factOwner is IMasterSource ? typeof(IMasterSource) : typeof(IPlace),
                PersonSex = (factOwner as IPerson)?.Sex ?? Sex.Unknown,
                Title = factOwner is IPerson person ? person.ToString(personNameFormat) : factOwner?.ToString() ?? string.Empty
            };
            return data;
        }
    }

    /// <summary>
    /// AddRef and Dispose do nothing. GetDataByIndex returns null outside 0..Count-1, and FindIndex
    /// returns -1 when no entry matches.
    /// </summary>
    public class MediaLinksSortedByOwnerList : IMediaLinksSortedByOwnerList
    {
        private readonly List<MediaLinkData> _links;

        public MediaLinksSortedByOwnerList(List<MediaLinkData> links)
        {
            _links = links;
        }

        public int Count => _links.Count;

        public void AddRef()
        {
        }

        public void Dispose()
        {
        }

        public MediaLinkData? GetDataByIndex(int index) => index >= 0 && index < _links.Count ? _links[index] : (MediaLinkData?)null;

        public int FindIndex(int ownerId, Type ownerType, int factId) => _links.FindIndex(l => l.OwnerId == ownerId && l.OwnerType == ownerType && l.FactId == factId);
    }

    public class PersonList : RecordList<PersonID, IPerson>, IFtmPersonManager
    {
        public PersonList(DataManager db)
            : base(() => db.PersonMap.Values, id => DataManager.Get(db.PersonMap, id))
        {
        }

        /// <summary>
        /// The unsorted record set is handed to FtmPersonSortedList, which does the ordering.
        /// </summary>
        public Task<IFtmPersonSortedList> GetSortedByName() => Task.FromResult<IFtmPersonSortedList>(new FtmPersonSortedList(GetAll()));
    }

    public class MasterSourceList : RecordList<SourceID, IMasterSource>, IFtmMasterSourceManager
    {
        public MasterSourceList(DataManager db)
            : base(() => db.MasterSourceMap.Values, id => DataManager.Get(db.MasterSourceMap, id))
        {
        }

        public Task<IFtmMasterSourceSortedList> GetSortedByTitle() => Task.FromResult<IFtmMasterSourceSortedList>(new FtmMasterSourceSortedList(GetAll()));
    }

    public class MediaData
    {
        public MediaData()
        {
        }

        /// <summary>
        /// Copies six fields from the media item. Categories are not part of MediaData.
        /// </summary>
        public MediaData(IMedia media)
        {
            ID = media.ID;
            PID = media.PID;
            Filename = media.Filename;
            Caption = media.Caption;
            Description = media.Description;
            Date = media.Date;
        }

        public MediaID ID { get; set; }
        public MediaID PID { get; set; }
        public string Filename { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Date { get; set; }
    }
}
