/*
 * Turns quote lines from several source layouts into one semicolon-separated form,
 * date;time;price;price, with an 8-digit date and a time of hhmmss digits followed by fraction
 * digits. Each converter pairs Detect with Convert. Detect checks the field count, the field
 * lengths and the price values of one sample line of the whole text. Convert rewrites one line at
 * a time and returns null for a line it cannot shape. Most converters first run a private Prepare
 * that deletes date and time punctuation and folds separators into single semicolons, so fields
 * can be checked by index.
 */
using System.Linq;
using System.Text;

namespace EvlaLia.Data.Quotes.Import.Converters
{
    /// <summary>
    /// Tab-separated layout whose time carries two dot-separated fraction parts, of which only the
    /// first is kept.
    /// </summary>
    [Converter("AlpariMT5 [2016-10-19 00:00:28.576.25126580\t1.00488000\t1.00584000]")]
    public class Converter_AlpariMT5 : Converter
    {
        public override bool Detect(string text)
        {
            // Judges the second line, so a first line of any content, such as a header, does not
            // affect detection, and a one-line text is never detected.
            var line = text.SplitWithoutEmptyEntries('\n').Skip(1).FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 4) return false;

            // The date must be 8 characters once Prepare has removed its dashes, and is rejected
            // if ToInt32 gives 0.
            if (data[0].Length != 8) return false;
            if (data[0].ToInt32() == 0) return false;

            if (data[1].Length < 9) return false;
            // The time must split into exactly three dot parts, and only the first two are checked
            // as integers.
            var dataTime = data[1].SplitWithoutEmptyEntries('.');
            if (dataTime.Length != 3) return false;
            if (!dataTime[0].IsInt32()) return false;
            if (!dataTime[1].IsInt32()) return false;

            if (!data[2].Contains(".")) return false;
            if (data[2].ToDouble() <= 0) return false;

            if (!data[3].Contains(".")) return false;
            if (data[3].ToDouble() <= 0) return false;
            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            // Convert checks only the field count and lengths, not whether the fields are numbers.
            if (data.Length != 4) return null;

            if (data[0].Length != 8) return null;

            if (data[1].Length < 9) return null;
            var dataTime = data[1].SplitWithoutEmptyEntries('.');
            if (dataTime.Length != 3) return null;

            // Trace: Prepare turns the sample into
            // 20161019;000028.576.25126580;1.00488000;1.00584000. The time splits into 000028, 576
            // and 25126580, and the result is 20161019;000028576;1.00488000;1.00584000.
            return data[0] + ";" + dataTime[0] + dataTime[1] + ";" + data[2] + ";" + data[3];
        }

        /// <summary>
        /// Deletes every '-' and ':' and writes a single ';' for each run of tabs, spaces and
        /// commas, so "2016-10-19 00:00:28" becomes "20161019;000028".
        /// </summary>
        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                if (c == '-') continue;
                if (c == ':') continue;
                if (c == '\t' || c == ' ' || c == ',')
                {
                    // The flag keeps a run such as ", " from producing empty fields between
                    // semicolons, and any kept character resets it.
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }



    /// <summary>
    /// Layout already in the target form, so the line is only split on ';' and rejoined.
    /// </summary>
    [Converter("Default [20000530;172736000;0.929700;0.930200]")]
    public class Converter_Default : Converter
    {
        public override bool Detect(string text)
        {
            // Reads the first line and trims it, so trailing whitespace such as a carriage return
            // does not reach the last price check.
            var line = text.SplitWithoutEmptyEntries('\n').FirstOrDefault();
            if (line == null) return false;
            line = line.Trim();
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 4) return false;

            if (data[0].Length != 8) return false;
            if (data[0].ToInt32() == 0) return false;

            // The time must be exactly 9 characters, as in 172736000, and pass IsInt32.
            if (data[1].Length != 9) return false;
            if (!data[1].IsInt32()) return false;

            if (!data[2].Contains(".")) return false;
            if (data[2].ToDouble() <= 0) return false;

            if (!data[3].Contains(".")) return false;
            if (data[3].ToDouble() <= 0) return false;
            return true;
        }

        public override string Convert(string line)
        {
            // Unlike Detect, the line is not trimmed, and nothing is checked beyond the count of
            // four fields.
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 4) return null;
            return data[0] + ";" + data[1] + ";" + data[2] + ";" + data[3];
        }
    }

    /// <summary>
    /// Comma-separated layout of seven fields after Prepare: a leading number, the pair, the date,
    /// a time with an optional dot fraction, two prices and a trailing flag.
    /// </summary>
    [Converter("Gain1 [11962308,EUR/USD,2003-01-01 19:00:54.000,1.050000,1.050400,D]")]
    public class Converter_Gain1 : Converter
    {
        public override bool Detect(string text)
        {
            // Skips leading lines equal to the exact column header, so files with or without it
            // are judged by their first data line; a header with any extra character is not
            // skipped.
            var line = text.SplitWithoutEmptyEntries('\n')
                .SkipWhile(x => x == "lTid,CurrencyPair,RateDateTime,RateBid,RateAsk,Dealable")
                .FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 7) return false;

            // Indexes 2 and 3 are the date and the time, because Prepare splits the date-time
            // field at its space.
            if (data[2].Length != 8) return false;
            if (data[2].ToInt32() == 0) return false;

            if (data[3].Length < 6) return false;
            var dataTime = data[3].SplitWithoutEmptyEntries('.');
            if (!dataTime[0].IsInt32()) return false;
            // The fraction is checked only when the time has exactly two dot parts.
            if (dataTime.Length == 2 && !dataTime[1].IsInt32()) return false;

            if (!data[4].Contains(".")) return false;
            if (data[4].ToDouble() <= 0) return false;

            if (!data[5].Contains(".")) return false;
            if (data[5].ToDouble() <= 0) return false;

            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 7) return null;

            if (data[2].Length != 8) return null;
            if (data[2].ToInt32() == 0) return null;

            if (data[3].Length < 6) return null;
            var dataTime = data[3].SplitWithoutEmptyEntries('.');
            if (!dataTime[0].IsInt32()) return null;
            // A time without a fraction gets "000" appended, so 190054 becomes 190054000; a time
            // with three or more dot parts returns null below.
            if (dataTime.Length == 1) return data[2] + ";" + dataTime[0] + "000" + ";" + data[4] + ";" + data[5];
            if (!dataTime[1].IsInt32()) return null;
            // With a fraction the parts are joined as they are, so 190054.000 becomes 190054000.
            if (dataTime.Length == 2) return data[2] + ";" + dataTime[0] + dataTime[1] + ";" + data[4] + ";" + data[5];
            return null;
        }

        /// <summary>
        /// Same as the AlpariMT5 Prepare, but it also deletes double quotes.
        /// </summary>
        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                if (c == '"') continue;
                if (c == '-') continue;
                if (c == ':') continue;
                if (c == '\t' || c == ' ' || c == ',')
                {
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Layout with a quoted pair, quoted and space-padded prices, and a time without a fraction,
    /// giving six fields after Prepare.
    /// </summary>
    [Converter("Gain2 [1,\"EUR/USD\",2004-03-07 17:07:00,\"1.2379    \",\"1.2397    \"]")]
    public class Converter_Gain2 : Converter
    {
        public override bool Detect(string text)
        {
            var line = text.SplitWithoutEmptyEntries('\n').FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 6) return false;

            if (data[2].Length != 8) return false;
            if (data[2].ToInt32() == 0) return false;

            // The time must be exactly six characters, as 170700 from 17:07:00, since this layout
            // has no fraction.
            if (data[3].Length != 6) return false;

            if (!data[4].Contains(".")) return false;
            if (data[4].ToDouble() <= 0) return false;

            if (!data[5].Contains(".")) return false;
            if (data[5].ToDouble() <= 0) return false;

            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 6) return null;

            if (data[2].Length != 8) return null;
            if (data[2].ToInt32() == 0) return null;

            if (data[3].Length != 6) return null;

            // Trace: Prepare turns the sample into 1;EUR/USD;20040307;170700;1.2379;1.2397; with
            // the padding spaces folded into the separator after each price, and Convert returns
            // 20040307;170700000;1.2379;1.2397.
            return data[2] + ";" + data[3] + "000" + ";" + data[4] + ";" + data[5];
        }

        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                // Deleted characters leave the flag as it is, so a quote between a space and a
                // comma does not turn them into two separators.
                if (c == '"') continue;
                if (c == '-') continue;
                if (c == ':') continue;
                // Also folds '\r' into a separator, so a CRLF line ends with a separator rather
                // than a carriage return attached to the last price.
                if (c == '\t' || c == '\r' || c == ' ' || c == ',')
                {
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Like Gain2, but the prices are unquoted and a quoted flag trails, giving seven fields after
    /// Prepare.
    /// </summary>
    [Converter("Gain3 [1512,\"EUR/USD\",2004-03-28 17:00:52,1.211100,1.212100,\"D\"]")]
    public class Converter_Gain3 : Converter
    {
        public override bool Detect(string text)
        {
            var line = text.SplitWithoutEmptyEntries('\n').FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 7) return false;

            if (data[2].Length != 8) return false;
            if (data[2].ToInt32() == 0) return false;

            // The time must be exactly six characters, so a time with a fraction is not detected.
            if (data[3].Length != 6) return false;
            if (!data[4].Contains(".")) return false;
            if (data[4].ToDouble() <= 0) return false;
            if (!data[5].Contains(".")) return false;
            if (data[5].ToDouble() <= 0) return false;

            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 7) return null;

            if (data[2].Length != 8) return null;

            if (data[3].Length != 6) return null;

            // Sample result: 20040328;170052000;1.211100;1.212100, with the trailing flag dropped.
            return data[2] + ";" + data[3] + "000" + ";" + data[4] + ";" + data[5];
        }

        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                if (c == '"') continue;
                if (c == '-') continue;
                if (c == ':') continue;
                if (c == '\t' || c == '\r' || c == ' ' || c == ',')
                {
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }


    /// <summary>
    /// Layout whose flag comes second and whose time has a nine-digit fraction, giving seven fields
    /// after Prepare: number, flag, pair, date, time and two prices.
    /// </summary>
    [Converter("Gain4 [1680359586,D,AUD/CAD,2011-09-18 17:00:15.417000000,1.010900,1.011700]")]
    public class Converter_Gain4 : Converter
    {
        public override bool Detect(string text)
        {
            // Skips this layout's own column header, matched exactly.
            var line = text.SplitWithoutEmptyEntries('\n')
                .SkipWhile(x => x == "lTid,cDealable,CurrencyPair,RateDateTime,RateBid,RateAsk")
                .FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 7) return false;

            if (data[3].Length != 8) return false;
            if (data[3].ToInt32() == 0) return false;

            if (data[4].Length < 6) return false;
            var dataTime = data[4].SplitWithoutEmptyEntries('.');
            if (!dataTime[0].IsInt32()) return false;
            if (dataTime.Length > 1 && !dataTime[1].IsInt32()) return false;

            if (!data[5].Contains(".")) return false;
            if (data[5].ToDouble() <= 0) return false;

            if (!data[6].Contains(".")) return false;
            if (data[6].ToDouble() <= 0) return false;

            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 7) return null;

            if (data[3].Length != 8) return null;
            if (data[3].ToInt32() == 0) return null;

            if (data[4].Length < 6) return null;
            var dataTime = data[4].SplitWithoutEmptyEntries('.');
            if (!dataTime[0].IsInt32()) return null;
            if (dataTime.Length == 1) return data[3] + ";" + dataTime[0] + "000" + ";" + data[5] + ";" + data[6];
            if (!dataTime[1].IsInt32()) return null;
            // Only the first three fraction characters are kept, so 170015.417000000 becomes
            // 170015417; a fraction shorter than three characters makes Substring throw.
            if (dataTime.Length == 2)
                return data[3] + ";" + dataTime[0] + dataTime[1].Substring(0, 3) + ";" + data[5] + ";" + data[6];
            return null;
        }

        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                if (c == '"') continue;
                if (c == '-') continue;
                if (c == ':') continue;
                if (c == '\t' || c == ' ' || c == ',')
                {
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Gain1 layout without the trailing flag and with each line wrapped in double quotes, which
    /// Prepare deletes, giving six fields.
    /// </summary>
    [Converter("Gain1 [\"633464114,GBP/CHF,2008-10-10 16:37:30.000,1.939000,1.939900\"]")]
    public class Converter_Gain5 : Converter
    {
        public override bool Detect(string text)
        {
            // Uses the same header text as Converter_Gain1, so the two layouts are told apart by
            // field count: six here against seven.
            var line = text.SplitWithoutEmptyEntries('\n')
                .SkipWhile(x => x == "lTid,CurrencyPair,RateDateTime,RateBid,RateAsk,Dealable")
                .FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 6) return false;

            if (data[2].Length != 8) return false;
            if (data[2].ToInt32() == 0) return false;

            if (data[3].Length < 6) return false;
            var dataTime = data[3].SplitWithoutEmptyEntries('.');
            if (!dataTime[0].IsInt32()) return false;
            if (dataTime.Length == 2 && !dataTime[1].IsInt32()) return false;

            if (!data[4].Contains(".")) return false;
            if (data[4].ToDouble() <= 0) return false;

            if (!data[5].Contains(".")) return false;
            if (data[5].ToDouble() <= 0) return false;

            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 6) return null;

            if (data[2].Length != 8) return null;
            if (data[2].ToInt32() == 0) return null;

            if (data[3].Length < 6) return null;
            var dataTime = data[3].SplitWithoutEmptyEntries('.');
            if (!dataTime[0].IsInt32()) return null;
            // Trace: "633464114,GBP/CHF,2008-10-10 16:37:30.000,1.939000,1.939900" becomes
            // 20081010;163730000;1.939000;1.939900.
            if (dataTime.Length == 1) return data[2] + ";" + dataTime[0] + "000" + ";" + data[4] + ";" + data[5];
            if (!dataTime[1].IsInt32()) return null;
            if (dataTime.Length == 2)
                return data[2] + ";" + dataTime[0] + dataTime[1] + ";" + data[4] + ";" + data[5];
            return null;
        }

        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                if (c == '"') continue;
                if (c == '-') continue;
                if (c == ':') continue;
                if (c == '\t' || c == ' ' || c == ',')
                {
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Comma-separated layout whose first field holds the date and time joined by a space, handled
    /// without a Prepare step.
    /// </summary>
    [Converter("HistData [20200101 170408685,0.677870,0.678870,0]")]
    public class Converter_HistData : Converter
    {
        public override bool Detect(string text)
        {
            var line = text.SplitWithoutEmptyEntries('\n').FirstOrDefault();
            if (line == null) return false;
            line = line.Trim();
            var data = line.SplitWithoutEmptyEntries(',');
            if (data.Length != 4) return false;
            // The first field must be 18 characters: 8 date digits, an unchecked character at
            // index 8, and 9 time digits from index 9.
            if (data[0].Length != 18) return false;
            if (data[0].Substring(0, 8).ToInt32() == 0) return false;
            if (!data[0].Substring(9, 9).IsInt32()) return false;

            if (!data[1].Contains(".")) return false;
            if (data[1].ToDouble() <= 0) return false;
            if (!data[2].Contains(".")) return false;
            if (data[2].ToDouble() <= 0) return false;

            return true;
        }

        public override string Convert(string line)
        {
            var data = line.SplitWithoutEmptyEntries(',');
            if (data.Length != 4) return null;
            // Sample: "20200101 170408685" gives 20200101;170408685. The fourth field is dropped,
            // so a trailing carriage return on it never reaches the output.
            return data[0].Substring(0, 8) + ";" + data[0].Substring(9, 9) + ";" + data[1] + ";" + data[2];
        }
    }

    /// <summary>
    /// Layout led by the pair, with a date-time whose fraction follows a dot, giving five fields
    /// after Prepare.
    /// </summary>
    [Converter("Pepperstone [AUD/JPY,20090501 00:00:00.308,72.06,72.093]")]
    public class Converter_Pepperstone : Converter
    {
        public override bool Detect(string text)
        {
            // Like AlpariMT5, it judges the second line and skips the first.
            var line = text.SplitWithoutEmptyEntries('\n').Skip(1).FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 5) return false;

            if (data[1].Length != 8) return false;
            if (data[1].ToInt32() == 0) return false;

            if (data[2].Length < 9) return false;
            var dataTime = data[2].SplitWithoutEmptyEntries('.');
            // Exactly one dot is required, so a time without a fraction is neither detected nor
            // converted.
            if (dataTime.Length != 2) return false;
            if (!dataTime[0].IsInt32()) return false;
            if (!dataTime[1].IsInt32()) return false;

            if (!data[3].Contains(".")) return false;
            if (data[3].ToDouble() <= 0) return false;

            if (!data[4].Contains(".")) return false;
            if (data[4].ToDouble() <= 0) return false;
            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 5) return null;

            if (data[1].Length != 8) return null;

            if (data[2].Length < 9) return null;
            var dataTime = data[2].SplitWithoutEmptyEntries('.');
            if (dataTime.Length != 2) return null;

            // Trace: AUD/JPY;20090501;000000.308;72.06;72.093 gives
            // 20090501;000000308;72.06;72.093, with the fraction copied as it is, neither padded
            // nor cut.
            return data[1] + ";" + dataTime[0] + dataTime[1] + ";" + data[3] + ";" + data[4];
        }

        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                if (c == '-') continue;
                if (c == ':') continue;
                if (c == '\t' || c == ' ' || c == ',')
                {
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }


    /// <summary>
    /// Same shape as HistData, but detected through Prepare, which splits the date and the time
    /// into separate fields.
    /// </summary>
    [Converter("TickData [20151214 133632270,1.101530,1.101550,0]")]
    public class Converter_TickData : Converter
    {
        public override bool Detect(string text)
        {
            var line = text.SplitWithoutEmptyEntries('\n').FirstOrDefault();
            if (line == null) return false;
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            // Five fields: date, time, two prices and a trailing value, which Convert drops.
            if (data.Length != 5) return false;

            if (data[0].Length != 8) return false;
            if (data[0].ToInt32() == 0) return false;

            if (data[1].Length != 9) return false;
            if (!data[1].IsInt32()) return false;

            if (!data[2].Contains(".")) return false;
            if (data[2].ToDouble() <= 0) return false;

            if (!data[3].Contains(".")) return false;
            if (data[3].ToDouble() <= 0) return false;
            return true;
        }

        public override string Convert(string line)
        {
            line = Prepare(line);
            var data = line.SplitWithoutEmptyEntries(';');
            if (data.Length != 5) return null;
            return data[0] + ";" + data[1] + ";" + data[2] + ";" + data[3];
        }

        /// <summary>
        /// Leaves '-', ':', tabs and carriage returns in place; only spaces and commas become
        /// separators.
        /// </summary>
        private static string Prepare(string line)
        {
            var sb = new StringBuilder();
            var lastCharIsSeparator = false;
            foreach (var c in line)
            {
                if (c == ' ' || c == ',')
                {
                    if (lastCharIsSeparator == false) sb.Append(';');
                    lastCharIsSeparator = true;
                    continue;
                }

                sb.Append(c);
                lastCharIsSeparator = false;
            }
            return sb.ToString();
        }
    }
}
