/*
 * An ordered list of media that drops null items. When it is built with a comparer, it also drops
 * items equal to one already present. The parameterless constructor leaves the comparer null, so
 * duplicates are kept.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FTM.Shared
{
    public class MediaList : IEnumerable<IMedia>
    {
        private readonly List<IMedia> _items = new List<IMedia>();
        private readonly IEqualityComparer<IMedia> _comparer;

        public MediaList()
        {
        }

        public MediaList(IEnumerable<IMedia> media, IEqualityComparer<IMedia> comparer)
        {
            _comparer = comparer;
            AddRange(media);
        }

        public int Count => _items.Count;

        public IMedia this[int index] => _items[index];

        public virtual void Add(IMedia media)
        {
            // The duplicate check scans the whole list, so adding n items costs on the order of n²
            // comparisons.
            if (media != null && (_comparer == null || !_items.Contains(media, _comparer)))
            {
                _items.Add(media);
            }
        }

        public virtual void AddRange(IEnumerable<IMedia> media)
        {
            // A null source adds nothing instead of throwing.
            foreach (var m in media ?? Enumerable.Empty<IMedia>())
            {
                Add(m);
            }
        }

        public IEnumerator<IMedia> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
