using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EvlaLia.Collections
{
    /// <summary>
    /// String values by string key, kept in a text file: read when constructed, written again
    /// after every change. Each line is "key=value", with backslashes and line breaks escaped as
    /// \\, \n and \r. Keys must not contain '='. Thread-safe.
    /// </summary>
    public class DictionaryFile
    {
        public readonly string FilePath;

        private readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public DictionaryFile(string filePath)
        {
            FilePath = filePath;
            if (!File.Exists(filePath))
                return;

            foreach (var line in File.ReadAllLines(filePath))
            {
                var separator = line.IndexOf('=');
                if (separator > 0)
                    Values[Unescape(line.Substring(0, separator))] = Unescape(line.Substring(separator + 1));
            }
        }

        /// <summary>
        /// Null for a missing key. Setting null removes the key.
        /// </summary>
        public string this[string key]
        {
            get
            {
                lock (Values)
                    return Values.TryGetValue(key, out var value) ? value : null;
            }
            set
            {
                lock (Values)
                {
                    if (value == null)
                    {
                        if (!Values.Remove(key))
                            return;
                    }
                    else if (Values.TryGetValue(key, out var oldValue) && oldValue == value)
                        return;
                    else
                        Values[key] = value;

                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                    File.WriteAllLines(FilePath, Values.Select(x => Escape(x.Key) + "=" + Escape(x.Value)));
                }
            }
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    var c = text[++i];
                    result.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                    result.Append(text[i]);
            }
            return result.ToString();
        }
    }
}
