using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A list whose members lock it, so several threads may use it at once. Enumeration walks a
    /// copy taken when it starts, so the list may change while it is enumerated.
    /// </summary>
    public class ThreadSafeList<T> : IEnumerable<T>
    {
        private readonly List<T> List = new List<T>();

        public int Count
        {
            get { lock (List) return List.Count; }
        }

        public T this[int index]
        {
            get { lock (List) return List[index]; }
            set { lock (List) List[index] = value; }
        }

        public void Add(T item)
        {
            lock (List) List.Add(item);
        }

        public bool Remove(T item)
        {
            lock (List) return List.Remove(item);
        }

        public void RemoveAt(int index)
        {
            lock (List) List.RemoveAt(index);
        }

        public void Clear()
        {
            lock (List) List.Clear();
        }

        public int IndexOf(T item)
        {
            lock (List) return List.IndexOf(item);
        }

        public bool Contains(T item)
        {
            lock (List) return List.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] items;
            lock (List) items = List.ToArray();
            return ((IEnumerable<T>)items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
