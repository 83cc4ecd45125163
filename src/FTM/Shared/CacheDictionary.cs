/*
 * A size-limited dictionary that drops the least recently used entry. A map from each key to its
 * node in a linked list keeps entries ordered most recent first. Setting or reading a key moves it
 * to the front, and entries beyond the capacity are cut from the back. Enumeration, CopyTo and
 * Values follow recency order, while Keys follows the map.
 */
using System.Collections;
using System.Collections.Generic;

namespace FTM.Shared
{
    public class CacheDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly int _capacity;
        private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> _map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
        private readonly LinkedList<KeyValuePair<TKey, TValue>> _order = new LinkedList<KeyValuePair<TKey, TValue>>();

        public CacheDictionary(int capacity)
        {
            _capacity = capacity;
        }

        public TValue this[TKey key]
        {
            // Goes through TryGetValue, so a read also refreshes recency. A missing key throws.
            get => TryGetValue(key, out var value) ? value : throw new KeyNotFoundException();
            set
            {
                // The old node is removed first so each key has one node. With capacity 2, setting
                // A then B then C evicts A. Reading A before setting C evicts B instead.
                Remove(key);
                _map[key] = _order.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
                // With capacity 0, each newly set entry is dropped at once.
                while (_map.Count > _capacity)
                {
                    _map.Remove(_order.Last.Value.Key);
                    _order.RemoveLast();
                }
            }
        }

        public ICollection<TKey> Keys => _map.Keys;
        public ICollection<TValue> Values => new List<TValue>(System.Linq.Enumerable.Select(_order, p => p.Value));
        public int Count => _map.Count;
        public bool IsReadOnly => false;

        /// <summary>
        /// Throws for an existing key, unlike the indexer, which replaces the value.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if (_map.ContainsKey(key))
            {
                throw new System.ArgumentException("An item with the same key has already been added.");
            }
            this[key] = value;
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public void Clear()
        {
            _map.Clear();
            _order.Clear();
        }

        /// <summary>
        /// Uses TryGetValue, so checking a pair also moves its key to the front.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item) => TryGetValue(item.Key, out var v) && EqualityComparer<TValue>.Default.Equals(v, item.Value);

        public bool ContainsKey(TKey key) => _map.ContainsKey(key);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => _order.CopyTo(array, arrayIndex);

        public bool Remove(TKey key)
        {
            if (!_map.TryGetValue(key, out var node))
            {
                return false;
            }
            _order.Remove(node);
            return _map.Remove(key);
        }

        /// <summary>
        /// Removes the key only when the stored value equals the pair's value.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_map.TryGetValue(key, out var node))
            {
                _order.Remove(node);
                _order.AddFirst(node);
                value = node.Value.Value;
                return true;
            }
            value = default(TValue);
            return false;
        }

        /// <summary>
        /// Enumerates most recent first and does not change recency.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _order.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
