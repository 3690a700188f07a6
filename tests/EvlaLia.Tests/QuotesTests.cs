/*
 * Checks the quote pipeline from text to bars. Text lines are recognized by a converter, rewritten
 * in the semicolon layout and compiled into ticks. TestQuotes stores the ticks, the ticker reads
 * them back by date, and they are folded into bars per timeframe. Most tests open their own
 * TestQuotes in a using block so its storage is disposed afterwards. Detect and AssertBars compare
 * the program's results with a LINQ recomputation from the raw tick array. The error test works in
 * a fresh temporary folder and resets the static Importer.SkipUnsortedTicks flag before it leaves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Import;
using EvlaLia.Data.Quotes.Import.Converters;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// The quotes part: tick text formats, the tick storage, bar generation and timeframes.
    /// </summary>
    public class QuotesTests
    {
        /// <summary>
        /// Creates one converter for each registered type by passing the type's factory name back
        /// to CreateInstance, then returns the first one whose Detect accepts the text, or null if
        /// none does. When several formats match, the order of Factory.Types decides which
        /// converter wins.
        /// </summary>
        static Converter Detect(string text) =>
            Converter.Factory.Types.Select(x => Converter.Factory.CreateInstance(Converter.Factory.GetName(x))).FirstOrDefault(x => x.Detect(text));

        [Fact]
        public void Converters_DetectFormatAndCompileTicks()
        {
            // A header row followed by space-separated rows with seven-digit fractional seconds is
            // expected to select the Alpari converter.
            var alpari = Detect("Time Bid Ask\n2015-07-08 00:00:00.2778820 1.101060 1.101250\n2015-07-08 00:00:01.5000000 1.101070 1.101260\n");
            Assert.IsType<Converter_Alpari>(alpari);
            var line = alpari.Convert("2015-07-08 00:00:01.5000000 1.101070 1.101260");
            // Converted lines use the default layout: an eight-digit date, a nine-digit time, then
            // bid and ask, separated by semicolons.
            Assert.Equal("20150708;000001000;1.101070;1.101260", line);

            var tick = new TickCompiler(line).Compile();
            Assert.Equal(new DateTime(2015, 7, 8, 0, 0, 1), tick.DateTime);
            // With Precision 5 the 32-bit prices are the quotes scaled by 10^5, for example
            // 1.101070 × 100000 = 110107.
            Assert.Equal(5, tick.Precision);
            Assert.Equal(110107, tick.Bid32);
            Assert.Equal(110126, tick.Ask32);

            Assert.IsType<Converter_Default>(Detect("20000530;172736250;0.929700;0.930200\n"));
            // This line goes through Convert before it is compiled. Its bid is deliberately higher
            // than its ask.
            tick = new TickCompiler(Detect("20000530;172736250;0.9297;0.9302").Convert("20000530;172736250;0.9302;0.9297")).Compile();
            // The nine-digit time field is read as hhmmss followed by milliseconds, so 172736250
            // becomes 17:27:36.250.
            Assert.Equal(new DateTime(2000, 5, 30, 17, 27, 36, 250), tick.DateTime);
            // Bid and ask are swapped so that bid never exceeds ask.
            Assert.Equal(9297, tick.Bid32);
            // Bid32 9297 for 0.9297 shows that four-decimal prices are scaled by 10^4.
            Assert.Equal(9302, tick.Ask32);
        }

        [Fact]
        public void ImportedTicks_ReadBackByDateAndRange()
        {
            using (var quotes = new TestQuotes())
            {
                var ticker = quotes.Ticker;
                // TestQuotes puts a single ticker into its storage.
                Assert.Equal(1, quotes.Quotes.Count);
                Assert.Equal(5, ticker.Precision);
                Assert.Equal(quotes.Ticks.First().DateTime, ticker.MinDate);
                Assert.Equal(quotes.Ticks.Last().DateTime, ticker.MaxDate);

                // The tick at a time is the last one at or before it.
                var tick = ticker.GetTick(TestQuotes.Day1.AddHours(10).AddMinutes(20));
                var expected = quotes.Ticks.Last(x => x.DateTime <= TestQuotes.Day1.AddHours(10).AddMinutes(20));
                Assert.Equal(expected.DateTime, tick.DateTime);
                Assert.Equal(expected.Bid32, tick.Bid32);
                Assert.Equal(expected.Ask32, tick.Ask32);
                Assert.Same(ticker, tick.Ticker);
                // A time before the first stored tick yields null, never a later tick.
                Assert.Null(ticker.GetTick(TestQuotes.Day1.AddSeconds(-1)));

                // A range crossing midnight, end excluded.
                var range = ticker.GetTicks(TestQuotes.Day2.AddHours(-1), TestQuotes.Day2.AddHours(1)).ToArray();
                // Both the count and the bid sequence are checked against a half-open filter of
                // the source ticks, so a tick exactly at the end time is left out.
                Assert.Equal(16, range.Length);
                Assert.Equal(quotes.Ticks.Where(x => x.DateTime >= TestQuotes.Day2.AddHours(-1) && x.DateTime < TestQuotes.Day2.AddHours(1)).Select(x => x.Bid32), range.Select(x => x.Bid32));

                // Ticks link across hours and days both ways.
                var last = ticker.GetTick(TestQuotes.Day2.AddSeconds(-1));
                // The last tick of the first day links forward to a tick at exactly the start of
                // the second day, so the links cross from one daily block into the next.
                Assert.Equal(TestQuotes.Day2, last.NextTick.DateTime);
                Assert.Equal(last.DateTime, last.NextTick.PrevTick.DateTime);
                Assert.Equal(quotes.Ticks.Length, ticker.GetTicks().Count());
                // Walking PrevTicks back from the final tick visits every earlier tick across the
                // midnight boundary, one fewer than the total.
                Assert.Equal(quotes.Ticks.Length - 1, ticker.GetTick(TestQuotes.Day2.AddDays(1)).PrevTicks.Count());
                // One daily block is expected for each of the two days of test data.
                Assert.Equal(2, ticker.DailyBlocks.Count());
            }
        }

        /// <summary>
        /// Rebuilds the expected bars by grouping ticks on the bar start that reset maps each time
        /// to, using bids only. Open is a group's first bid, close its last, and high and low its
        /// extremes. GroupBy keeps encounter order, so ticks must already be sorted by time. No bar
        /// is expected for an interval without ticks. Volume is compared with the tick count only
        /// when volume is true, because only some callers expect that equality.
        /// </summary>
        static void AssertBars(IEnumerable<Tick> ticks, Func<DateTime, DateTime> reset, Bar[] bars, bool volume)
        {
            var groups = ticks.GroupBy(x => reset(x.DateTime)).ToArray();
            Assert.Equal(groups.Select(x => x.Key), bars.Select(x => x.DateTime));
            Assert.Equal(groups.Select(x => x.First().Bid32), bars.Select(x => x.Open32));
            Assert.Equal(groups.Select(x => x.Max(t => t.Bid32)), bars.Select(x => x.High32));
            Assert.Equal(groups.Select(x => x.Min(t => t.Bid32)), bars.Select(x => x.Low32));
            Assert.Equal(groups.Select(x => x.Last().Bid32), bars.Select(x => x.Close32));
            if (volume)
                Assert.Equal(groups.Select(x => x.Count()), bars.Select(x => x.Volume));
        }

        [Fact]
        public void GeneratedBars_M1H1D1()
        {
            using (var quotes = new TestQuotes())
            {
                // The M1 and H1 resets truncate the time to the minute or the hour; D1 uses the
                // calendar date.
                AssertBars(quotes.Ticks, x => new DateTime(x.Year, x.Month, x.Day, x.Hour, x.Minute, 0), quotes.Bars(Timeframe.M1), false);
                AssertBars(quotes.Ticks, x => new DateTime(x.Year, x.Month, x.Day, x.Hour, 0, 0), quotes.Bars(Timeframe.H1), false);
                AssertBars(quotes.Ticks, x => x.Date, quotes.Bars(Timeframe.D1), false);
                // Bars built straight from ticks count them as volume.
                AssertBars(quotes.Ticks, x => new DateTime(x.Year, x.Month, x.Day, x.Hour, x.Minute / 15 * 15, 0), BarBuilder.Generate(Timeframe.M15, quotes.Ticker.GetTicks()).ToArray(), true);
                // A timeframe that is not a default one is generated on first use.
                AssertBars(quotes.Ticks, x => new DateTime(x.Year, x.Month, x.Day, x.Hour / 2 * 2, 0, 0), quotes.Bars(Timeframe.Get("H2")), false);
            }
        }

        [Fact]
        public void TickRangeRenko_GeneratedFromTicksWithProgress()
        {
            using (var quotes = new TestQuotes())
            {
                ProgressEnumerator progress = null;
                // The callback receives the progress wrapper. Capturing it lets the test read
                // Percents after ToArray has consumed the whole sequence, when it must stand at
                // 100.
                var bars = Timeframe.Get("T5").Generate(quotes.Ticker, x => progress = x).ToArray();
                Assert.Equal(100, progress.Percents);
                var index = 0;
                // The reset ignores the time it is given and maps the n-th tick to the time of
                // tick n / 5 * 5, so ticks 0 to 4 form the first bar and ticks 5 to 9 the second.
                // This works because GroupBy calls reset exactly once per tick, in order.
                AssertBars(quotes.Ticks, x => quotes.Ticks[index++ / 5 * 5].DateTime, bars, true);

                // Range bars close once high - low reaches the width.
                bars = Timeframe.Get("RANGE100").Generate(quotes.Ticker, x => x).ToArray();
                Assert.True(bars.Length > 1);
                // The last bar is excluded because it may close without reaching the full
                // 100-point span.
                Assert.All(bars.Take(bars.Length - 1), x => Assert.Equal(100, x.High32 - x.Low32));

                // Renko bricks are one width tall on the width grid.
                bars = quotes.Bars(Timeframe.Get("RENKO50"));
                Assert.True(bars.Length > 1);
                Assert.All(bars, x => Assert.Equal(50, x.High32 - x.Low32));
                // Low32 % 50 == 0 puts every brick's edges on multiples of 50 points, for example
                // 110150 to 110200.
                Assert.All(bars, x => Assert.Equal(0, x.Low32 % 50));
            }
        }

        [Fact]
        public void Timeframe_ParseAndName()
        {
            // Names are parsed without regard to case and come back in canonical upper case.
            Assert.Equal("M15", Timeframe.Get("m15").Name);
            Assert.Equal("MN", Timeframe.Get("MN1").Name);
            // Default timeframes are shared instances, so Get returns the same object.
            Assert.Same(Timeframe.H4, Timeframe.Get("H4"));
            Assert.Equal("4 Hours", Timeframe.H4.Description);
            // H4 floors to four-hour boundaries counted from midnight: 14:37:05 becomes 12:00.
            Assert.Equal(new DateTime(2020, 1, 6, 12, 0, 0), Timeframe.H4.Reset(null, new DateTime(2020, 1, 6, 14, 37, 5)));
            // W1 resets a Thursday back to the Monday that starts its week.
            Assert.Equal(new DateTime(2020, 1, 6), Timeframe.W1.Reset(null, new DateTime(2020, 1, 9, 14, 0, 0)));
            Assert.True(Timeframe.M5.CompareTo(Timeframe.H1) < 0);
            // Check is expected to report an unusable name by returning something non-null and an
            // acceptable name by null, without throwing. Get on an unknown kind throws instead.
            Assert.Null(Timeframe.Check("H6"));
            Assert.NotNull(Timeframe.Check("M7"));
            Assert.NotNull(Timeframe.Check("X1"));
            Assert.Throws<NotSupportedException>(() => Timeframe.Get("X1"));
        }

        [Fact]
        public void TimeZoneConverter_ShiftsTicks()
        {
            // The "Test" folder defaults to zone 3, so zone 5 shifts every time by two hours.
            using (var quotes = new TestQuotes(5))
            {
                // Shift is the gap between the folder's zone 3 and the chosen zone 5.
                Assert.Equal(TimeSpan.FromHours(2), quotes.Quotes.TimeZoneConverter.Shift);
                var tick = quotes.Ticker.GetTick(TestQuotes.Day1.AddHours(12));
                Assert.Equal(TestQuotes.Day1.AddHours(12), tick.DateTime);
                // _dateTime keeps the stored time and DateTime adds the shift, so a tick stored at
                // 10:00 is read as 12:00.
                Assert.Equal(TestQuotes.Day1.AddHours(10), tick._dateTime);
                // MinDate is shifted as well: Day1 + 2 h here means the first stored tick is at
                // the start of Day1.
                Assert.Equal(TestQuotes.Day1.AddHours(2), quotes.Ticker.MinDate);
                // ToGMT subtracts the whole zone offset, 14:00 − 5 h = 09:00, not just the
                // two-hour Shift.
                Assert.Equal(TestQuotes.Day1.AddHours(9), quotes.Quotes.TimeZoneConverter.ToGMT(TestQuotes.Day1.AddHours(14)));
            }
        }

        [Fact]
        public void Currency_PairParts()
        {
            // Descriptions is static, so this lookup table stays in place for every later test in
            // the process.
            Currency.Descriptions = new Dictionary<string, string> { ["EUR"] = "Euro", ["USD"] = "US Dollar", ["JPY"] = "Japanese Yen" };
            using (var quotes = new TestQuotes())
            {
                var ticker = quotes.Ticker;
                Assert.Equal("EUR", ticker.DirectName);
                Assert.Equal("USD", ticker.CrossName);
                // The description joins the looked-up names of the direct and cross currencies.
                Assert.Equal("Euro to US Dollar exchange rate", ticker.Description);
                // FormatPrice prints the ticker's five decimal places.
                Assert.Equal("1.10003", ticker.FormatPrice(1.10003));
            }
            // GetDescription works on a bare six-letter pair without a ticker.
            Assert.Equal("Japanese Yen to Euro exchange rate", Currency.GetDescription("JPYEUR"));
            // If either currency has no description, no text is built.
            Assert.Null(Currency.GetDescription("XAUUSD"));
            Assert.Same(Currency.Get("EUR"), Currency.EUR);
        }

        [Fact]
        public void Errors_BadLinesUnknownFormatsUnsortedTicksEmptyStorage()
        {
            // A line with only three fields, a seven-digit date or a non-numeric price compiles to
            // null instead of throwing.
            Assert.Null(new TickCompiler("20150708;000001000;1.101070").Compile());
            Assert.Null(new TickCompiler("2015078;000001000;1.1;1.2").Compile());
            Assert.Null(new TickCompiler("20150708;000001000;abc;1.2").Compile());
            Assert.Null(Detect("no quotes here\nnor here\n"));
            // The Alpari converter rejects a line that lacks the time or the ask.
            Assert.Null(new Converter_Alpari().Convert("2015-07-08 1.101070"));

            // A unique folder keeps parallel or repeated runs apart; finally removes it.
            var root = Path.Combine(Path.GetTempPath(), "QuotesTests." + Guid.NewGuid().ToString("N"));
            try
            {
                // Ticks in reverse order stop the reader unless they are to be skipped.
                var file = Path.Combine(root, "ticks.bin");
                Directory.CreateDirectory(root);
                using (var writer = file.CreateFile())
                {
                    new TickCompiler("20200106;100000000;1.10003;1.10007").Compile().Write(writer);
                    // The second tick is an hour earlier than the first, so the file is out of
                    // order.
                    new TickCompiler("20200106;090000000;1.10013;1.10017").Compile().Write(writer);
                }
                // ToArray forces the whole sequence to be read inside the Throws lambda.
                Assert.Throws<NotSupportedException>(() => Importer.ReadAndCorrectTicks(new[] { file }, 5).ToArray());
                Importer.SkipUnsortedTicks = true;
                // With the flag set, only the first, in-order tick survives. finally clears the
                // flag so other tests read with the default behaviour.
                try { Assert.Single(Importer.ReadAndCorrectTicks(new[] { file }, 5)); }
                finally { Importer.SkipUnsortedTicks = false; }

                // A tick with a zero bid is dropped, not divided by.
                var zero = Path.Combine(root, "zero.bin");
                using (var writer = zero.CreateFile())
                {
                    new TickCompiler("20200106;100000000;1.10003;1.10007").Compile().Write(writer);
                    // A Tick is built directly because a zero bid cannot come from the text
                    // format.
                    new Tick { DateTime = new DateTime(2020, 1, 6, 10, 0, 1), Precision = 5, Bid32 = 0, Ask32 = 110007 }.Write(writer);
                }
                // Only the tick with the valid bid is kept.
                Assert.Single(Importer.ReadAndCorrectTicks(new[] { zero }, 5));

                // An empty storage has no tickers and no data.
                var storage = new QuotesStorage(Path.Combine(root, "Empty"));
                Assert.Equal(0, storage.Count);
                var missing = storage["EURUSD"];
                // A missing name yields a Ticker_NotFound placeholder rather than null, so callers
                // can query it without a null check.
                Assert.IsType<Ticker_NotFound>(missing);
                Assert.False(missing.HasData);
                Assert.Null(missing.GetTick(DateTime.Now));
                // Bar queries on the placeholder return an empty sequence.
                Assert.Empty(missing.GetBarsFrom(Timeframe.H1, DateTime.MinValue));

                // Importing nothing leaves no tick files behind, so the folder is no ticker.
                var folder = Path.Combine(root, "Empty", "GBPUSD");
                using (var ticker = new Ticker(storage.Timeframes, folder, 0, storage.TimeZoneConverter))
                {
                    // ImportTicks returns the number of ticks it imported, here zero.
                    Assert.Equal(0, new Importer(ticker, storage.Timeframes).ImportTicks(new Tick[0]));
                    Assert.Null(ticker.GetTick(DateTime.Now));
                    // MaxDate falls back to DateTime.MinValue when nothing is stored.
                    Assert.Equal(DateTime.MinValue, ticker.MaxDate);
                }
                // The folder is not recognized as a ticker because the empty import wrote no tick
                // files.
                Assert.False(Ticker.IsValidFolder(folder));
            }
            finally
            {
                // Deletes recursively, so every file written above goes with the folder.
                Directory.Delete(root, true);
            }
        }
    }
}
