namespace EvlaLia.Streams.Readers
{
    /// <summary>
    /// Reads a byte array without copying it. A null array throws ArgumentNullException.
    /// </summary>
    public class MemoryReader : Reader
    {
        public MemoryReader(byte[] data) : base(data)
        {
        }
    }
}
