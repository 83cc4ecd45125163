// The database facade of the open tree: record managers, link look-ups, watermarks and storage state.
namespace FTM.Data
{
    using FTM.Data.NextDB;

    /// <summary>
    /// Base for types that expose the open tree's database. Only a subclass can assign NextDB, so
    /// outside code can read it but cannot replace it.
    /// </summary>
    public abstract class NextDBProvider
    {
        public NextDatabase NextDB { get; protected set; }
    }
}

namespace FTM.Data.DB
{
    /// <summary>
    /// Marker with no members. It lets DbRecordManager restrict its record type, and it lets
    /// DbMediaLinkManager accept any record as a link owner.
    /// </summary>
    public interface IDbDataObject
    {
    }
}

namespace FTM.Data.NextDB.Journal.Journals
{
    using System;

    public class TreeVaultJournalProvider
    {
        public Guid? SyncId { get; set; }
    }
}

namespace FTM.Data.NextDB.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FTM.Data.DB;
    using TaldaTor.Shared.Interfaces;

    public interface IDbWatermarkManager
    {
        long? GetWatermarkIdByName();
        long? GetWatermarkIdByName(string name);
        string GetWatermarkName();
    }

    /// <summary>
    /// Wraps one lookup delegate so that each record kind gets a typed Get. It stores no records
    /// itself, so each Get returns whatever the delegate reads at call time.
    /// </summary>
    public class DbRecordManager<TId, T>
        where T : class, IDbDataObject
    {
        private readonly Func<TId, T> _get;

        public DbRecordManager(Func<TId, T> get)
        {
            _get = get;
        }

        public T Get(TId id) => _get(id);
    }

    public class DbMediaLinkManager
    {
        private readonly DataManager _db;

        public DbMediaLinkManager(DataManager db)
        {
            _db = db;
        }

        /// <summary>
        /// Finds the link row that joins a media item to one owner record. TryGetOwnerKey must
        /// first turn the owner into a link kind and an owner id; when it cannot, the result is
        /// null and no links are scanned. Otherwise the result is the first LinkRecord in document
        /// order whose media id, kind and owner id all match, returned as an object, or null when
        /// none does.
        /// </summary>
        public object GetMediaLink(MediaID mediaId, IDbDataObject owner)
        {
            return DataManager.TryGetOwnerKey(owner, out var kind, out var id)
                ? _db.Doc.Links.FirstOrDefault(l => l.MediaID == mediaId && l.Kind == kind && l.OwnerID == id)
                : null;
        }
    }

    public class DbWatermarkManager : IDbWatermarkManager
    {
        private readonly DataManager _db;

        public DbWatermarkManager(DataManager db)
        {
            _db = db;
        }

        // Without a name: the tree's watermark. A null name is no watermark.
        public long? GetWatermarkIdByName() => First(w => true)?.Key;

        /// <summary>
        /// The name match ignores case under the current culture. When several pairs share the
        /// name, the lowest key wins; for example, with {5: "Draft", 9: "draft"} the name "DRAFT"
        /// returns 5.
        /// </summary>
        public long? GetWatermarkIdByName(string name) => name == null ? null : First(w => string.Equals(w.Value, name, StringComparison.CurrentCultureIgnoreCase))?.Key;

        /// <summary>
        /// Picks the same pair as the nameless overload, the one with the lowest key, but returns
        /// its name; null when there are no watermarks.
        /// </summary>
        public string GetWatermarkName() => First(w => true)?.Value;

        /// <summary>
        /// Filters the pairs, orders them by key ascending and takes the first. The cast to a
        /// nullable pair makes an empty result null; without it FirstOrDefault would return a
        /// default pair whose key 0 callers could take for a real watermark. Example: pairs {7:
        /// "Copy", 3: "Proof"} with a match-all filter give (3, "Proof").
        /// </summary>
        private KeyValuePair<long, string>? First(Func<KeyValuePair<long, string>, bool> match)
        {
            return _db.Watermarks.Where(match).OrderBy(w => w.Key).Cast<KeyValuePair<long, string>?>().FirstOrDefault();
        }
    }
}

namespace FTM.Data.NextDB
{
    using System;
    using FTM.Data.NextDB.Journal.Journals;
    using FTM.Data.NextDB.Managers;
    using TaldaTor.Shared.Data;
    using TaldaTor.Shared.Interfaces;

    public interface IDbManagersProvider
    {
        bool IsPrivitized { get; }
    }

    public class NextDatabase : IDbManagersProvider
    {
        private readonly DataManager _db;

        /// <summary>
        /// Each lambda captures db and reads its map property on every call, not once here, so each
        /// lookup uses the map the property returns at that moment. Citations and master sources
        /// are both keyed by SourceID but are read from separate maps.
        /// </summary>
        public NextDatabase(DataManager db)
        {
            _db = db;
            DbPersonManager = new DbRecordManager<PersonID, TreePerson>(id => DataManager.Get(db.PersonMap, id));
            DbRelationshipManager = new DbRecordManager<RelationshipID, TreeRelationship>(id => DataManager.Get(db.RelationshipMap, id));
            DbFactManager = new DbRecordManager<FactID, Fact>(id => DataManager.Get(db.FactMap, id));
            DbCitationManager = new DbRecordManager<SourceID, TreeCitation>(id => DataManager.Get(db.CitationMap, id));
            DbMasterSourceManager = new DbRecordManager<SourceID, TreeMasterSource>(id => DataManager.Get(db.MasterSourceMap, id));
            DbMediaLinkManager = new DbMediaLinkManager(db);
            DbWatermarkManager = new DbWatermarkManager(db);
            Storage = new TreeStorage(db);
        }

        public DbRecordManager<PersonID, TreePerson> DbPersonManager { get; }
        public DbRecordManager<RelationshipID, TreeRelationship> DbRelationshipManager { get; }
        public DbRecordManager<FactID, Fact> DbFactManager { get; }
        public DbRecordManager<SourceID, TreeCitation> DbCitationManager { get; }
        public DbRecordManager<SourceID, TreeMasterSource> DbMasterSourceManager { get; }
        public DbMediaLinkManager DbMediaLinkManager { get; }
        public IDbWatermarkManager DbWatermarkManager { get; }
        public TreeStorage Storage { get; }
        public bool IsPrivitized => false;
        public TreeVaultJournalProvider TreeVaultJournalJournalProvider => null;

        public Transaction BeginTransaction() => new Transaction();

        public void SuspendUpdateOperations()
        {
        }

        public void ResumeUpdateOperations()
        {
        }
    }

    public class TreeStorage
    {
        private readonly DataManager _db;

        public TreeStorage(DataManager db)
        {
            _db = db;
        }

        /// <summary>
        /// Reads DataManager's flag on each access, so it follows any change to that flag rather
        /// than holding a copy from construction time.
        /// </summary>
        public bool IsReadOnly => _db.IsReadOnly;
    }

    public class Transaction : IDisposable
    {
        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }
}
