/*
 * Keeps one language's translations as key-to-text pairs loaded from a text file of "key | value"
 * lines. A lookup of a missing key adds it with an empty value, saves the file and raises
 * UnknownKey, so the file gathers the keys still to be translated. Both enumeration and saving
 * list keys in natural order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Windows
{

    public class Language : IEnumerable<KeyValuePair<string, string>>
    {

        readonly string FilePath;

        public readonly string Name;

        readonly Dictionary<string, string> Strings = new Dictionary<string, string>();


        public Language(string filePath)
        {

            FilePath = filePath;

            Name = filePath.FileNameWithoutExtention();

            Load();

        }


        private void Save()
        {

            try
            {

                // Load trims around the bar, so these lines read back unchanged; any write failure
                // is ignored and the strings in memory stay as they are.
                FilePath.WriteAllLines(Strings.OrderByNatural(x => x.Key).Select(x => x.Key + " | " + x.Value));

            }
            catch { }

        }

        private void Load()
        {

            foreach (var line in FilePath.ReadAllLines())
            {

                // Splitting at the first bar only keeps later bars in the value: "a | b | c" gives
                // key "a" and value "b | c".
                var pair = (line ?? "").Trim().Split(new char[] { '|' }, 2).Select(x => x.Trim()).ToArray();

                if (pair.Length == 2 && pair[0].HasValue())
                    Strings[pair[0]] = pair[1];

            }

        }


        public event EventHandler<EventArgs<string, string>> UnknownKey;

        public string this[string text, string key = null]
        {
            get
            {

                // A given key is the lookup id and the text is only the fallback; with no key the
                // text itself is the id.
                var id = key ?? text;

                if (!id.HasValue())
                    return "";

                string localizedText;

                if (Strings.TryGetValue(id, out localizedText))
                {

                    return localizedText == "" ? text : localizedText.Replace("\\n", "\n");

                }
                else
                {

                    // The empty entry makes later lookups of this id return the text without
                    // raising the event again, and saving puts the key in the file for
                    // translators.
                    Strings[id] = "";

                    Save();

                    UnknownKey?.Invoke(this, new EventArgs<string, string>(key, text));

                    return text;

                }

            }
        }

        public string Get(string id)
        {

            return Strings.GetValue(id);

        }


        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {

            var strings = new List<string>(Strings.Keys);

            Format.NaturalSort(strings);

            return strings.Select(id => new KeyValuePair<string, string>(id, Strings[id])).GetEnumerator();

        }

        IEnumerator IEnumerable.GetEnumerator()
        {

            return GetEnumerator();

        }


        public int UnlocalizedCount
        {

            get { return Name == "en" ? 0 : Strings.Count(x => !x.Value.HasValue()); }

        }


        public override string ToString()
        {

            return Name;

        }

        public void DeleteKey(string key)
        {

            Strings.Remove(key);

            Save();

        }

    }

}
