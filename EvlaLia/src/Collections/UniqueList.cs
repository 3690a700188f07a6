using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A list in the order items were added, in which each item appears once: adding an item the
    /// list already holds changes nothing. Not thread-safe.
    /// </summary>
    public class UniqueList<T> : IEnumerable<T>
    {
        private readonly List<T> List = new List<T>();
        private readonly HashSet<T> Set = new HashSet<T>();

        public int Count => List.Count;

        public T this[int index] => List[index];

        /// <summary>
        /// False when the item was already in the list.
        /// </summary>
        public bool Add(T item)
        {
            if (!Set.Add(item))
                return false;
            List.Add(item);
            return true;
        }

        public void Clear()
        {
            List.Clear();
            Set.Clear();
        }

        public IEnumerator<T> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
