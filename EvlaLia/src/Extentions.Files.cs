using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;

namespace EvlaLia
{
    /// <summary>
    /// Path strings: files, directories and the packing of a directory into one byte array. Text
    /// is read and written as UTF-8. The read methods give a default value for a missing file
    /// instead of throwing.
    /// </summary>
    public static partial class Extentions
    {
        const int DefaultBufferSize = 64 * 1024;

        #region Paths

        public static string CombinePath(this string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        /// <summary>
        /// Creates the directory if needed and returns the same path, so it can be chained.
        /// </summary>
        public static string CreateDirectory(this string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Creates the directory the file will be in and returns the file path.
        /// </summary>
        public static string CreatePath(this string filePath)
        {
            Path.GetDirectoryName(Path.GetFullPath(filePath)).CreateDirectory();
            return filePath;
        }

        /// <summary>
        /// The extension with its dot, e.g. ".txt"; "" when there is none.
        /// </summary>
        public static string FileExtention(this string path)
        {
            return Path.GetExtension(path);
        }

        public static string ReplaceExtention(this string path, string extention)
        {
            return Path.ChangeExtension(path, extention);
        }

        public static string FileName(this string path)
        {
            return Path.GetFileName(path);
        }

        public static string GetFileName(this string path)
        {
            return Path.GetFileName(path);
        }

        public static string FileNameWithoutExtention(this string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public static string GetFileNameWithoutExtension(this string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Replaces the characters a file name can't hold with '_'.
        /// </summary>
        public static string ToSafeFileName(this string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        #endregion

        #region Files

        public static bool FileExists(this string filePath)
        {
            return File.Exists(filePath);
        }

        public static long FileSize(this string filePath)
        {
            return new FileInfo(filePath).Length;
        }

        /// <summary>
        /// Deletes the file if it exists. With throwOnError false a failure is ignored.
        /// </summary>
        public static void DeleteFile(this string filePath, bool throwOnError = true)
        {
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch
            {
                if (throwOnError)
                    throw;
            }
        }

        public static void CopyFile(this string filePath, string newFilePath, bool overwrite)
        {
            File.Copy(filePath, newFilePath, overwrite);
        }

        /// <summary>
        /// Moves the file, replacing a file already at newFilePath.
        /// </summary>
        public static void MoveFile(this string filePath, string newFilePath)
        {
            newFilePath.DeleteFile();
            File.Move(filePath, newFilePath);
        }

        /// <summary>
        /// The Reader does the buffering, so the file stream keeps its small default buffer.
        /// </summary>
        public static Reader OpenRead(this string filePath, int bufferSize = DefaultBufferSize)
        {
            return new Reader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read), bufferSize);
        }

        public static Reader OpenRead(this string filePath, FileOptions options)
        {
            return new Reader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, options), DefaultBufferSize);
        }

        /// <summary>
        /// Creates or overwrites the file. The Writer writes straight through, so bufferSize is the
        /// file stream's buffer.
        /// </summary>
        public static Writer CreateFile(this string filePath, int bufferSize = DefaultBufferSize)
        {
            return new Writer(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read, bufferSize));
        }

        public static Writer CreateFile(this string filePath, FileOptions options)
        {
            return new Writer(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read, DefaultBufferSize, options));
        }

        public static byte[] ReadAllBytes(this string filePath, byte[] defaultValue = null)
        {
            return File.Exists(filePath) ? File.ReadAllBytes(filePath) : defaultValue;
        }

        public static void WriteAllBytes(this string filePath, byte[] bytes)
        {
            File.WriteAllBytes(filePath, bytes);
        }

        public static void AppendAllBytes(this string filePath, byte[] bytes)
        {
            using (var stream = new FileStream(filePath, FileMode.Append, FileAccess.Write))
                stream.Write(bytes, 0, bytes.Length);
        }

        public static string ReadAllText(this string filePath, string defaultValue = null)
        {
            return File.Exists(filePath) ? File.ReadAllText(filePath, Encoding.UTF8) : defaultValue;
        }

        public static void WriteAllText(this string filePath, string text)
        {
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Writes a temporary file beside it first and then swaps it in, so the file holds either
        /// the old or the new text even if writing fails.
        /// </summary>
        public static void ReplaceAllText(this string filePath, string text)
        {
            var tempFilePath = filePath + ".tmp";
            File.WriteAllText(tempFilePath, text);
            if (File.Exists(filePath))
                File.Replace(tempFilePath, filePath, null);
            else
                File.Move(tempFilePath, filePath);
        }

        public static void AppendAllText(this string filePath, string text)
        {
            File.AppendAllText(filePath, text);
        }

        public static string[] ReadAllLines(this string filePath)
        {
            return File.ReadAllLines(filePath, Encoding.UTF8);
        }

        public static void WriteAllLines(this string filePath, IEnumerable<string> lines)
        {
            File.WriteAllLines(filePath, lines);
        }

        #endregion

        #region Directories

        public static bool DirectoryExists(this string folder)
        {
            return Directory.Exists(folder);
        }

        /// <summary>
        /// True when the directory is missing or holds no file, in it or below it.
        /// </summary>
        public static bool IsDirectoryEmpty(this string folder)
        {
            return !Directory.Exists(folder) || !Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Any();
        }

        /// <summary>
        /// Deletes the directory and everything in it, if it exists. With throwOnError false a
        /// failure is ignored.
        /// </summary>
        public static void DeleteDirectory(this string folder, bool throwOnError = true)
        {
            try
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
            catch
            {
                if (throwOnError)
                    throw;
            }
        }

        /// <summary>
        /// Deletes the files directly in the directory; subdirectories stay. A missing directory
        /// is left alone.
        /// </summary>
        public static void DeleteFilesInDirectory(this string folder)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (var file in Directory.GetFiles(folder))
                File.Delete(file);
        }

        /// <summary>
        /// Total bytes of the files in the directory and below; 0 for a missing directory.
        /// </summary>
        public static long DirectorySize(this string folder)
        {
            if (!Directory.Exists(folder))
                return 0;
            return new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories).Sum(x => x.Length);
        }

        /// <summary>
        /// The relative paths of all files below the folder, '/'-separated, in ordinal order.
        /// </summary>
        private static string[] RelativeFilePaths(string folder)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(x => x.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/'))
                .OrderBy(x => x, StringComparer.Ordinal)
                .ToArray();
        }

        public static void CopyDirectory(this string folder, string newFolder, bool overwrite)
        {
            foreach (var relativePath in RelativeFilePaths(folder))
                folder.CombinePath(relativePath).CopyFile(newFolder.CombinePath(relativePath).CreatePath(), overwrite);
            newFolder.CreateDirectory();
        }

        /// <summary>
        /// Whether newFolder's drive has room for the directory. Within one drive nothing is
        /// copied, so the answer is yes.
        /// </summary>
        public static bool CanMoveDirectory(this string folder, string newFolder)
        {
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(newFolder)));
            if (string.Equals(drive.Name, Path.GetPathRoot(Path.GetFullPath(folder)), StringComparison.OrdinalIgnoreCase))
                return true;
            return drive.AvailableFreeSpace > folder.DirectorySize();
        }

        /// <summary>
        /// Moves the files one by one, reporting each file's size to moved, then deletes the old
        /// directory.
        /// </summary>
        public static void MoveDirectory(this string folder, string newFolder, Action<long> moved = null)
        {
            foreach (var relativePath in RelativeFilePaths(folder))
            {
                var filePath = folder.CombinePath(relativePath);
                var size = filePath.FileSize();
                filePath.MoveFile(newFolder.CombinePath(relativePath).CreatePath());
                moved?.Invoke(size);
            }
            newFolder.CreateDirectory();
            folder.DeleteDirectory();
        }

        /// <summary>
        /// All files below the folder in one array: the file count, then for each file its
        /// '/'-separated relative path, length and bytes. Files are in ordinal path order and no
        /// dates are stored, so equal contents give equal bytes (and an equal Md5). A missing
        /// folder packs as empty.
        /// </summary>
        public static byte[] PackDirectory(this string folder)
        {
            var files = Directory.Exists(folder) ? RelativeFilePaths(folder) : new string[0];
            using (var memory = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memory, Encoding.UTF8))
                {
                    writer.Write(files.Length);
                    foreach (var relativePath in files)
                    {
                        var bytes = File.ReadAllBytes(folder.CombinePath(relativePath));
                        writer.Write(relativePath);
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                    }
                }
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Writes the files of a PackDirectory array into the folder, creating subdirectories and
        /// replacing files of the same name.
        /// </summary>
        public static void UnpackDirectory(this string folder, byte[] packed)
        {
            folder.CreateDirectory();
            using (var reader = new BinaryReader(new MemoryStream(packed), Encoding.UTF8))
            {
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    var relativePath = reader.ReadString();
                    var bytes = reader.ReadBytes(reader.ReadInt32());
                    folder.CombinePath(relativePath.Replace('/', Path.DirectorySeparatorChar)).CreatePath().WriteAllBytes(bytes);
                }
            }
        }

        #endregion
    }
}
