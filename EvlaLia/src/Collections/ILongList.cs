using System.Collections.Generic;

namespace EvlaLia.Collections {
    /// <summary>
    /// Count is an int, so lists beyond Int32.MaxValue elements report their size through
    /// LongCount.
    /// </summary>
    public interface ILongList<T> : IList<T> {
        /// <summary>
        /// Similar to Count, but returns a System.Int64 instead,
        /// to properly account for more than Int32.MaxValue elements.
        /// </summary>
        long LongCount { get; }
    }
}
