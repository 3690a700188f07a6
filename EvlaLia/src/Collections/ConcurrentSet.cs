using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A set that any thread may change while others enumerate it. Enumeration sees a snapshot.
    /// </summary>
    public class ConcurrentSet<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, byte> Items = new ConcurrentDictionary<T, byte>();

        /// <summary>
        /// False when the item was already in the set.
        /// </summary>
        public bool Add(T item)
        {
            return Items.TryAdd(item, 0);
        }

        public bool Remove(T item)
        {
            byte unused;
            return Items.TryRemove(item, out unused);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
