using System.IO;
using EvlaLia.Streams.Readers;

namespace EvlaLia.IO
{
    /// <summary>
    /// A Reader over a file opened for reading. Other processes may still write or delete the file
    /// while it is open.
    /// </summary>
    public class FileReader : Reader
    {
        public FileReader(string filePath, int bufferSize = 65536, FileOptions options = FileOptions.None)
            : base(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, 4096, options), bufferSize)
        {
        }
    }
}
