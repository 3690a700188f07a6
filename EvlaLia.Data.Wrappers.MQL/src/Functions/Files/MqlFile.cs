using System;
using System.IO;
using System.Text;

namespace EvlaLia.Data.Wrappers.MQL.Functions.Files
{
    /// <summary>
    /// One file a script opened with FileOpen. Text files are read and written character by
    /// character in the file's encoding, so the stream position always matches what was read:
    /// UTF-16 by default, single-byte Latin-1 with FILE_ANSI.
    /// </summary>
    public class MqlFile : IDisposable
    {
        public const int FILE_READ = 1;
        public const int FILE_WRITE = 2;
        public const int FILE_BIN = 4;
        public const int FILE_CSV = 8;
        public const int FILE_TXT = 16;
        public const int FILE_ANSI = 32;
        public const int FILE_REWRITE = 512;

        /// <summary>
        /// Scripts reach only the files below this folder, the program's own MQL files folder.
        /// </summary>
        public static string Folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).CombinePath("EvlaLia").CombinePath("MQL").CombinePath("Files"); // NO tr

        public readonly FileStream Stream;
        public readonly int Flags;
        public readonly char Delimiter;
        public readonly Encoding Encoding;

        /// <summary>
        /// True when the last text read stopped at the end of a line or of the file.
        /// </summary>
        public bool IsLineEnding;

        /// <summary>
        /// Writing alone truncates the file, reading alone needs an existing one, and both keep
        /// the content. A new or emptied UTF-16 text file starts with a byte order mark, which
        /// reading skips.
        /// </summary>
        public MqlFile(string path, int flags, char delimiter)
        {
            Flags = flags;
            Delimiter = delimiter;
            Encoding = (flags & FILE_ANSI) != 0 ? Encoding.GetEncoding(28591) : Encoding.Unicode;

            bool read = (flags & FILE_READ) != 0;
            bool write = (flags & FILE_WRITE) != 0;
            FileMode mode = write ? (read ? FileMode.OpenOrCreate : FileMode.Create) : FileMode.Open;
            FileAccess access = write ? (read ? FileAccess.ReadWrite : FileAccess.Write) : FileAccess.Read;
            Stream = new FileStream(path, mode, access, FileShare.ReadWrite);

            if (IsText && Encoding == Encoding.Unicode)
            {
                if (Stream.Length == 0 && write)
                    Stream.Write(new byte[] { 0xFF, 0xFE }, 0, 2);
                else if (read && Stream.Length >= 2 && Stream.ReadByte() == 0xFF && Stream.ReadByte() == 0xFE)
                    Stream.Position = 2;
                else
                    Stream.Position = 0;
            }
        }

        public bool IsText => (Flags & FILE_BIN) == 0;

        public bool IsEnding => Stream.Position >= Stream.Length;

        /// <summary>
        /// Reads up to the delimiter of a CSV file or the end of the line, leaving out carriage
        /// returns. A TXT file reads whole lines.
        /// </summary>
        public string ReadToken()
        {
            StringBuilder builder = new StringBuilder();
            IsLineEnding = false;
            while (true)
            {
                int c = ReadChar();
                if (c < 0 || c == '\n')
                {
                    IsLineEnding = true;
                    break;
                }
                if (c == '\r')
                    continue;
                if ((Flags & FILE_CSV) != 0 && c == Delimiter)
                    break;
                builder.Append((char)c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the number of bytes written.
        /// </summary>
        public int WriteText(string text)
        {
            byte[] bytes = Encoding.GetBytes(text ?? "");
            Stream.Write(bytes, 0, bytes.Length);
            return bytes.Length;
        }

        private int ReadChar()
        {
            int first = Stream.ReadByte();
            if (first < 0 || Encoding != Encoding.Unicode)
                return first;
            int second = Stream.ReadByte();
            if (second < 0)
                return -1;
            return first | (second << 8);
        }

        public BinaryReader Reader => new BinaryReader(Stream, Encoding, true);

        public BinaryWriter Writer => new BinaryWriter(Stream, Encoding, true);

        /// <summary>
        /// The full path of a script's file name, with '\' as the separator scripts use. A name
        /// that leads out of the folder gives null.
        /// </summary>
        public static string GetPath(string name)
        {
            if (!name.HasValue())
                return null;
            string folder = Path.GetFullPath(Folder.CreateDirectory());
            string path = Path.GetFullPath(Path.Combine(folder, name.Replace('\\', Path.DirectorySeparatorChar)));
            return path.StartsWith(folder) ? path : null;
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
