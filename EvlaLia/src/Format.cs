using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvlaLia
{
    /// <summary>
    /// Turns numbers, money, sizes and dates into text and back. Numbers are always written and
    /// read with the invariant culture, so "1.5" means one and a half on every machine. The parse
    /// methods never throw: text that does not parse gives the default value passed in.
    /// </summary>
    public static class Format
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// string.Format with the invariant culture.
        /// </summary>
        public static string R(string format, params object[] args)
        {
            return string.Format(Invariant, format, args);
        }

        #region Numbers

        public static string ToInvariantString(int value)
        {
            return value.ToString(Invariant);
        }

        public static string ToInvariantString(long value)
        {
            return value.ToString(Invariant);
        }

        /// <summary>
        /// Round-trip form, so ToDouble gives back the same value.
        /// </summary>
        public static string ToInvariantString(double value)
        {
            return value.ToString("R", Invariant);
        }

        public static bool IsInt32(string text)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        public static bool IsInt64(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        public static bool IsDouble(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, Invariant, out value);
        }

        public static bool IsFloat(string text)
        {
            float value;
            return float.TryParse(text, NumberStyles.Float, Invariant, out value);
        }

        public static int ToInt32(string text, int defaultValue = 0)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, Invariant, out value) ? value : defaultValue;
        }

        public static long ToInt64(string text, long defaultValue = 0)
        {
            long value;
            return long.TryParse(text, NumberStyles.Integer, Invariant, out value) ? value : defaultValue;
        }

        public static uint ToUInt32(string text, uint defaultValue = 0)
        {
            uint value;
            return uint.TryParse(text, NumberStyles.Integer, Invariant, out value) ? value : defaultValue;
        }

        public static double ToDouble(string text, double defaultValue = 0)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, Invariant, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Whole numbers with a thousands separator: 1234567 gives "1,234,567".
        /// </summary>
        public static string FormatCount(long value, string separator = ",")
        {
            var format = (NumberFormatInfo)Invariant.NumberFormat.Clone();
            format.NumberGroupSeparator = separator;
            return value.ToString("#,0", format);
        }

        #endregion

        #region Percents

        /// <summary>
        /// A number followed by '%', such as "5%" or "-1.5%".
        /// </summary>
        public static bool IsPercents(string text)
        {
            if (text == null) return false;
            text = text.Trim();
            return text.EndsWith("%") && IsDouble(text.Substring(0, text.Length - 1));
        }

        /// <summary>
        /// Gives the fraction, not the number before '%': "5%" gives 0.05.
        /// </summary>
        public static double ToPercents(string text, double defaultValue = 0)
        {
            return IsPercents(text) ? ToDouble(text.Trim().TrimEnd('%'), 0) / 100 : defaultValue;
        }

        /// <summary>
        /// Takes a fraction: 0.05 gives "5%", 0.1234 gives "12.34%".
        /// </summary>
        public static string FormatPercents(double fraction)
        {
            return (fraction * 100).ToString("0.##", Invariant) + "%";
        }

        #endregion

        #region Money and sizes

        /// <summary>
        /// The amount with two decimals and thousands separators goes where {0} is in
        /// currencyFormatting. The sign is put in front: -12.5 with "${0}" gives "-$12.50".
        /// </summary>
        public static string FormatMoney(double value, string currencyFormatting)
        {
            var amount = string.Format(Invariant, currencyFormatting, Math.Abs(value).ToString("#,0.00", Invariant));
            return value < 0 && Math.Round(value, 2) != 0 ? "-" + amount : amount;
        }

        static readonly string[] SizeUnits = { "B", "KB", "MB", "GB", "TB" };

        private static string FormatSize(double size, string format)
        {
            var unit = 0;
            while (Math.Abs(size) >= 1024 && unit < SizeUnits.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return (unit == 0 ? size.ToString("0", Invariant) : size.ToString(format, Invariant)) + " " + SizeUnits[unit];
        }

        /// <summary>
        /// Binary units with at most one decimal: 1536 gives "1.5 KB", 512 gives "512 B".
        /// </summary>
        public static string FormatFileSize(long size)
        {
            return FormatSize(size, "0.#");
        }

        /// <summary>
        /// Like FormatFileSize, but always with two decimals above bytes: 1536 gives "1.50 KB".
        /// </summary>
        public static string FormatDetailedFileSize(long size)
        {
            return FormatSize(size, "0.00");
        }

        /// <summary>
        /// Bytes per second in file size units; the caller adds "/s".
        /// </summary>
        public static string FormatNetworkSpeed(long bytesPerSecond)
        {
            return FormatFileSize(bytesPerSecond);
        }

        #endregion

        #region Dates

        /// <summary>
        /// "yyyy-MM-dd".
        /// </summary>
        public static string ToDateString(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd", Invariant);
        }

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss". timeSeparator replaces ':', e.g. "-" for file names.
        /// </summary>
        public static string ToDateTimeString(DateTime dateTime, string timeSeparator = ":")
        {
            return dateTime.ToString("yyyy-MM-dd HH'" + timeSeparator + "'mm'" + timeSeparator + "'ss", Invariant);
        }

        public static DateTime ToDateTime(string text, DateTime defaultValue)
        {
            DateTime value;
            return DateTime.TryParse(text, Invariant, DateTimeStyles.None, out value) ? value : defaultValue;
        }

        #endregion

        #region Natural order

        static readonly Regex NaturalChunks = new Regex(@"\d+|\D+", RegexOptions.Compiled);

        /// <summary>
        /// Compares runs of digits by their number and the other runs as text, ignoring case, so
        /// "t2" comes before "t10" and "2.10" after "2.9". Null comes first.
        /// </summary>
        public static int NaturalCompareTo(string text1, string text2)
        {
            if (text1 == null || text2 == null)
                return text1 == null ? (text2 == null ? 0 : -1) : 1;

            var chunks1 = NaturalChunks.Matches(text1);
            var chunks2 = NaturalChunks.Matches(text2);
            for (var i = 0; i < chunks1.Count && i < chunks2.Count; i++)
            {
                var chunk1 = chunks1[i].Value;
                var chunk2 = chunks2[i].Value;
                int result;
                if (char.IsDigit(chunk1[0]) && char.IsDigit(chunk2[0]))
                {
                    var number1 = chunk1.TrimStart('0');
                    var number2 = chunk2.TrimStart('0');
                    // Longer digit runs are bigger numbers; equal lengths compare digit by digit.
                    result = number1.Length != number2.Length ? number1.Length.CompareTo(number2.Length) : string.CompareOrdinal(number1, number2);
                }
                else
                {
                    result = string.Compare(chunk1, chunk2, StringComparison.OrdinalIgnoreCase);
                }
                if (result != 0)
                    return result;
            }
            return chunks1.Count != chunks2.Count ? chunks1.Count.CompareTo(chunks2.Count) : string.CompareOrdinal(text1, text2);
        }

        /// <summary>
        /// Sorts the list in place in natural order.
        /// </summary>
        public static void NaturalSort(List<string> list)
        {
            list.Sort(NaturalCompareTo);
        }

        #endregion
    }
}
