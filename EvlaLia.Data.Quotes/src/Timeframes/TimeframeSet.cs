/*
 * Decides which timeframes a filter string admits, and keeps one file of user-added timeframes and
 * one of user-removed timeframes. TimeframeSet parses a filter once into prefix or exact-name
 * predicates, and its static Contains caches both the parsed sets and each filter/name answer.
 * TimeframeStorage loads its two space-separated name files on first use and resolves the names
 * through Timeframe.Get, so equal names share one instance; after each Add or Delete it rewrites
 * the file it changed. Enumeration merges the defaults that were not deleted with the custom
 * timeframes and sorts them by Timeframe's weight order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.IO;

namespace EvlaLia.Data.Quotes.Timeframes
{
    public class TimeframeSet
    {
        private readonly List<Func<string, bool>> ExclusiveFilters = new List<Func<string, bool>>();
        private readonly List<Func<string, bool>> InclusiveFilters = new List<Func<string, bool>>();

        public TimeframeSet(string filterText)
        {
            // Tokens are uppercased before matching, so "h1" and "H1" build the same filter; a
            // leading "-" turns a token into an exclusion.
            foreach (var str in filterText.ToUpper().SplitWithoutEmptyEntries())
            {
                var exclude = str.StartsWith("-");
                var clearStr = exclude ? str.Substring(1) : str;
                var filter = GetFilter(clearStr);
                if (exclude)
                    ExclusiveFilters.Add(filter);
                else
                    InclusiveFilters.Add(filter);
            }
        }

        private Func<string, bool> GetFilter(string name)
        {
            switch (name)
            {
                case "D":
                    return s => s.StartsWith("D");
                case "H":
                    return s => s.StartsWith("H");
                // Prefix filters are plain StartsWith checks, so "M" also admits names beginning
                // with "MN", while "MN" admits only those.
                case "M":
                    return s => s.StartsWith("M");
                case "MN":
                    return s => s.StartsWith("MN");
                case "RANGE":
                    return s => s.StartsWith("RANGE");
                case "RENKO":
                    return s => s.StartsWith("RENKO");
                case "S":
                    return s => s.StartsWith("S");
                case "T":
                    return s => s.StartsWith("T");
                case "W":
                    return s => s.StartsWith("W");
                default:
                    // Any other token, such as "H4" or "M15", must equal the timeframe name
                    // exactly.
                    return s => s == name;
            }
        }

        public bool Contains(Timeframe timeframe)
        {
            // Once any exclusion exists, the inclusive filters are ignored: "H -H4" admits D1 and
            // H1 but not H4. With no filters at all nothing is admitted; the static Contains
            // avoids that case by returning true for an empty filter.
            if (ExclusiveFilters.Count > 0)
                return !ExclusiveFilters.Any(x => x(timeframe.Name));
            else
                return InclusiveFilters.Any(x => x(timeframe.Name));
        }

        #region Static

        private static readonly CacheDictionary<string, TimeframeSet> SetsCache =
            new CacheDictionary<string, TimeframeSet>(10000);

        private static readonly CacheDictionary<string, bool> ContainsCache = new CacheDictionary<string, bool>(10000);

        public static bool Contains(string filter, Timeframe timeframe)
        {
            if (!filter.HasValue())
                return true;

            // Answers are cached per filter and timeframe name, and parsed sets per raw filter
            // string.
            var key = filter + "|" + timeframe.Name;
            if (!ContainsCache.TryGetValue(key, out var result))
            {
                if (!SetsCache.TryGetValue(filter, out var set))
                    set = SetsCache[filter] = new TimeframeSet(filter);

                result = ContainsCache[key] = set.Contains(timeframe);
            }

            return result;
        }

        #endregion
    }

    public class TimeframeStorage : IEnumerable<Timeframe>
    {
        private readonly string CustomFilePath;
        private readonly string DeletedFilePath;
        private HashSet<Timeframe> _custom;
        private HashSet<Timeframe> _deleted;

        public TimeframeStorage(string filePath)
        {
            CustomFilePath = filePath;
            DeletedFilePath = filePath + ".deleted";
        }

        public HashSet<Timeframe> Custom
        {
            get
            {
                try
                {
                    // The file is read only once. If reading it or resolving any name throws, for
                    // example an unsupported type in Timeframe.Get, the file is deleted and an
                    // empty set is kept from then on.
                    return _custom ?? (_custom =
                        Extentions.ReadAllText(CustomFilePath, null).DefaultValue("")
                            .SplitWithoutEmptyEntries()
                            .Select(Timeframe.Get)
                            .ToSet());
                }
                catch
                {
                    Extentions.DeleteFile(CustomFilePath, false);
                    return _custom = new HashSet<Timeframe>();
                }
            }
        }

        /// <summary>
        /// Unlike Custom, this load has no catch, so a failure here reaches the caller.
        /// </summary>
        public HashSet<Timeframe> Deleted =>
            _deleted ?? (_deleted = Extentions.ReadAllText(DeletedFilePath, null).DefaultValue("").SplitWithoutEmptyEntries()
                .Select(Timeframe.Get).ToSet());

        public IEnumerator<Timeframe> GetEnumerator()
        {
            var result = new List<Timeframe>();
            // Deleted defaults are skipped. Sort relies on Timeframe.CompareTo, which orders by
            // the attribute's Order and then by Width.
            result.AddRange(Timeframe.DefaultTimeframes.Where(x => !Deleted.Contains(x)));
            result.AddRange(Custom);
            result.Sort();
            return result.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(Timeframe timeframe)
        {
            if (Custom.Contains(timeframe))
                return;

            // Adding a deleted default back only removes it from the deleted list. A default that
            // was never deleted is left as it is, and only non-default timeframes go to the custom
            // file.
            if (Deleted.Contains(timeframe))
            {
                Deleted.Remove(timeframe);
                Extentions.WriteAllText(DeletedFilePath, string.Join(" ", Deleted.Select(x => x.Name)));
            }
            else if (!Timeframe.DefaultTimeframes.Contains(timeframe))
            {
                Custom.Add(timeframe);
                Extentions.WriteAllText(CustomFilePath, string.Join(" ", Custom.Select(x => x.Name)));
            }
        }

        public void Delete(Timeframe timeframe)
        {
            if (Custom.Contains(timeframe))
            {
                Custom.Remove(timeframe);
                Extentions.WriteAllText(CustomFilePath, string.Join(" ", Custom.Select(x => x.Name)));
            }
            else
            {
                // Anything that is not custom is recorded as deleted, default or not; the
                // enumerator uses this list only to hide defaults.
                Deleted.Add(timeframe);
                Extentions.WriteAllText(DeletedFilePath, string.Join(" ", Deleted.Select(x => x.Name)));
            }
        }
    }
}
