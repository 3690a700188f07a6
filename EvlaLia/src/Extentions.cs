using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvlaLia
{
    /// <summary>
    /// Extension methods on framework types used across all parts. Several are also called
    /// statically, e.g. Extentions.ReadAllText(path, null). Number and date methods hand over to
    /// Format, so both give the same text. Files, directories and byte helpers are in the other
    /// parts of this class.
    /// </summary>
    public static partial class Extentions
    {
        #region Strings

        /// <summary>
        /// False for null and "". Whitespace counts as a value, so callers trim first.
        /// </summary>
        public static bool HasValue(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The value itself, or defaultValue when the value is null or "".
        /// </summary>
        public static string DefaultValue(this string value, string defaultValue)
        {
            return value.HasValue() ? value : defaultValue;
        }

        /// <summary>
        /// Format.R on this format string.
        /// </summary>
        public static string R(this string format, params object[] args)
        {
            return Format.R(format, args);
        }

        /// <summary>
        /// Looks the text up in the current language. The window part sets this when it loads the
        /// languages; it gets the text and the key (null means the text is the key). Until then
        /// Translate returns the text unchanged.
        /// </summary>
        public static Func<string, string, string> Translator;

        public static string Translate(this string text, string key = null)
        {
            var translator = Translator;
            return translator == null ? text : translator(text, key);
        }

        /// <summary>
        /// Splits at any of the separators and drops empty parts. With no separators it splits at
        /// whitespace. Null has no parts.
        /// </summary>
        public static string[] SplitWithoutEmptyEntries(this string value, params char[] separators)
        {
            return (value ?? "").Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string[] SplitWithoutEmptyEntries(this string value, string separator, StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries)
        {
            return (value ?? "").Split(new[] { separator }, options);
        }

        /// <summary>
        /// Substring that stops at the end of the text instead of throwing: "abc".MaxSubstring(1, 8)
        /// gives "bc", and a start past the end gives "".
        /// </summary>
        public static string MaxSubstring(this string value, int start, int length)
        {
            if (start >= value.Length)
                return "";
            return value.Substring(start, Math.Min(length, value.Length - start));
        }

        /// <summary>
        /// Removes every occurrence of each of the strings, in the given order.
        /// </summary>
        public static string RemoveStrings(this string value, string[] strings)
        {
            foreach (var s in strings)
                value = value.Replace(s, "");
            return value;
        }

        public static int ToInt32(this string value, int defaultValue = 0)
        {
            return Format.ToInt32(value, defaultValue);
        }

        public static long ToInt64(this string value, long defaultValue = 0)
        {
            return Format.ToInt64(value, defaultValue);
        }

        public static double ToDouble(this string value, double defaultValue = 0)
        {
            return Format.ToDouble(value, defaultValue);
        }

        public static bool IsInt32(this string value)
        {
            return Format.IsInt32(value);
        }

        public static bool IsDouble(this string value)
        {
            return Format.IsDouble(value);
        }

        public static bool IsFloat(this string value)
        {
            return Format.IsFloat(value);
        }

        public static bool IsPercents(this string value)
        {
            return Format.IsPercents(value);
        }

        /// <summary>
        /// "5%" gives 0.05; see Format.ToPercents.
        /// </summary>
        public static double ToPercents(this string value, double defaultValue = 0)
        {
            return Format.ToPercents(value, defaultValue);
        }

        public static int NaturalCompareTo(this string value, string other)
        {
            return Format.NaturalCompareTo(value, other);
        }

        /// <summary>
        /// Case-insensitive enum name (or number); defaultValue when it matches nothing.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct
        {
            T result;
            return Enum.TryParse(value, true, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Absolute http, https or ftp address.
        /// </summary>
        public static bool IsUrl(this string value)
        {
            Uri uri;
            return Uri.TryCreate(value, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp);
        }

        /// <summary>
        /// Appends an escaped query parameter: "/up".UrlParam("email", "a@b.c") gives
        /// "/up?email=a%40b.c"; a url that already has a query gets '&amp;' instead of '?'.
        /// </summary>
        public static string UrlParam(this string url, string name, string value)
        {
            return url + (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? "");
        }

        #endregion

        #region Numbers and dates

        public static string ToInvariantString(this int value)
        {
            return Format.ToInvariantString(value);
        }

        public static string ToInvariantString(this long value)
        {
            return Format.ToInvariantString(value);
        }

        public static string ToInvariantString(this double value)
        {
            return Format.ToInvariantString(value);
        }

        public static string FormatCount(this int value, string separator = ",")
        {
            return Format.FormatCount(value, separator);
        }

        public static string FormatPercents(this double fraction)
        {
            return Format.FormatPercents(fraction);
        }

        /// <summary>
        /// The share of total as a fraction for FormatPercents: 50 of 200 gives 0.25. A total of 0
        /// gives 0.
        /// </summary>
        public static double PercentsOf(this int value, int total)
        {
            return total == 0 ? 0 : (double)value / total;
        }

        public static string FormatMoney(this double value, string currencyFormatting)
        {
            return Format.FormatMoney(value, currencyFormatting);
        }

        /// <summary>
        /// The number of bytes in this many megabytes.
        /// </summary>
        public static int Megabytes(this int value)
        {
            return value * 1024 * 1024;
        }

        public static string ToDateString(this DateTime dateTime)
        {
            return Format.ToDateString(dateTime);
        }

        public static string ToDateTimeString(this DateTime dateTime, string timeSeparator = ":")
        {
            return Format.ToDateTimeString(dateTime, timeSeparator);
        }

        /// <summary>
        /// Moves the values in place by shift places, later for a positive shift and earlier for a
        /// negative one, and fills the emptied places with fill. Returns the same array.
        /// </summary>
        public static double[] Shift(this double[] values, int shift, double fill)
        {
            if (shift > 0)
            {
                for (var i = values.Length - 1; i >= 0; i--)
                    values[i] = i >= shift ? values[i - shift] : fill;
            }
            else if (shift < 0)
            {
                for (var i = 0; i < values.Length; i++)
                    values[i] = i - shift < values.Length ? values[i - shift] : fill;
            }
            return values;
        }

        #endregion

        #region Collections

        /// <summary>
        /// The value for the key, or defaultValue when the key is missing.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Adds one to the key's count, starting from 0.
        /// </summary>
        public static void IncreaseCounter<TKey>(this IDictionary<TKey, int> dictionary, TKey key)
        {
            dictionary[key] = dictionary.GetValue(key) + 1;
        }

        /// <summary>
        /// A later pair with the same key replaces an earlier one.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            var dictionary = new Dictionary<TKey, TValue>();
            foreach (var pair in pairs)
                dictionary[pair.Key] = pair.Value;
            return dictionary;
        }

        public static HashSet<T> ToSet<T>(this IEnumerable<T> items)
        {
            return new HashSet<T>(items);
        }

        /// <summary>
        /// Drops repeated items and keeps the first of each in order.
        /// </summary>
        public static IEnumerable<T> Unique<T>(this IEnumerable<T> items)
        {
            return items.Distinct();
        }

        public static IOrderedEnumerable<T> OrderByNatural<T>(this IEnumerable<T> items, Func<T, string> selector)
        {
            return items.OrderBy(selector, Comparer<string>.Create(Format.NaturalCompareTo));
        }

        public static string Join<T>(this IEnumerable<T> items, string separator)
        {
            return string.Join(separator, items);
        }

        /// <summary>
        /// The items of a and then those of b.
        /// </summary>
        public static IEnumerable<T> Concat<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            return Enumerable.Concat(a, b);
        }

        /// <summary>
        /// The items followed by one more item.
        /// </summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> items, T item)
        {
            return Enumerable.Concat(items, new[] { item });
        }

        /// <summary>
        /// The item at the index, or defaultValue when the index is outside the list.
        /// </summary>
        public static T GetAtOrDefault<T>(this IList<T> list, int index, T defaultValue = default(T))
        {
            return index >= 0 && index < list.Count ? list[index] : defaultValue;
        }

        /// <summary>
        /// Consecutive arrays of size items; the last may be shorter.
        /// </summary>
        public static IEnumerable<T[]> Batch<T>(this IEnumerable<T> items, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in items)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    yield return batch.ToArray();
                    batch.Clear();
                }
            }
            if (batch.Count > 0)
                yield return batch.ToArray();
        }

        /// <summary>
        /// All items but the last.
        /// </summary>
        public static IEnumerable<T> TakeButLast<T>(this IEnumerable<T> items)
        {
            var first = true;
            var previous = default(T);
            foreach (var item in items)
            {
                if (!first)
                    yield return previous;
                previous = item;
                first = false;
            }
        }

        static readonly System.Random RandomGenerator = new System.Random();

        /// <summary>
        /// A randomly chosen item.
        /// </summary>
        public static T Random<T>(this IList<T> list)
        {
            lock (RandomGenerator)
                return list[RandomGenerator.Next(list.Count)];
        }

        #endregion

        public static bool HasAttribute<T>(this MemberInfo member) where T : Attribute
        {
            return member.IsDefined(typeof(T), true);
        }
    }
}
