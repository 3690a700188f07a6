using System;
using System.IO;
using EvlaLia.IO;

namespace EvlaLia.Streams.Writers
{
    /// <summary>
    /// Opens its file only on the first write, so a writer that is never used creates no file.
    /// With append, writing continues at the end of an existing file; otherwise the file is
    /// replaced.
    /// </summary>
    public class LazyStreamWriter : IDisposable
    {
        public readonly string FilePath;
        private readonly bool Append;
        private FileWriter _writer;

        public LazyStreamWriter(string filePath, bool append)
        {
            FilePath = filePath;
            Append = append;
        }

        /// <summary>
        /// Opens the file when first read.
        /// </summary>
        public Writer Writer
        {
            get
            {
                lock (this) return _writer ?? (_writer = new FileWriter(FilePath, Append));
            }
        }

        /// <summary>
        /// Before the file is opened this is where the first write will land: the current length
        /// of the file when appending, otherwise 0.
        /// </summary>
        public long Position
        {
            get
            {
                lock (this)
                {
                    if (_writer != null) return _writer.Position;
                    return Append && File.Exists(FilePath) ? new FileInfo(FilePath).Length : 0;
                }
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            Writer.Write(buffer, offset, count);
        }

        /// <summary>
        /// Closes the file if it was opened.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (_writer != null) _writer.Dispose();
                _writer = null;
            }
        }
    }
}
