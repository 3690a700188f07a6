using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A set that enumerates its items in the order they were first added. Not thread-safe.
    /// </summary>
    public class OrderedSet<T> : IEnumerable<T>
    {
        private readonly List<T> List = new List<T>();
        private readonly HashSet<T> Set = new HashSet<T>();

        public OrderedSet()
        {
        }

        public OrderedSet(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        public int Count => List.Count;

        /// <summary>
        /// False when the item was already in the set; it then keeps its first position.
        /// </summary>
        public bool Add(T item)
        {
            if (!Set.Add(item))
                return false;
            List.Add(item);
            return true;
        }

        public IEnumerator<T> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
