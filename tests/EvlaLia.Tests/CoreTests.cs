/*
 * Drives the core library through xUnit facts: the incremental database and its ORM, indicator
 * maths, typed serialization and stream readers, zstd and 7-Zip, caches, search results, bar files
 * and a splitter that feeds several consumers from one enumeration. The static constructor
 * registers this assembly's IncrementalTable classes with the ORM's class factory before any fact
 * runs, so CoreTrade and CoreMarketTrade can be created and loaded back by type. Each instance
 * creates a fresh temporary folder in its constructor and deletes it in Dispose, and Open builds
 * the chain from disk file to database, session and ORM. The 7-Zip facts start an external
 * program: /usr/bin/7zz when that file exists, otherwise 7z found by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Analysis.DTW;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Incremental;
using EvlaLia.Misc;
using EvlaLia.Reflection;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using EvlaLia.Threads;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// The table name ties stored records to this class; the subclass below uses its own name, and
    /// reloading b as CoreMarketTrade shows the concrete type is kept with the record.
    /// </summary>
    [IncrementalTable("CoreTrades")]
    public class CoreTrade : IncrementalORM.Object
    {
        /// <summary>
        /// Values live in the ORM object's named storage through Get and Set, not in fields, which
        /// lets transactions record the changes.
        /// </summary>
        public string Symbol { get => Get<string>("Symbol"); set => Set("Symbol", value); }
        public double Volume { get => Get<double>("Volume"); set => Set("Volume", value); }
    }

    [IncrementalTable("CoreTrades.Market")]
    public class CoreMarketTrade : CoreTrade
    {
    }

    public class CoreSetting : PropertyAttribute
    {
        public CoreSetting(string name) : base(name, name) { }
        public override bool IsValid(object value) => true;
        /// <summary>
        /// Returning false with the old value means no edit is ever made.
        /// </summary>
        public override bool TryEdit(object oldValue, out object newValue) { newValue = oldValue; return false; }
    }

    public class CoreSettings
    {
        [CoreSetting("Name")] public string Name;
        [CoreSetting("Count")] public int Count;
        [CoreSetting("Size")] public long Size { get; set; }
        [CoreSetting("On")] public bool On;
        [CoreSetting("When")] public DateTime When;
        [CoreSetting("Tags")] public string[] Tags;
        /// <summary>
        /// The fact sets None to null and expects null after reading, so a stored null wins over
        /// this initializer.
        /// </summary>
        [CoreSetting("None")] public string[] None = { "kept only when the stream says so" };
        /// <summary>
        /// Without the attribute, NotSaved is not written, and it reads back as 0.
        /// </summary>
        public int NotSaved;
    }

    /// <summary>
    /// Jobs of the core library: the incremental database and its ORM, indicator maths, settings
    /// serialisation, zstd and 7-Zip, caches, search results and the block files bars live in.
    /// </summary>
    public class CoreTests : IDisposable
    {
        readonly string Folder = Path.Combine(Path.GetTempPath(), "CoreTests." + Guid.NewGuid().ToString("N"));

        static readonly DateTime Day1 = new DateTime(2020, 1, 6, 10, 0, 0);
        static readonly DateTime Day2 = Day1.AddDays(1);
        static readonly DateTime Day3 = Day1.AddDays(2);

        /// <summary>
        /// A static constructor runs once, before the first instance, so the classes are registered
        /// before any Open.
        /// </summary>
        static CoreTests()
        {
            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(CoreTests).Assembly);
        }

        public CoreTests()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }

        static IncrementalORM Open(string path) => new IncrementalORM(new IncrementalDatabase(new IncrementalFile_Disk(path)).OpenSession());

        [Fact]
        public void IncrementalOrm_CommitsReopensAndCutsAtADate()
        {
            var path = Path.Combine(Folder, "db.incremental");
            var orm = Open(path);
            CoreTrade a, b;
            using (var t = orm.BeginTransaction())
            {
                a = orm.Create<CoreTrade>();
                a.Symbol = "EURUSD";
                a.Volume = 1.5;
                b = orm.Create<CoreTrade>(typeof(CoreMarketTrade));
                b.Symbol = "USDJPY";
                // Each commit is stamped with a time, which Cut later uses to choose what to keep.
                t.Commit(Day1);
            }
            using (var t = orm.BeginTransaction())
            {
                a.Volume = 2;
                b.Delete();
                t.Commit(Day2);
            }
            // A transaction with no changes must not grow the file, which the length comparison
            // checks.
            var length = new FileInfo(path).Length;
            using (var t = orm.BeginTransaction()) t.Commit(Day3);
            Assert.Equal(length, new FileInfo(path).Length);   // nothing changed, nothing written

            var reopened = Open(path);
            var trade = Assert.Single(reopened.List<CoreTrade>());
            Assert.Equal(a.ID, trade.ID);
            Assert.Equal("EURUSD", trade.Symbol);
            Assert.Equal(2, trade.Volume);
            // With true as the second argument, asking for the deleted ID gives null.
            Assert.Null(reopened.Get<CoreTrade>(b.ID, true));

            // Cutting at Day1 drops the Day2 commit, so the reopened database again has b and the
            // first volume of 1.5.
            new IncrementalFile_Disk(path).Cut(Day1);
            var cut = Open(path);
            Assert.Equal(1.5, cut.Get<CoreTrade>(a.ID).Volume);
            var market = Assert.IsType<CoreMarketTrade>(cut.Get<CoreTrade>(b.ID));
            Assert.Equal("USDJPY", market.Symbol);

            // IDs go on from the stored generator, not from 1.
            using (var t = cut.BeginTransaction())
            {
                // a and b took the first two IDs, so the next one follows b.
                Assert.Equal(b.ID + 1, cut.Create<CoreTrade>().ID);
                t.Commit(Day2);
            }
        }

        [Fact]
        public void IncrementalMemoryFile_HidesLaterRecordsAndAppendsAfterACut()
        {
            var file = new IncrementalFile_Memory();
            Assert.Empty(file.Load());
            file.Append(Day1, new byte[] { 1 });
            file.Append(Day2, new byte[] { 2 });
            file.Append(Day3, new byte[] { 3 });

            // Setting CutDateTime on a copy hides the Day3 record without removing it, and
            // MinDateTime and MaxDateTime cover only the records left visible.
            var copy = new IncrementalFile_Memory(file.ToArray()) { CutDateTime = Day2 };
            Assert.Equal(new byte[] { 1, 2 }, copy.Load().Select(x => x[0]));
            Assert.Equal(Day1, copy.MinDateTime);
            Assert.Equal(Day2, copy.MaxDateTime);

            // Stepping back in a simulation: cut, load the rest into a new database, go on appending.
            file.Cut(Day1);
            // The cut drops the Day2 and Day3 records; an append after it lands after record 1, so
            // a reload sees 1 then 4.
            Assert.Single(file.Load());
            file.Append(Day3, new byte[] { 4 });
            Assert.Equal(new byte[] { 1, 4 }, new IncrementalFile_Memory(file.ToArray()).Load().Select(x => x[0]));
        }

        [Fact]
        public void IncrementalSession_RefusesNestedTransactionsAndEmptyTableNames()
        {
            var orm = Open(Path.Combine(Folder, "db"));
            using (orm.BeginTransaction())
            {
                // The session's lock is held by the open transaction, so a second one is refused
                // instead of nesting.
                Assert.Throws<NotSupportedException>(() => orm.BeginTransaction());
            }
            Assert.Throws<NotSupportedException>(() => orm.Session[""]);
            // Beginning again succeeds only if disposing the first transaction released the lock.
            using (orm.BeginTransaction()) { }   // the lock was given back
        }

        [Fact]
        public void Calculators_GiveKnownResultsOnAShortSeries()
        {
            var series = new double[] { 1, 2, 3, 4, 5 };
            // Before the window fills, the simple average covers what has come so far: 1, then
            // (1+2)/2 = 1.5, then 2, 3 and 4.
            Assert.Equal(new[] { 1, 1.5, 2, 3, 4 }, new MovingAverage(3).Calculate(series).ToArray());
            // The results fit a factor of 0.5 for a period of 3: 1.5 + 0.5 × (3 − 1.5) = 2.25,
            // then 2.25 + 0.5 × (4 − 2.25) = 3.125.
            Assert.Equal(new[] { 1, 1.5, 2.25, 3.125, 4.0625 }, new MovingAverage(3, MovingAverage.Methods.Exponential).Calculate(series).ToArray());
            // Weights 1, 2, 1 once the window is full.
            Assert.Equal(new[] { 1, 5 / 3.0, 2, 3, 4 }, new MovingAverage(3, MovingAverage.Methods.Symmetrical).Calculate(series).ToArray(), new Close());
            // Weights 1, 2, 3 from the oldest input: the newest weighs most.
            Assert.Equal(new[] { 1, 5 / 3.0, 14 / 6.0, 20 / 6.0, 26 / 6.0 }, new MovingAverage(3, MovingAverage.Methods.Weighted).Calculate(series).ToArray(), new Close());
            // Each input against the average when it came: (1-1)², (2-1.5)², (3-2)² over 3.
            Assert.Equal(Math.Sqrt(1.25 / 3), new StandardDeviation(3).Calculate(series).ElementAt(2), 10);
            // Unlike the standard deviation, this uses the current mean of 2: (|1−2| + |2−2| +
            // |3−2|) / 3 = 2/3.
            Assert.Equal(2 / 3.0, new MeanDeviation(3).Calculate(series).ElementAt(2), 10);

            var minMax = new MovingMinMax(3);
            var result = new List<string>();
            foreach (var x in new double[] { 5, 1, 4, 2, 3 })
            {
                // Window of 3, maximum then minimum: 5 gives 5/5; 5,1 gives 5/1; 5,1,4 gives 5/1;
                // 1,4,2 gives 4/1; 4,2,3 gives 4/2.
                minMax.Add(x);
                result.Add(minMax.Max + "/" + minMax.Min);
            }
            Assert.Equal(new[] { "5/5", "5/1", "5/1", "4/1", "4/2" }, result);
        }

        class Close : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;
            /// <summary>
            /// A constant hash keeps GetHashCode consistent with the tolerant Equals.
            /// </summary>
            public int GetHashCode(double obj) => 0;
        }

        [Fact]
        public void TypeSerializer_SavesAndLoadsMarkedMembers()
        {
            // Count is negative, Size is beyond the int range, and Tags holds null and empty text
            // side by side, so the serializer must keep each distinct.
            var settings = new CoreSettings { Name = "Main", Count = -7, Size = 1L << 40, On = true, When = Day1, Tags = new[] { "a", null, "" }, None = null, NotSaved = 5 };
            var serializer = new TypeSerializer<CoreSettings>();
            byte[] bytes;
            using (var writer = new MemoryWriter(256))
            {
                serializer.Write(writer, settings);
                bytes = writer.ToArray();
            }
            CoreSettings loaded;
            using (var reader = new MemoryReader(bytes)) loaded = serializer.Read(reader);

            Assert.Equal("Main", loaded.Name);
            Assert.Equal(-7, loaded.Count);
            Assert.Equal(1L << 40, loaded.Size);
            Assert.True(loaded.On);
            Assert.Equal(Day1, loaded.When);
            Assert.Equal(new[] { "a", null, "" }, loaded.Tags);
            Assert.Null(loaded.None);
            Assert.Equal(0, loaded.NotSaved);
        }

        [Fact]
        public void Reader_StopsAtTheEndOfWhatWriterWrote()
        {
            byte[] bytes;
            using (var writer = new MemoryWriter(16))
            {
                // The second value is negative, so packing must round-trip signed values.
                writer.WritePackedInt32(300);
                writer.WritePackedInt32(-1);
                writer.Write((string)null);
                writer.WriteBlob(new byte[0]);
                bytes = writer.ToArray();
            }
            using (var reader = new Reader(new MemoryStream(bytes), 4))
            {
                Assert.Equal(300, reader.ReadPackedInt32());
                Assert.Equal(-1, reader.ReadPackedInt32());
                Assert.Null(reader.ReadString());
                Assert.Empty(reader.ReadBlob());
                // After the last item End is true and Position equals the number of bytes written,
                // and reading past the end throws instead of returning zeros.
                Assert.True(reader.End);
                Assert.Equal(bytes.Length, reader.Position);
                Assert.Throws<EndOfStreamException>(() => reader.ReadInt32());
            }
        }

        [Fact]
        public void Zstd_CompressesAndDecompresses()
        {
            // 200 copies of a 23-character line give 4600 highly repetitive bytes, so the packed
            // form must be under 460.
            var data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("EURUSD;1.10000;1.10002\n", 200)));
            byte[] packed;
            using (var compressor = new ZstdLib.Compressor()) packed = compressor.Wrap(data);
            Assert.True(packed.Length < data.Length / 10);

            using (var decompressor = new ZstdLib.Decompressor())
            {
                Assert.Equal(data, decompressor.Unwrap(packed));
                // With the precheck on, a limit of 100 bytes, well below the 4600 to unpack, is
                // refused with ArgumentOutOfRangeException before the library runs.
                Assert.Throws<ArgumentOutOfRangeException>(() => decompressor.Unwrap(packed, 100));
                // Too small a buffer is reported by the library itself when the precheck is off.
                Assert.Throws<InsufficientMemoryException>(() => decompressor.Unwrap(new ArraySegment<byte>(packed), new byte[100], 0, false));
                var broken = (byte[])packed.Clone();
                // The first 8 bytes keep their values and the rest are XORed, so the failure comes
                // from the library reading damaged content.
                for (var i = 8; i < broken.Length; i++) broken[i] ^= 0x5A;
                Assert.Throws<ZstdLib.ZstdException>(() => decompressor.Unwrap(new ArraySegment<byte>(broken), new byte[data.Length], 0, false));
            }
        }

        static string SevenZipProgram => File.Exists("/usr/bin/7zz") ? "/usr/bin/7zz" : "7z";

        [Fact]
        public void SevenZip_ListsAndExtractsAnArchive()
        {
            var source = Path.Combine(Folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "world!");
            var archive = Path.Combine(Folder, "test.zip");
            // -bd turns off 7-Zip's progress indicator; standard output is read to the end before
            // WaitForExit, so a full pipe can't block the child process.
            using (var process = Process.Start(new ProcessStartInfo(SevenZipProgram, "a -bd \"" + archive + "\" a.txt sub") { WorkingDirectory = source, UseShellExecute = false, RedirectStandardOutput = true }))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            var zip = new SevenZip(SevenZipProgram);
            var files = zip.ListContent(archive).Where(x => !x.IsFolder).OrderBy(x => x.Path).ToArray();
            // Path.Combine gives the platform's separator, matching how the listing reports nested
            // paths.
            Assert.Equal(new[] { "a.txt", Path.Combine("sub", "b.txt") }, files.Select(x => x.Path));
            // 5 and 6 are the lengths of "hello" and "world!".
            Assert.Equal(new long[] { 5, 6 }, files.Select(x => x.Size));

            var output = Path.Combine(Folder, "output");
            zip.Extract(archive, output);
            Assert.Equal("world!", File.ReadAllText(Path.Combine(output, "sub", "b.txt")));
        }

        [Fact]
        public void SevenZip_SkipsOtherFilesAndFailsOnABrokenArchive()
        {
            var zip = new SevenZip(SevenZipProgram);
            var text = Path.Combine(Folder, "a.txt");
            File.WriteAllText(text, "not an archive");
            // A plain text file lists as empty rather than failing.
            Assert.Empty(zip.ListContent(text));

            var broken = Path.Combine(Folder, "broken.7z");
            File.WriteAllText(broken, "not an archive either");
            // ToArray is needed to run the lazy listing, since the error is raised only while
            // enumerating.
            Assert.Throws<NotSupportedException>(() => zip.ListContent(broken).ToArray());
        }

        [Fact]
        public void Cache_DropsEntriesAfterTheyExpire()
        {
            // Entries expire after 100 ms; a null key is not stored, so reading it gives null.
            using (var cache = new Cache(TimeSpan.FromMilliseconds(100)))
            {
                cache["a"] = new byte[] { 1 };
                cache[null] = new byte[] { 2 };
                Assert.Equal(new byte[] { 1 }, cache["a"]);
                Assert.Null(cache[null]);
                var until = DateTime.Now.AddSeconds(5);
                while (cache["a"] != null && DateTime.Now < until) Thread.Sleep(20);
                Assert.Null(cache["a"]);
            }
        }

        [Fact]
        public void CacheDictionary_EmptiesWhenFullOrShortOfMemory()
        {
            // With a limit of 2 the third entry still fits, giving a count of 3; the fourth
            // empties the cache and then adds d, so the count is checked before each insert.
            var cache = new CacheDictionary<string, int>(2);
            cache["a"] = 1;
            cache["b"] = 2;
            cache["c"] = 3;
            Assert.Equal(3, cache.Count);
            cache["d"] = 4;
            Assert.Equal(new[] { "d" }, cache.Keys);

            MemoryManager.OnOutOfMemoryException();
            Assert.Equal(0, cache.Count);
        }

        [Fact]
        public void SearchResults_KeepTheBestN()
        {
            var results = new SearchResults { MaxCount = 3 };
            // Only the 3 smallest distances are kept, in ascending order, and Worst is the largest
            // of them.
            foreach (var distance in new double[] { 5, 1, 4, 2, 3 }) results.Add(new SearchResult(Day1.AddDays(distance), distance));
            Assert.Equal(new double[] { 1, 2, 3 }, results.Select(x => x.Distance));
            Assert.Equal(3, results.Worst.Distance);
            results.Remove(results.First());
            Assert.Equal(2, results.Count);
        }

        /// <summary>
        /// Each bar is one minute after the previous one, with prices derived from close, so a
        /// bar's expected contents can be rebuilt from its index.
        /// </summary>
        static Bar M1(int minute, int close) => new Bar(Day1.AddMinutes(minute), 5, close, close + 2, close - 2, close);

        [Fact]
        public void BarFile_ImportsFindsAndUpdatesBars()
        {
            var path = Path.Combine(Folder, "M1");
            using (var file = new BarFile(path))
            {
                Assert.False(file.Exists);
                // Close prices repeat every 300 bars; the 3000 bars are split across 3 blocks.
                file.Import(Enumerable.Range(0, 3000).Select(i => M1(i, 110000 + i % 300)));
                Assert.True(file.Exists);
                Assert.Equal(3, file.Blocks.Length);
            }
            using (var file = new BarFile(path))
            {
                var all = file.ToArray();
                Assert.Equal(3000, all.Length);
                Assert.All(all, bar =>
                {
                    var expected = M1(bar.Index, 110000 + bar.Index % 300);
                    // M1 leaves Index unset, while the file numbers bars by position, so the index
                    // is copied before the deep comparison.
                    expected.Index = bar.Index;
                    Assert.True(bar.IsDeepEqualTo(expected));
                });
                Assert.Equal(Enumerable.Range(0, 3000), all.Select(x => x.Index));

                // From: ascending from the time; To: backwards from it, both inclusive.
                Assert.Equal(new[] { 1500, 1501 }, file.From(Day1.AddMinutes(1500)).Take(2).Select(x => x.Index));
                // 30 seconds past minute 1024 falls inside bar 1024, so To starts there and goes
                // back to 1023.
                Assert.Equal(new[] { 1024, 1023 }, file.To(Day1.AddMinutes(1024).AddSeconds(30)).Take(2).Select(x => x.Index));
                Assert.Empty(file.To(Day1.AddMinutes(-1)));
                Assert.Empty(file.From(Day1.AddMinutes(3000)));

                // A stored bar is replaced and a new one is added at the end.
                file.Update(new[] { M1(3000, 120000), M1(10, 100000) });
                Assert.Equal(3001, file.Count());
                Assert.Equal(100000, file.From(Day1.AddMinutes(10)).First().Close32);
                Assert.Equal(120000, file.To(Day1.AddMinutes(5000)).First().Close32);
            }
        }

        [Fact]
        public void EnumerableSplitter_FeedsEveryConsumerInOnePass()
        {
            var passes = 0;
            // The local iterator counts its own enumerations, so a count of 1 proves the splitter
            // read the source only once.
            IEnumerable<int> Source()
            {
                passes++;
                for (var i = 1; i <= 10000; i++) yield return i;
            }
            var sums = new long[3];
            using (var done = new CountdownEvent(sums.Length))
            using (var splitter = new EnumerableSplitter<int>(Source()))
            {
                for (var c = 0; c < sums.Length; c++)
                {
                    var index = c;
                    var sequence = splitter.GetEnumerator();
                    // The last consumer stops early and must not hold the pass back.
                    Background.Run(() => sums[index] = index == 2 ? sequence.Take(10).Sum() : sequence.Sum(x => (long)x), ex => done.Signal());
                }
                // Split runs the single pass only after all three enumerators have been taken.
                splitter.Split();
                Assert.True(done.Wait(10000));
            }
            Assert.Equal(1, passes);
            // The sum of 1 to 10000 is 50005000, and the first 10 numbers sum to 55.
            Assert.Equal(new long[] { 50005000, 50005000, 55 }, sums);
        }
    }
}
