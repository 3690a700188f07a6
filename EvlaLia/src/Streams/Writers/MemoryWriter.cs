using System.IO;

namespace EvlaLia.Streams.Writers
{
    /// <summary>
    /// Writes into a growing memory buffer; capacity is only the starting size.
    /// </summary>
    public class MemoryWriter : Writer
    {
        private readonly MemoryStream Memory;

        public MemoryWriter(int capacity) : this(new MemoryStream(capacity))
        {
        }

        private MemoryWriter(MemoryStream memory) : base(memory)
        {
            Memory = memory;
        }

        /// <summary>
        /// A copy of everything written so far.
        /// </summary>
        public byte[] ToArray()
        {
            return Memory.ToArray();
        }
    }
}
