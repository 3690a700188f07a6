using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A list kept in ascending order by the default comparer. An added item goes after the items
    /// equal to it.
    /// </summary>
    public class SortedList<T> : IEnumerable<T>
    {
        private readonly List<T> Items = new List<T>();
        private readonly IComparer<T> Comparer = Comparer<T>.Default;

        public SortedList()
        {
        }

        public SortedList(IEnumerable<T> items)
        {
            foreach (var item in items) Add(item);
        }

        public int Count => Items.Count;

        public T this[int index] => Items[index];

        public void Add(T item)
        {
            // Binary search for the first item greater than the new one.
            int min = 0, max = Items.Count;
            while (min < max)
            {
                var middle = (min + max) / 2;
                if (Comparer.Compare(Items[middle], item) <= 0) min = middle + 1;
                else max = middle;
            }
            Items.Insert(min, item);
        }

        /// <summary>
        /// Removes this very item (by Equals), not just one that compares equal.
        /// </summary>
        public bool Remove(T item)
        {
            return Items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

        /// <summary>
        /// Index of an item that compares equal, or a negative number when there is none.
        /// </summary>
        public int IndexOf(T item)
        {
            return Items.BinarySearch(item, Comparer);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
