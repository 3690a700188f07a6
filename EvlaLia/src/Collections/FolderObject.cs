using System;
using System.Globalization;
using System.IO;

namespace EvlaLia.Collections
{
    /// <summary>
    /// An object kept in a folder: its values are stored by key in the file "Settings.txt" there,
    /// written whenever a value changes, and derived classes may keep further files in Folder.
    /// Values are stored as invariant text; enums by member name, DateTime by ToBinary, string
    /// arrays one item per line.
    /// </summary>
    public class FolderObject
    {
        public readonly string Folder;

        private readonly DictionaryFile Values;

        public FolderObject(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            Values = new DictionaryFile(folder.CombinePath("Settings.txt"));
        }

        /// <summary>
        /// The stored text, or null when the key is not stored. Setting null removes the key.
        /// </summary>
        public string this[string key]
        {
            get => Values[key];
            set => Values[key] = value;
        }

        /// <summary>
        /// defaultValue when the key is not stored or its text does not convert to T.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
            var text = this[key];
            if (text == null)
                return defaultValue;
            try
            {
                return (T)FromText(text, typeof(T));
            }
            catch (Exception exception) when (exception is FormatException || exception is ArgumentException || exception is OverflowException || exception is InvalidCastException)
            {
                return defaultValue;
            }
        }

        public void Set<T>(string key, T value)
        {
            this[key] = ToText(value);
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null: return null;
                case string text: return text;
                case string[] lines: return string.Join("\n", lines);
                case DateTime dateTime: return dateTime.ToBinary().ToString(CultureInfo.InvariantCulture);
                case double number: return number.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(string[]))
                return text.Length == 0 ? new string[0] : text.Split('\n');
            if (type == typeof(DateTime))
                return DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
