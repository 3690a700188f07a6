/*
 * Keeps a newest-first window of at most Size items. AddLeft(T) grows Items by one until Size is
 * reached and then shifts items right, so the oldest one falls off. AddLeft(T[]) replaces the
 * window with the given array.
 */
using System;

namespace EvlaLia.Collections
{
    public class ArrayFrame<T>
    {
        public readonly int Size;

        public T[] Items = new T[0];

        public ArrayFrame(int size)
        {
            Size = size;
        }

        public int Count
        {
            get { return Items.Length; }
        }

        public T LastLeft
        {
            get { return Items.Length == 0 ? default(T) : Items[0]; }
            set
            {
                if (Items.Length != 0) Items[0] = value;
            }
        }

        public void AddLeft(T[] values)
        {
            Items = values;
        }

        public void AddLeft(T value)
        {
            if (Items.Length < Size) Array.Resize(ref Items, Items.Length + 1);
            // Array.Copy handles the overlap. With Size 3 and Items [v,a,b], adding w skips the
            // resize, shifts to [v,v,a], then writes w to get [w,v,a].
            Array.Copy(Items, 0, Items, 1, Items.Length - 1);
            Items[0] = value;
        }
    }
}
