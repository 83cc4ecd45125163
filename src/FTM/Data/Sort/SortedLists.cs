// Sorted snapshots of tree records that views page through; Update() re-reads the source and re-sorts it.
namespace FTM.Data.Sort
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using FTM.Shared;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Chooses how FtmMediaSortedList applies its id set: keep only those ids, or drop them.
    /// </summary>
    public enum FilterMode
    {
        Inclusive,
        Exclusive
    }

    public interface IFtmSortedList<T> : IDisposable
    {
        int Count { get; }
        T this[int index] { get; }
        int IndexOf(int id);
        void AddRef();
    }

    public interface IFtmUpdatableSortedList<T> : IFtmSortedList<T>
    {
        FilterMode FilterMode { get; }
        FilteredIds GetFilteredIds();
        Task SetFilteredIds(IList<int> ids, FilterMode mode);
        Task Update();
    }

    public interface IFtmMediaSortedList : IFtmSortedList<IMedia>
    {
        bool HasImages { get; }
        bool Contains(int id);
        IEnumerable<IMedia> ToEnumerable();
        IList<int> GetOrderedIDs();
        Task Update();
        Task SetFilteredIds(IList<int> ids, FilterMode mode);
        int FindFirstIndex(string prefix);
    }

    public interface IFtmPersonSortedList : IFtmSortedList<IPerson>
    {
        int FindFirstIndexAmongName(string prefix, bool ignoreCase);
    }

    public interface IFtmMasterSourceSortedList : IFtmSortedList<IMasterSource>
    {
    }

    /// <summary>
    /// A mutable list of ids. The constructor copies its input, so later changes to the source
    /// collection and to this list do not affect each other.
    /// </summary>
    public sealed class FilteredIds : IList<int>
    {
        private readonly List<int> _ids;

        public FilteredIds(IEnumerable<int> ids)
        {
            _ids = ids.ToList();
        }

        /// <summary>
        /// Lets a List&lt;int&gt; be passed wherever FilteredIds is expected; the conversion copies
        /// the list.
        /// </summary>
        public static implicit operator FilteredIds(List<int> ids) => new FilteredIds(ids);

        public int Count => _ids.Count;
        public bool IsReadOnly => false;
        public int this[int index] { get => _ids[index]; set => _ids[index] = value; }

        /// <summary>
        /// Both return lazy sequences over the current ids, with each MediaID cast to int. Except
        /// also yields each remaining id only once, as LINQ's Except returns distinct values;
        /// Concat keeps duplicates.
        /// </summary>
        public IEnumerable<int> Except(IEnumerable<MediaID> ids) => _ids.Except(ids.Select(id => (int)id));

        public IEnumerable<int> Concat(IEnumerable<MediaID> ids) => _ids.Concat(ids.Select(id => (int)id));

        public int IndexOf(int item) => _ids.IndexOf(item);
        public void Insert(int index, int item) => _ids.Insert(index, item);
        public void RemoveAt(int index) => _ids.RemoveAt(index);
        public void Add(int item) => _ids.Add(item);
        public void Clear() => _ids.Clear();
        public bool Contains(int item) => _ids.Contains(item);
        public void CopyTo(int[] array, int arrayIndex) => _ids.CopyTo(array, arrayIndex);
        public bool Remove(int item) => _ids.Remove(item);
        public IEnumerator<int> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _ids.GetEnumerator();
    }

    /// <summary>
    /// Holds a snapshot list taken from a source delegate. The constructor loads it once, and the
    /// snapshot changes only when a subclass calls Load again or replaces Items. The id delegate
    /// maps an item to the int that IndexOf compares.
    /// </summary>
    public class FtmSortedList<T> : IFtmSortedList<T>
    {
        private readonly Func<IEnumerable<T>> _source;
        private readonly Func<T, int> _id;
        protected List<T> Items = new List<T>();

        public FtmSortedList(Func<IEnumerable<T>> source, Func<T, int> id)
        {
            _source = source;
            _id = id;
            Load();
        }

        public int Count => Items.Count;
        /// <summary>
        /// An out-of-range index, negative ones included, returns default(T), which is null for the
        /// interface types used here, instead of throwing.
        /// </summary>
        public T this[int index] => index >= 0 && index < Items.Count ? Items[index] : default(T);

        /// <summary>
        /// Linear scan of the current snapshot; returns -1 when no item has that id.
        /// </summary>
        public int IndexOf(int id) => Items.FindIndex(item => _id(item) == id);

        public void AddRef()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Replaces Items with a fresh list from the source, which drops any filtered view. That is
        /// why FtmMediaSortedList.Update reapplies its filter afterwards.
        /// </summary>
        protected void Load() => Items = _source().ToList();

        /// <summary>
        /// Returns the index of the first item, in the current order, whose text starts with the
        /// prefix. Null text counts as empty, and a null or empty prefix returns -1 at once.
        /// Example: items "Adams", "smith", "Smythe" with prefix "Sm" give 1 when ignoreCase is
        /// true and 2 when it is false.
        /// </summary>
        protected int FindFirst(string prefix, bool ignoreCase, Func<T, string> text)
        {
            var comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            return string.IsNullOrEmpty(prefix) ? -1 : Items.FindIndex(item => (text(item) ?? string.Empty).StartsWith(prefix, comparison));
        }
    }

    /// <summary>
    /// People are sorted by the "R" name format, ignoring case, so FindFirstIndexAmongName searches
    /// the same text the order is built on.
    /// </summary>
    public class FtmPersonSortedList : FtmSortedList<IPerson>, IFtmPersonSortedList
    {
        public FtmPersonSortedList(IEnumerable<IPerson> people)
            : base(() => people.OrderBy(p => p.ToString("R"), StringComparer.CurrentCultureIgnoreCase), p => p.ID)
        {
        }

        public int FindFirstIndexAmongName(string prefix, bool ignoreCase) => FindFirst(prefix, ignoreCase, p => p.ToString("R"));
    }

    /// <summary>
    /// Sources are ordered by title, ignoring case, and are re-sorted each time Load runs.
    /// </summary>
    public class FtmMasterSourceSortedList : FtmSortedList<IMasterSource>, IFtmMasterSourceSortedList
    {
        public FtmMasterSourceSortedList(IEnumerable<IMasterSource> sources)
            : base(() => sources.OrderBy(s => s.Title, StringComparer.CurrentCultureIgnoreCase), s => s.ID)
        {
        }
    }

    /// <summary>
    /// Keeps two lists: _all, the full sorted snapshot, and Items, the visible part left after the
    /// filter. Field initializers run before the base constructor, so _filter already exists and
    /// FilterMode is already Exclusive when the first Load happens. The constructor then points
    /// _all at that first load, taken before any filter was set.
    /// </summary>
    public class FtmMediaSortedList : FtmSortedList<IMedia>, IFtmMediaSortedList, IFtmUpdatableSortedList<IMedia>
    {
        private List<IMedia> _all = new List<IMedia>();
        private List<int> _filter = new List<int>();

        /// <summary>
        /// When sort is false, the source's own order is kept.
        /// </summary>
        public FtmMediaSortedList(Func<IEnumerable<IMedia>> source, bool sort = true)
            : base(sort ? () => Sorted(source()) : source, m => m.ID)
        {
            _all = Items;
        }

        public FilterMode FilterMode { get; private set; } = FilterMode.Exclusive;
        /// <summary>
        /// Checks only the visible items, so a filter can hide every image.
        /// </summary>
        public bool HasImages => Items.Any(m => ImageUtils.IsImage(m.Filename));

        /// <summary>
        /// Orders by manual Order (0 for items that are not IOrdered), then by display text
        /// ignoring case, then by ID so that equal texts still get a fixed order. Example: Order 0
        /// "barn" id 4, Order 0 "Attic" id 9 and Order 1 "Cellar" id 2 sort as Attic, barn, Cellar.
        /// </summary>
        public static IEnumerable<IMedia> Sorted(IEnumerable<IMedia> media)
        {
            return media.OrderBy(m => (m as IOrdered)?.Order ?? 0).ThenBy(m => m.ToString(), StringComparer.CurrentCultureIgnoreCase).ThenBy(m => (int)m.ID);
        }

        public bool Contains(int id) => IndexOf(id) >= 0;

        /// <summary>
        /// Returns a copy, so a caller holding it is not affected when Update or a filter replaces
        /// Items.
        /// </summary>
        public IEnumerable<IMedia> ToEnumerable() => Items.ToList();

        // The list's automatic order: its sort without the manual positions.
        public IList<int> GetOrderedIDs() => Items.OrderBy(m => m.ToString(), StringComparer.CurrentCultureIgnoreCase).ThenBy(m => (int)m.ID).Select(m => (int)m.ID).ToList();

        /// <summary>
        /// Returns a copy of the filter ids; editing it does not change the filter until it is
        /// passed back through SetFilteredIds.
        /// </summary>
        public FilteredIds GetFilteredIds() => new FilteredIds(_filter);

        public int FindFirstIndex(string prefix) => FindFirst(prefix, true, m => m.ToString());

        /// <summary>
        /// Reloads the full list and stores it as _all before filtering, then reapplies the current
        /// filter so the filter survives the reload. Runs synchronously and returns an already
        /// completed task.
        /// </summary>
        public Task Update()
        {
            Load();
            _all = Items;
            ApplyFilter();
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null id list is taken as empty. The ids are copied, so the caller's list can change
        /// afterwards without effect.
        /// </summary>
        public Task SetFilteredIds(IList<int> ids, FilterMode mode)
        {
            _filter = ids?.ToList() ?? new List<int>();
            FilterMode = mode;
            ApplyFilter();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Keeps each item whose membership in the filter equals the inclusive flag, in _all's
        /// order. Inclusive mode with an empty filter falls back to exclusive, which removes
        /// nothing and shows all. Examples with items 1, 2, 3: Inclusive {2} shows 2; Exclusive {2}
        /// shows 1 and 3; Inclusive {} shows all three.
        /// </summary>
        private void ApplyFilter()
        {
            var inclusive = FilterMode == FilterMode.Inclusive && _filter.Count > 0;
            Items = _all.Where(m => _filter.Contains(m.ID) == inclusive).ToList();
        }
    }

    /// <summary>
    /// Orders the MediaList by Order alone. OrderBy is stable, so items with equal Order keep their
    /// positions in the list. Passing false stops the base class from sorting again by text.
    /// </summary>
    public class FtmMediaSortedFromList : FtmMediaSortedList
    {
        public FtmMediaSortedFromList(MediaList media)
            : base(() => media.Cast<IMedia>().OrderBy(m => (m as IOrdered)?.Order ?? 0).ToList(), false)
        {
        }
    }

    /// <summary>
    /// Two media are equal when they are the same reference or their file names match ignoring
    /// case. IDs are not compared, so two records of one file count as duplicates.
    /// </summary>
    public class MediaComparerNoID : IEqualityComparer<IMedia>
    {
        public bool Equals(IMedia x, IMedia y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && string.Equals(x.Filename, y.Filename, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Lower-cases the file name, treating null as empty, so names that differ only in case
        /// hash alike, as Equals requires.
        /// </summary>
        public int GetHashCode(IMedia media) => (media?.Filename ?? string.Empty).ToLowerInvariant().GetHashCode();
    }
}
