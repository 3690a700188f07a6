/*
 * An IDictionary over a plain Dictionary in which every member locks that inner dictionary. It
 * never evicts single entries; it empties itself completely, either when a write finds more than
 * MaxSize entries or when MemoryManager raises NeedMoreMemory. Enumeration, Keys and Values return
 * copies taken under the lock, so callers iterate without holding it.
 */
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Misc;

namespace EvlaLia.Collections
{
    public class CacheDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> Cache = new Dictionary<TKey, TValue>();

        private readonly int MaxSize;

        public CacheDictionary(int maxSize = 10000)
        {
            MaxSize = maxSize;
            // A static event holds the handler, and through it this instance, for as long as the
            // subscription lasts.
            MemoryManager.NeedMoreMemory += OnNeedMoreMemory;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // ToList copies the pairs while the lock is held; the returned enumerator walks that
            // copy.
            lock (Cache) return Cache.ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this[item.Key] = item.Value;
        }

        public void Clear()
        {
            lock (Cache) Cache.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Only the key is compared and the pair's value is ignored; Remove(pair) below works
            // the same way.
            lock (Cache) return Cache.ContainsKey(item.Key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // The array needs room for Count items starting at arrayIndex, or the write throws
            // IndexOutOfRangeException.
            lock (Cache) foreach (var c in Cache) array[arrayIndex++] = c;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (Cache) return Cache.Remove(item.Key);
        }

        public int Count
        {
            get
            {
                lock (Cache) return Cache.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool ContainsKey(TKey key)
        {
            lock (Cache) return Cache.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            this[key] = value;
        }

        public bool Remove(TKey key)
        {
            lock (Cache) return Cache.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (Cache) return Cache.TryGetValue(key, out value);
        }

        public TValue this[TKey key]
        {
            get { lock (Cache) return Cache.GetValue(key); }
            set
            {
                lock (Cache)
                {
                    // The check runs before inserting. With MaxSize 10000, a dictionary that holds
                    // 10001 entries is emptied on the next write and then holds only the new key,
                    // so it never holds more than MaxSize + 1 entries.
                    if (Cache.Count > MaxSize) Cache.Clear();
                    Cache[key] = value;
                }
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                lock (Cache)
                {
                    return Cache.Keys.ToArray();
                }
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                lock (Cache)
                {
                    return Cache.Values.ToArray();
                }
            }
        }

        private void OnNeedMoreMemory(object sender, System.EventArgs eventArgs)
        {
            lock (Cache)
            Cache.Clear();
        }
    }
}
