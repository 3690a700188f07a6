using System.IO;

namespace EvlaLia.Streams
{
    /// <summary>
    /// A growable in-memory stream that stays usable after Dispose, so a Reader opened over it can
    /// be disposed while the data is kept. The array given to the constructor is copied.
    /// </summary>
    public class ArrayStream : MemoryStream
    {
        public ArrayStream(byte[] data = null)
        {
            if (data != null)
            {
                Write(data, 0, data.Length);
                Position = 0;
            }
        }

        /// <summary>
        /// Appends at the end, wherever Position was, and leaves Position at the new end.
        /// </summary>
        public void WriteBytes(byte[] bytes)
        {
            Position = Length;
            Write(bytes, 0, bytes.Length);
        }

        protected override void Dispose(bool disposing)
        {
            // The base would close the stream; the data stays available instead.
        }
    }
}
