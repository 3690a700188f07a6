using System;
using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// Keeps the last MaxCount items: once full, each Enqueue drops the oldest. Index 0 is the
    /// oldest item and Count - 1 the newest, and enumeration runs from oldest to newest.
    /// </summary>
    public class FixedSizeQueue<T> : IEnumerable<T>
    {
        public readonly int MaxCount;
        private readonly T[] Items;
        /// <summary>
        /// Position of the oldest item in the ring.
        /// </summary>
        private int Start;

        public FixedSizeQueue(int maxCount)
        {
            if (maxCount < 1) throw new ArgumentOutOfRangeException(nameof(maxCount));
            MaxCount = maxCount;
            Items = new T[maxCount];
        }

        public int Count { get; private set; }

        public void Enqueue(T item)
        {
            if (Count < MaxCount)
            {
                Items[(Start + Count) % MaxCount] = item;
                Count++;
            }
            else
            {
                // The newest item takes the oldest one's slot.
                Items[Start] = item;
                Start = (Start + 1) % MaxCount;
            }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
                return Items[(Start + index) % MaxCount];
            }
        }

        /// <summary>
        /// The newest item.
        /// </summary>
        public T Recent => this[Count - 1];

        /// <summary>
        /// The item the next Enqueue drops once the queue is full.
        /// </summary>
        public T Oldest => this[0];

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
