using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Import;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// A temporary quotes storage "Test" with one ticker, EURUSD, holding two days of made-up ticks
    /// (eight an hour) that the program's TickCompiler parses and its Importer imports.
    /// </summary>
    internal sealed class TestQuotes : IDisposable
    {
        public static readonly DateTime Day1 = new DateTime(2020, 1, 6);
        public static readonly DateTime Day2 = Day1.AddDays(1);
        static readonly int[] Wiggle = { 0, 7, -3, 5, 2, -6, 9, 1 };

        public readonly string Root = Path.Combine(Path.GetTempPath(), "TestQuotes." + Guid.NewGuid().ToString("N"));
        public readonly string StorageFolder;
        /// <summary>
        /// The imported ticks as compiled, oldest first.
        /// </summary>
        public readonly Tick[] Ticks;
        QuotesStorage _quotes;

        public TestQuotes(int timeZone = 3)
        {
            StorageFolder = Path.Combine(Root, "Test");
            Directory.CreateDirectory(StorageFolder);
            File.WriteAllText(Path.Combine(StorageFolder, "TimeZone"), timeZone.ToString());
            Ticks = Lines().Select(x => new TickCompiler(x).Compile()).ToArray();

            var storage = new QuotesStorage(StorageFolder);
            var folder = Path.Combine(StorageFolder, "EURUSD");
            using (var ticker = new Ticker(storage.Timeframes, folder, 0, storage.TimeZoneConverter))
            using (var importer = new Importer(ticker, storage.Timeframes))
            {
                importer.ImportTicks(Ticks);
                importer.GenerateTimeframes();
            }
            // The other timeframes are finished on background threads after GenerateTimeframes.
            foreach (var timeframe in Timeframe.DefaultTimeframes)
                Until(() => File.Exists(Path.Combine(folder, timeframe.Name + ".index")));
        }

        public QuotesStorage Quotes => _quotes ?? (_quotes = new QuotesStorage(StorageFolder));
        public Ticker Ticker => Quotes["EURUSD"];

        /// <summary>
        /// "YYYYMMDD;HHMMSSmmm;bid;ask" lines at :00, :07:30, :15, ... of every hour of both days.
        /// Every price ends in an odd digit, so all ticks get precision 5.
        /// </summary>
        static IEnumerable<string> Lines()
        {
            for (var day = 0; day < 2; day++)
                for (var hour = 0; hour < 24; hour++)
                    for (var k = 0; k < 8; k++)
                    {
                        var time = Day1.AddDays(day).AddHours(hour).AddSeconds(k * 450);
                        var bid = 110003 + 10 * (day * 50 + hour * 2 + Wiggle[k]);
                        yield return time.ToString("yyyyMMdd;HHmmssfff") + ";" + Price(bid) + ";" + Price(bid + 4);
                    }
        }

        static string Price(int value32) => (value32 / 100000) + "." + (value32 % 100000).ToString("00000");

        /// <summary>
        /// The ticker's bars, waiting while the program generates them in the background.
        /// </summary>
        public Bar[] Bars(Timeframe timeframe)
        {
            Bar[] bars = null;
            Until(() => (bars = Ticker.GetBarsFrom(timeframe, DateTime.MinValue).ToArray()).Length > 0);
            return bars;
        }

        public static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        public void Dispose()
        {
            _quotes?.Dispose();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
