/*
 * Gives a script file and folder access rooted in MqlFile.Folder. Open files are kept in Files and
 * name searches in FileSearches. Both take their handles from the single LastFileHandle counter,
 * so a number names at most one of them. Names go through MqlFile.GetPath, and each caller here
 * treats a null path as failure. Text functions read and write delimited tokens through MqlFile.
 * Binary functions wrap the stream in a fresh BinaryReader or BinaryWriter for each call. An
 * unknown handle makes most functions return 0, false or "" instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvlaLia.Data.Wrappers.MQL.Functions.Files;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// Open files and file searches of this script by handle. Handles count up from 1, so 0 and
        /// -1 never name a file.
        /// </summary>
        private readonly Dictionary<int, MqlFile> Files = new Dictionary<int, MqlFile>();
        /// <summary>
        /// Keyed by the long handle that FileFindFirst returns. Each enumerator already stands on
        /// the name last handed to the script.
        /// </summary>
        private readonly Dictionary<long, IEnumerator<string>> FileSearches = new Dictionary<long, IEnumerator<string>>();
        /// <summary>
        /// The last handle given out. It starts at 0, so the first handle is 1. It only grows, and
        /// closed handles are not reused.
        /// </summary>
        private int LastFileHandle;

        /// <summary>
        /// File names are relative to MqlFile.Folder. Returns -1 when the name leaves the folder
        /// or the file can't be opened, for example a missing file opened for reading only.
        /// </summary>
        public override int FileOpen(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string name = parameters.Next("");
            // Flags default to FILE_READ and the delimiter to a tab when the script leaves them
            // out.
            int flags = parameters.Next(MqlFile.FILE_READ);
            object delimiter = parameters.Next<object>('\t');
            string path = MqlFile.GetPath(name);
            // A name that GetPath rejects is refused before anything on disk is touched.
            if (path == null)
                return -1;

            // The delimiter may come as a character, its code or a one-character text.
            string text = delimiter.FromMqlType() as string;
            // An empty text gives '\0', which FileWrite treats as no delimiter. A number is taken
            // as a character code, so 44 gives ','.
            char separator = text != null ? text.FirstOrDefault() : Convert.ToChar(Convert.ToInt32(delimiter));
            try
            {
                // The folder is created before opening, so a new file in a new subfolder works. A
                // read-only open of a missing file still fails, but the folder stays behind.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The counter is raised before MqlFile is built. If the constructor throws, that
                // handle number is skipped.
                Files[++LastFileHandle] = new MqlFile(path, flags, separator);
                return LastFileHandle;
            }
            catch (IOException)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // a missing file ends here too. Other exception types reach the caller.
                return -1;
            }
            catch (UnauthorizedAccessException)
            {
                return -1;
            }
        }

        /// <summary>
        /// The terminal's history folder doesn't exist here.
        /// </summary>
        [NotImplemented]
        public override int FileOpenHistory(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override int FileClose(params object[] p)
        {
            MqlFile file = GetFile(p);
            if (file != null)
            {
                file.Dispose();
                // The handle is read a second time from the same first argument to remove the
                // entry. The result is 0 whether or not the handle was open.
                Files.Remove(Parameters(p).Next(0));
            }
            return 0;
        }

        public override int FileFlush(params object[] p)
        {
            MqlFile file = GetFile(p);
            // Pushes the stream's buffered bytes to disk. An unknown handle is ignored.
            if (file != null)
                file.Stream.Flush();
            return 0;
        }

        public override bool FileIsExist(params object[] p)
        {
            string path = MqlFile.GetPath(Parameters(p).Next(""));
            return path != null && File.Exists(path);
        }

        public override bool FileDelete(params object[] p)
        {
            string path = MqlFile.GetPath(Parameters(p).Next(""));
            if (path == null || !File.Exists(path))
                return false;
            // True is returned once File.Delete comes back without throwing. An exception from the
            // delete reaches the caller.
            File.Delete(path);
            return true;
        }

        /// <summary>
        /// Arguments are source name, common flag, target name and flags. An existing target is
        /// replaced only with FILE_REWRITE.
        /// </summary>
        public override bool FileCopy(params object[] p)
        {
            return CopyOrMove(p, false);
        }

        public override bool FileMove(params object[] p)
        {
            return CopyOrMove(p, true);
        }

        private bool CopyOrMove(object[] p, bool move)
        {
            FunctionParameters parameters = Parameters(p);
            string source = MqlFile.GetPath(parameters.Next(""));
            // The common flag is read and dropped, so source and target both resolve under
            // MqlFile.Folder.
            parameters.Next(0);
            string target = MqlFile.GetPath(parameters.Next(""));
            int flags = parameters.Next(0);
            if (source == null || target == null || !File.Exists(source))
                return false;
            if (File.Exists(target))
            {
                if ((flags & MqlFile.FILE_REWRITE) == 0)
                    return false;
                // The existing target is removed first because File.Move and File.Copy without
                // overwrite both throw when the target exists.
                File.Delete(target);
            }
            // The target's folder is created so a copy or move into a new subfolder succeeds.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (move)
                File.Move(source, target);
            else
                File.Copy(source, target);
            return true;
        }

        /// <summary>
        /// The filter is a name pattern such as "*.csv" or "Data\*". The first name found is
        /// written back into slot 1 of the arguments, as ChartXYToTimePrice returns its results;
        /// folders end with '\'. Returns -1 when nothing matches.
        /// </summary>
        public override long FileFindFirst(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            string filter = parameters.Next("*");
            // The filter is resolved like a file name. Its folder part must exist, and its last
            // part is the search pattern.
            string path = MqlFile.GetPath(filter);
            if (path == null || !Directory.Exists(Path.GetDirectoryName(path)))
                return -1;

            string folder = Path.GetDirectoryName(path);
            // Folders, marked with a trailing '\', are merged with files and sorted by name.
            // ToList takes a snapshot, so later changes to the folder don't change the search.
            // "Data\*" over folder "a" and file "b.csv" gives "a\" then "b.csv".
            IEnumerator<string> search = Directory.GetDirectories(folder, Path.GetFileName(path)).Select(x => Path.GetFileName(x) + "\\")
                .Concat(Directory.GetFiles(folder, Path.GetFileName(path)).Select(Path.GetFileName))
                .OrderBy(x => x).ToList().GetEnumerator();
            // An empty match returns -1 before a handle is taken, so there is nothing to close.
            if (!search.MoveNext())
                return -1;

            FileSearches[++LastFileHandle] = search;
            // The name is written only when the caller passed a slot for it. This works because p
            // is the caller's own array.
            if (p.Length > 1)
                p[1] = search.Current;
            return LastFileHandle;
        }

        public override bool FileFindNext(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long handle = parameters.Next(0L);
            // An unknown or already closed handle gives false, like a search that has run out.
            IEnumerator<string> search = FileSearches.GetValue(handle, null);
            if (search == null || !search.MoveNext())
                return false;
            if (p.Length > 1)
                p[1] = search.Current;
            return true;
        }

        public override int FileFindClose(params object[] p)
        {
            // Removing a handle that isn't there does nothing, so closing twice is harmless.
            FileSearches.Remove(Parameters(p).Next(0L));
            return 0;
        }

        /// <summary>
        /// The first argument is an open handle or a file name. Times are script datetimes.
        /// </summary>
        public override long FileGetInteger(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            object first = parameters.Next<object>(null);
            ENUM_FILE_PROPERTY_INTEGER property = parameters.Next(ENUM_FILE_PROPERTY_INTEGER.FILE_EXISTS);
            // Only an int first argument is looked up as a handle. A text argument is taken as a
            // file name.
            MqlFile file = first is int ? Files.GetValue((int)first, null) : null;
            // For an open file, its stream's own path is used, so the properties describe that
            // file.
            string path = file != null ? file.Stream.Name : MqlFile.GetPath(first.FromMqlType() as string);
            if (path == null || !File.Exists(path))
                return 0;

            FileInfo info = new FileInfo(path);
            switch (property)
            {
                case ENUM_FILE_PROPERTY_INTEGER.FILE_EXISTS:
                    return 1;
                case ENUM_FILE_PROPERTY_INTEGER.FILE_CREATE_DATE:
                    return info.CreationTime.ToMqlDateTime();
                case ENUM_FILE_PROPERTY_INTEGER.FILE_MODIFY_DATE:
                    return info.LastWriteTime.ToMqlDateTime();
                case ENUM_FILE_PROPERTY_INTEGER.FILE_ACCESS_DATE:
                    return info.LastAccessTime.ToMqlDateTime();
                case ENUM_FILE_PROPERTY_INTEGER.FILE_SIZE:
                    // For an open file, the size comes from its stream rather than from FileInfo.
                    return file != null ? file.Stream.Length : info.Length;
            }

            // The remaining properties need an open handle.
            if (file == null)
                return 0;
            switch (property)
            {
                case ENUM_FILE_PROPERTY_INTEGER.FILE_POSITION:
                    return file.Stream.Position;
                case ENUM_FILE_PROPERTY_INTEGER.FILE_END:
                    return file.IsEnding ? 1 : 0;
                case ENUM_FILE_PROPERTY_INTEGER.FILE_LINE_END:
                    return file.IsLineEnding ? 1 : 0;
            }
            // Any property not handled above gives 0.
            return 0;
        }

        public override bool FileIsEnding(params object[] p)
        {
            MqlFile file = GetFile(p);
            // A missing handle counts as being at the end, so a read loop on a bad handle stops at
            // once.
            return file == null || file.IsEnding;
        }

        public override bool FileIsLineEnding(params object[] p)
        {
            MqlFile file = GetFile(p);
            return file == null || file.IsLineEnding;
        }

        public override bool FileSeek(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            long offset = parameters.Next(0L);
            ENUM_FILE_POSITION origin = parameters.Next(ENUM_FILE_POSITION.SEEK_SET);
            if (file == null)
                return false;
            // SEEK_CUR and SEEK_END map to their .NET origins. Any other value seeks from the
            // beginning.
            file.Stream.Seek(offset, origin == ENUM_FILE_POSITION.SEEK_CUR ? SeekOrigin.Current : origin == ENUM_FILE_POSITION.SEEK_END ? SeekOrigin.End : SeekOrigin.Begin);
            return true;
        }

        public override ulong FileSize(params object[] p)
        {
            MqlFile file = GetFile(p);
            // The stream's length is cast to ulong; a missing handle gives 0.
            return file == null ? 0 : (ulong)file.Stream.Length;
        }

        public override ulong FileTell(params object[] p)
        {
            MqlFile file = GetFile(p);
            return file == null ? 0 : (ulong)file.Stream.Position;
        }

        // Text files.

        /// <summary>
        /// Writes the values after the handle separated by the file's delimiter and ends the line
        /// with "\r\n". Returns the number of bytes written.
        /// </summary>
        public override uint FileWrite(params object[] p)
        {
            MqlFile file = GetFile(p);
            if (file == null)
                return 0;
            // The values come from the arguments after the handle. Doubles go through
            // Format.ToInvariantString, bools become lowercase "true" or "false", and null becomes
            // "".
            var values = p.Skip(1).Select(x => x.FromMqlType()).Select(x => x is double ? Format.ToInvariantString((double)x) : x is bool ? ((bool)x ? "true" : "false") : (x ?? "").ToString());
            // A '\0' delimiter joins the values with nothing between them.
            string separator = file.Delimiter == 0 ? "" : file.Delimiter.ToString();
            // The count returned is the byte count that WriteText reports, including the "\r\n".
            return (uint)file.WriteText(string.Join(separator, values) + "\r\n");
        }

        public override string FileReadString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            // Text files read one token and ignore the length argument.
            int length = parameters.Next(-1);
            if (file == null)
                return "";
            if (file.IsText)
                return file.ReadToken();
            // A binary file holds no length, so the number of characters must be given.
            using (BinaryReader reader = file.Reader)
                return new string(reader.ReadChars(Math.Max(0, length)));
        }

        public override uint FileWriteString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            string text = parameters.Next("") ?? "";
            int length = parameters.Next(-1);
            if (file == null)
                return 0;
            // Text is cut to length, so length 3 with "hello" writes "hel". A length of -1 or one
            // past the end writes it all.
            if (length >= 0 && length < text.Length)
                text = text.Substring(0, length);
            // Unlike FileWrite, no delimiter or line end is added.
            return (uint)file.WriteText(text);
        }

        public override bool FileReadBool(params object[] p)
        {
            MqlFile file = GetFile(p);
            if (file == null)
                return false;
            string token = file.ReadToken().Trim();
            // "true" in any case, or any text that parses to a nonzero number, is true. Text such
            // as "false", "0" or anything that falls back to 0.0 is false.
            return token.Equals("true", StringComparison.OrdinalIgnoreCase) || Format.ToDouble(token, 0.0) != 0;
        }

        /// <summary>
        /// Reads text such as "2020.01.31 10:15" the way StringToTime does.
        /// </summary>
        public override long FileReadDatetime(params object[] p)
        {
            MqlFile file = GetFile(p);
            if (file == null)
                return 0;
            // The trimmed token is parsed by the same ConvertToDateTime that StringToTime uses.
            return ConvertToDateTime(file.ReadToken().Trim());
        }

        public override double FileReadNumber(params object[] p)
        {
            MqlFile file = GetFile(p);
            if (file == null)
                return 0;
            // A token that can't be parsed gives the fallback 0.0.
            return Format.ToDouble(file.ReadToken().Trim(), 0.0);
        }

        // Binary files.

        /// <summary>
        /// Size 4 reads a float; anything else a double.
        /// </summary>
        public override double FileReadDouble(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            int size = parameters.Next(8);
            // The end check comes first, so reading at the end gives 0. If fewer bytes remain than
            // the value needs, BinaryReader throws EndOfStreamException.
            if (file == null || file.IsEnding)
                return 0;
            using (BinaryReader reader = file.Reader)
                return size == 4 ? reader.ReadSingle() : reader.ReadDouble();
        }

        public override float FileReadFloat(params object[] p)
        {
            MqlFile file = GetFile(p);
            if (file == null || file.IsEnding)
                return 0;
            using (BinaryReader reader = file.Reader)
                return reader.ReadSingle();
        }

        /// <summary>
        /// Size 1 and 2 read a signed byte and short; anything else a 4-byte int.
        /// </summary>
        public override int FileReadInteger(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            int size = parameters.Next(4);
            if (file == null || file.IsEnding)
                return 0;
            using (BinaryReader reader = file.Reader)
                return size == 1 ? reader.ReadSByte() : size == 2 ? reader.ReadInt16() : reader.ReadInt32();
        }

        public override long FileReadLong(params object[] p)
        {
            MqlFile file = GetFile(p);
            if (file == null || file.IsEnding)
                return 0;
            using (BinaryReader reader = file.Reader)
                return reader.ReadInt64();
        }

        public override uint FileWriteDouble(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            double value = parameters.Next(0.0);
            int size = parameters.Next(8);
            if (file == null)
                return 0;
            using (BinaryWriter writer = file.Writer)
            {
                if (size == 4)
                    writer.Write((float)value);
                else
                    writer.Write(value);
            }
            // The return value is the bytes written: 4 for size 4 and 8 for any other size.
            return size == 4 ? 4u : 8u;
        }

        public override uint FileWriteFloat(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            double value = parameters.Next(0.0);
            if (file == null)
                return 0;
            using (BinaryWriter writer = file.Writer)
                writer.Write((float)value);
            return 4;
        }

        public override uint FileWriteInteger(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            int value = parameters.Next(0);
            int size = parameters.Next(4);
            if (file == null)
                return 0;
            using (BinaryWriter writer = file.Writer)
            {
                if (size == 1)
                    writer.Write(unchecked((sbyte)value));
                else if (size == 2)
                    writer.Write(unchecked((short)value));
                else
                    writer.Write(value);
            }
            // Sizes other than 1 or 2 wrote a full int, so 4 is returned.
            return size == 1 || size == 2 ? (uint)size : 4u;
        }

        public override uint FileWriteLong(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            long value = parameters.Next(0L);
            if (file == null)
                return 0;
            using (BinaryWriter writer = file.Writer)
                writer.Write(value);
            return 8;
        }

        /// <summary>
        /// Reads elements of the array's own type from start on, count of them or up to the end of
        /// the file when count is 0, growing the array as needed. Returns the number read.
        /// </summary>
        public override uint FileReadArray(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            object array = parameters.Next<object>(null);
            int start = parameters.Next(0);
            int count = parameters.Next(0);
            if (file == null || array == null)
                return 0;

            MqlArrayWrapper arr = new MqlArrayWrapper(array);
            // The element type comes from an array's element type or from a generic list's type
            // argument.
            Type itemType = arr.Data.GetType().GetElementType() ?? arr.Data.GetType().GetGenericArguments()[0];
            List<object> values = new List<object>();
            // Values are collected first and the array is touched only after reading ends, at
            // count values or at the end of the file.
            using (BinaryReader reader = file.Reader)
                while ((count == 0 || values.Count < count) && !file.IsEnding)
                    values.Add(ReadBinary(reader, itemType));

            // The array only grows and elements before start are kept. An array of 10 with start 8
            // and 5 values read becomes 13 long.
            if (arr.Count < start + values.Count)
                arr.Resize(start + values.Count);
            // Data is fetched after Resize so that the writes go to the resized storage.
            IList data = arr.Data;
            for (int i = 0; i < values.Count; i++)
                data[start + i] = values[i];
            return (uint)values.Count;
        }

        /// <summary>
        /// Writes count elements from start, or all the rest when count is 0. Returns the number
        /// written.
        /// </summary>
        public override uint FileWriteArray(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            MqlFile file = Files.GetValue(parameters.Next(0), null);
            object array = parameters.Next<object>(null);
            int start = parameters.Next(0);
            int count = parameters.Next(0);
            if (file == null || array == null)
                return 0;

            IList data = new MqlArrayWrapper(array).Data;
            // The end is clamped to the array's length. When start is past it, the loop doesn't
            // run and Math.Max gives 0.
            int end = count == 0 ? data.Count : Math.Min(data.Count, start + count);
            using (BinaryWriter writer = file.Writer)
                for (int i = start; i < end; i++)
                    WriteBinary(writer, data[i]);
            return (uint)Math.Max(0, end - start);
        }

        /// <summary>
        /// Structures are laid out by the script's own types, which these functions can't see.
        /// </summary>
        [NotImplemented]
        public override uint FileReadStruct(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override uint FileWriteStruct(params object[] p)
        {
            throw new NotImplementedException();
        }

        // Folders.
        public override bool FolderCreate(params object[] p)
        {
            string path = MqlFile.GetPath(Parameters(p).Next(""));
            if (path == null)
                return false;
            // CreateDirectory also creates missing parent folders and succeeds when the folder
            // already exists.
            Directory.CreateDirectory(path);
            return true;
        }

        /// <summary>
        /// Only an empty folder can be deleted.
        /// </summary>
        public override bool FolderDelete(params object[] p)
        {
            string path = MqlFile.GetPath(Parameters(p).Next(""));
            // Any file or subfolder inside makes the call return false without deleting anything.
            if (path == null || !Directory.Exists(path) || Directory.EnumerateFileSystemEntries(path).Any())
                return false;
            Directory.Delete(path);
            return true;
        }

        /// <summary>
        /// Deletes everything inside the folder and keeps the folder.
        /// </summary>
        public override bool FolderClean(params object[] p)
        {
            string path = MqlFile.GetPath(Parameters(p).Next(""));
            if (path == null || !Directory.Exists(path))
                return false;
            // Subfolders are deleted with everything in them, then the files directly in the
            // folder.
            foreach (string folder in Directory.GetDirectories(path))
                Directory.Delete(folder, true);
            foreach (string file in Directory.GetFiles(path))
                File.Delete(file);
            return true;
        }

        private MqlFile GetFile(object[] p)
        {
            // The first argument is taken as the handle. Its default 0 never names a file, so a
            // missing argument gives null.
            return Files.GetValue(Parameters(p).Next(0), null);
        }

        /// <summary>
        /// The element type chooses the width of each value read. BinaryReader reads little-endian,
        /// matching WriteBinary.
        /// </summary>
        private static object ReadBinary(BinaryReader reader, Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Double: return reader.ReadDouble();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.UInt64: return reader.ReadUInt64();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.UInt32: return reader.ReadUInt32();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.UInt16: return reader.ReadUInt16();
                case TypeCode.SByte: return reader.ReadSByte();
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.Boolean: return reader.ReadBoolean();
                // A char is read as a raw 2-byte unit, not decoded through an encoding, to match
                // how WriteBinary stores it.
                case TypeCode.Char: return (char)reader.ReadUInt16();
                default: throw new NotSupportedException("Arrays of " + type.Name + " can't be read from a file");
            }
        }

        private static void WriteBinary(BinaryWriter writer, object value)
        {
            // Each value's own runtime type, not the array's declared type, decides how many bytes
            // are written.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Double: writer.Write((double)value); break;
                case TypeCode.Single: writer.Write((float)value); break;
                case TypeCode.Int64: writer.Write((long)value); break;
                case TypeCode.UInt64: writer.Write((ulong)value); break;
                case TypeCode.Int32: writer.Write((int)value); break;
                case TypeCode.UInt32: writer.Write((uint)value); break;
                case TypeCode.Int16: writer.Write((short)value); break;
                case TypeCode.UInt16: writer.Write((ushort)value); break;
                case TypeCode.SByte: writer.Write((sbyte)value); break;
                case TypeCode.Byte: writer.Write((byte)value); break;
                case TypeCode.Boolean: writer.Write((bool)value); break;
                // A char is written as a ushort so it always takes exactly two bytes, which
                // ReadBinary reads back.
                case TypeCode.Char: writer.Write((ushort)(char)value); break;
                default: throw new NotSupportedException("Arrays of " + value.GetType().Name + " can't be written to a file");
            }
        }
    }
}
