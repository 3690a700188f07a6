/*
 * Builds a quote data set whose download folder already holds unpacked files, as a finished
 * download leaves them, then drives the set's import through OnDownloaded and checks readiness,
 * sizes, the downloads still offered and the imported ticks and bars. Downloaded is the shared
 * setup for both tests and hands back the DownloadManager, which each test disposes itself.
 * TestQuotes supplies the root folder and the ticks of two days, which the set is later compared
 * against.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Windows.Data;
using EvlaLia.Windows.Data.Sets;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// Quote data sets: choosing downloads by date, importing what the download manager fetched,
    /// deleting a set.
    /// </summary>
    public class DataSetTests
    {
        /// <summary>
        /// A set "Quotes.Test" whose index lists EURUSD's precision and one daily block a day of
        /// source, each file lying unpacked in the download folder as DownloadTask leaves it.
        /// </summary>
        static DataSet_Quotes Downloaded(TestQuotes source, out DownloadManager manager)
        {
            var set = new DataSet_Quotes(Path.Combine(source.Root, "Quotes.Test"));
            // The manager gets a null client; no test here sets IsActive, so it only lends the set
            // its Error and its folder.
            manager = new DownloadManager(Path.Combine(set.Folder, ".downloads"), set.Name, null);
            var files = new Dictionary<string, byte[]>
            {
                ["Ticks.precision"] = Encoding.ASCII.GetBytes("5"),
                ["Ticks.20200106"] = TickDayBlock.Generate(source.Ticks.Where(x => x.DateTime.Date == TestQuotes.Day1)),
                ["Ticks.20200107"] = TickDayBlock.Generate(source.Ticks.Where(x => x.DateTime.Date == TestQuotes.Day2)),
            };
            foreach (var file in files)
            {
                // Each file is given a size of 1000, so the three files add up to the 3000 that
                // DownloadedSize reports once they are imported.
                var download = new Download { Path = "Quotes/Test/EURUSD/" + file.Key + ".gz", Size = 1000 };
                set.Add(download);
                // The block is written at the download's UnpackedPath under .downloads, the same
                // place the import later reads from.
                Path.Combine(set.Folder, ".downloads", download.UnpackedPath).CreatePath().WriteAllBytes(file.Value);
            }
            return set;
        }

        [Fact]
        public void Download_ChoosesByDateAndImportsWhenTheManagerIsDone()
        {
            using (var source = new TestQuotes())
            {
                var set = Downloaded(source, out var manager);
                var eurusd = set.Tickers.Single();
                Assert.Equal(new[] { "2020-01-06", "2020-01-07" }, set.Dates);
                // A one-day range returns the precision file together with that day's block, so
                // the precision file comes with any range asked for.
                Assert.Equal(new[] { "Ticks.precision", "Ticks.20200107" }, eurusd.DownloadsInRange("2020-01-07", "2020-01-07").Select(x => x.UnpackedName));

                // While the manager still has work (here an error to retry), files wait in its folder.
                manager.Error = "timeout";
                // OnDownloaded is called directly here, in place of the manager's event.
                set.OnDownloaded(manager, null, null);
                Assert.False(set.IsReady);

                manager.Error = null;
                // With the error cleared, the same call now imports the waiting files.
                set.OnDownloaded(manager, null, null);
                manager.Dispose();

                Assert.True(set.IsReady);
                // Three files of 1000 each give 3000.
                Assert.Equal(3000, set.DownloadedSize);
                // Once imported, nothing in the range is offered for download.
                Assert.Empty(eurusd.DownloadsInRange("2020-01-06", "2020-01-07"));
                var ticker = set.Quotes["EURUSD"];
                Assert.Equal(source.Ticks.Select(x => x.Bid32), ticker.GetTicks().Select(x => x.Bid32));
                // The two days of ticks give 48 hourly bars.
                Assert.Equal(48, ticker.GetBarsFrom(Timeframe.H1).Count());
                set.Dispose();
            }
        }

        [Fact]
        public void Delete_RemovesTheDataAndOffersTheDownloadsAgain()
        {
            using (var source = new TestQuotes())
            {
                var set = Downloaded(source, out var manager);
                set.OnDownloaded(manager, null, null);
                manager.Dispose();
                Assert.True(set.IsReady);

                // Delete removes the imported data, so the folder size, the downloaded size and
                // readiness all drop back.
                set.Delete();
                Assert.Equal(0, set.FolderSize);
                Assert.Equal(0, set.DownloadedSize);
                Assert.False(set.IsReady);
                // All three files, including the precision file, are offered again after deleting.
                Assert.Equal(3, set.Tickers.Single().DownloadsInRange("2020-01-06", "2020-01-07").Count());
            }
        }
    }
}
