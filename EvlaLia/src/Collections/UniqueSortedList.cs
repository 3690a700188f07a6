using System;
using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A list kept in ascending order by CompareTo, with at most one item per order position:
    /// adding an item that compares equal to one already held changes nothing. Not thread-safe.
    /// </summary>
    public class UniqueSortedList<T> : IEnumerable<T> where T : IComparable<T>
    {
        private readonly List<T> List = new List<T>();

        public int Count => List.Count;

        public T this[int index] => List[index];

        /// <summary>
        /// False when an equal item was already in the list.
        /// </summary>
        public bool Add(T item)
        {
            var index = List.BinarySearch(item);
            if (index >= 0)
                return false;
            List.Insert(~index, item);
            return true;
        }

        /// <summary>
        /// The index of the item that compares equal to item, or -1 when there is none.
        /// </summary>
        public int IndexOf(T item)
        {
            var index = List.BinarySearch(item);
            return index >= 0 ? index : -1;
        }

        public IEnumerator<T> GetEnumerator() => List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
