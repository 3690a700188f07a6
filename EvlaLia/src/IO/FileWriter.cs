using System.IO;
using EvlaLia.Streams.Writers;

namespace EvlaLia.IO
{
    /// <summary>
    /// A Writer over a file. Without append the file is created or emptied; with append writing
    /// continues at its end, and Position starts at the file's length.
    /// </summary>
    public class FileWriter : Writer
    {
        public FileWriter(string filePath, bool append = false, int bufferSize = 65536, FileOptions options = FileOptions.None)
            : base(new FileStream(filePath, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read, bufferSize, options))
        {
        }
    }
}
