using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvlaLia.Collections
{
    /// <summary>
    /// A set of strings kept in a text file, one per line. Until the file exists the set holds
    /// DefaultValues; the first Add or Remove writes the file. Strings must not contain line
    /// breaks. Thread-safe.
    /// </summary>
    public class StringSetFile
    {
        public readonly string FilePath;

        /// <summary>
        /// The set's content while nothing has been saved yet.
        /// </summary>
        public string[] DefaultValues = new string[0];

        private HashSet<string> _values;

        public StringSetFile(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Loaded on first use, so DefaultValues set in an object initializer are seen.
        /// </summary>
        private HashSet<string> Values
        {
            get
            {
                return _values ?? (_values = new HashSet<string>(File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Where(x => x.Length > 0)
                    : DefaultValues ?? new string[0]));
            }
        }

        public bool Contains(string value)
        {
            lock (this) return Values.Contains(value);
        }

        public void Add(string value)
        {
            lock (this)
            {
                Values.Add(value);
                Save();
            }
        }

        public void Remove(string value)
        {
            lock (this)
            {
                Values.Remove(value);
                Save();
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values);
        }
    }
}
