using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvlaLia.Collections
{
    /// <summary>
    /// The most recently used strings, newest first, at most MaxCount of them, kept in a text file
    /// one per line. Strings must not contain line breaks. Thread-safe.
    /// </summary>
    public class RecentStringList : IEnumerable<string>
    {
        public readonly string FilePath;

        public readonly int MaxCount;

        private readonly List<string> List;

        public RecentStringList(string filePath, int maxCount)
        {
            FilePath = filePath;
            MaxCount = maxCount;
            List = File.Exists(filePath) ? File.ReadAllLines(filePath).Where(x => x.Length > 0).Take(maxCount).ToList() : new List<string>();
        }

        /// <summary>
        /// Moves the string to the front (adding it if new), drops the oldest beyond MaxCount and
        /// writes the file.
        /// </summary>
        public void Add(string value)
        {
            lock (List)
            {
                List.Remove(value);
                List.Insert(0, value);
                if (List.Count > MaxCount)
                    List.RemoveRange(MaxCount, List.Count - MaxCount);

                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllLines(FilePath, List);
            }
        }

        public IEnumerator<string> GetEnumerator()
        {
            string[] items;
            lock (List) items = List.ToArray();
            return ((IEnumerable<string>)items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
