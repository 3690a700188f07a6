/*
 * Loads numbered language files from a folder and caches one Language per id, and Current gives
 * the one for the id GetCurrent returns. Load must run first: it creates the shared instance and
 * points the global translator at Current, which is null until then. Keys unknown to a language
 * are appended to UnknownKeys.txt in the folder.
 */
using System;
using System.Collections.Generic;

namespace EvlaLia.Windows
{

    public class Languages
    {

        readonly string Folder, FallbackFolder;

        readonly Dictionary<int, Language> Cache = new Dictionary<int, Language>();


        private Languages(string folder, string fallbackFolder)
        {

            Folder = folder.CreateDirectory();

            FallbackFolder = fallbackFolder;

        }


        public static void Load(string folder, string fallbackFolder)
        {

            All = new Languages(folder, fallbackFolder);

            EvlaLia.Extentions.Translator = (text, key) => Current[text, key];

        }


        private string UnknownKeysFilePath
        {

            get { return Folder.CombinePath("UnknownKeys.txt"); }

        }


        /// <summary>
        /// Replaceable selector for the current language id, which defaults to 1.
        /// </summary>
        public static Func<int> GetCurrent = () => 1;

        public static Languages All { get; private set; }


        public Language this[int id]
        {

            get { return Cache.GetValue(id) ?? (Cache[id] = LoadLanguage(id)); }

        }

        private Language LoadLanguage(int id)
        {

            var filePath = Folder.CombinePath(id + ".txt");

            var fallback = FallbackFolder.CombinePath(id + ".txt");

            // A missing file is first copied from the fallback folder; if neither folder has it,
            // any id other than 1 gets language 1 instead, and the indexer caches that result
            // under the requested id.
            if (!filePath.FileExists() && fallback.FileExists())
                fallback.CopyFile(filePath, true);

            if (!filePath.FileExists() && id != 1)
                return LoadLanguage(1);

            // Language 1 with no file anywhere starts empty; its unknown keys are saved there.
            if (!filePath.FileExists())
                filePath.WriteAllText("");

            var language = new Language(filePath);

            language.UnknownKey += (sender, args) =>
            {

                // Appends the two values sent with the event, joined by a bar, as one line of
                // UnknownKeys.txt.
                UnknownKeysFilePath.AppendAllText(args.Value1 + "|" + args.Value2 + "\n");

            };

            return language;

        }

        public static Language Current
        {

            get { return All == null ? null : All[GetCurrent()]; }

        }

        public static void Save(int id, string lines)
        {

            // Replaces the whole file for that id with the given text.
            All.Folder.CombinePath(id + ".txt").WriteAllText(lines);

        }

        public string UnknownKeys
        {
            get { return UnknownKeysFilePath.ReadAllText(); }
        }

        public void ClearUnknownKeys()
        {

            if (UnknownKeysFilePath.FileExists())
                UnknownKeysFilePath.DeleteFile(false);

        }

    }

}
