using System.Collections;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A ProgressEnumerator that is also the sequence it reports on.
    /// </summary>
    public abstract class ProgressEnumerator<T> : ProgressEnumerator, IEnumerable<T>
    {
        public abstract IEnumerator<T> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
