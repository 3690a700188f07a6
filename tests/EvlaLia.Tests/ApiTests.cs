using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Import;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Simulations.Api;
using EvlaLia.Data.Simulations.Lessons;
using EvlaLia.Stubs;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// ApiClient against the local stand-in server, started on a free loopback port over a data
    /// folder made here.
    /// </summary>
    public class ApiTests : IDisposable
    {
        /// <summary>
        /// Users.txt below holds the same digest, and the tests sign in with it, so the two must
        /// stay equal.
        /// </summary>
        const string Digest = "5f4dcc3b5aa765d61d8327deb882cf99";
        /// <summary>
        /// A fresh folder for each test instance, so tests running in turn never share data.
        /// Dispose deletes it.
        /// </summary>
        readonly string Folder = Path.Combine(Path.GetTempPath(), "ApiTests." + Guid.NewGuid().ToString("N"));
        readonly ApiServer Server;
        readonly string Address;
        /// <summary>
        /// Both ticks fall on the day of the Ticks.20240102 file written below. The import test
        /// compares them by Bid32.
        /// </summary>
        readonly Tick[] Ticks = new[] { "20240102;080000000;1.10501;1.10511", "20240102;080500000;1.10523;1.10533" }.Select(x => new TickCompiler(x).Compile()).ToArray();

        public ApiTests()
        {
            var data = Path.Combine(Folder, "Data");
            Directory.CreateDirectory(Path.Combine(data, "Files/Quotes/Test/EURUSD"));
            File.WriteAllText(Path.Combine(data, "Users.txt"), "# users\ntrader " + Digest + "\n");
            // One category, one lesson and one exercise. The lessons test expects key a1.1 from
            // lesson a1 and exercise number 1, and a duration of 12:00 - 08:00 = 4 hours.
            File.WriteAllText(Path.Combine(data, "Lessons.txt"), "C|Basics|Lesson|http://127.0.0.1/help\nL|a1|Trend\nE|a1|1|EURUSD|2024-01-02 08:00:00|2024-01-02 12:00:00\n");
            // The paths under Files match the two index entries that
            // DownloadUrl_OfAnIndexedFile_IsFetchedAndImported expects.
            File.WriteAllBytes(Path.Combine(data, "Files/Quotes/Test/EURUSD/Ticks.20240102.gz"), Gzip(TickDayBlock.Generate(Ticks)));
            File.WriteAllBytes(Path.Combine(data, "Files/Quotes/Test/EURUSD/Ticks.precision.gz"), Gzip(Encoding.ASCII.GetBytes("5")));
            Directory.CreateDirectory(Path.Combine(data, "Languages"));
            File.WriteAllText(Path.Combine(data, "Languages.txt"), "# languages\n1|English\n2|Deutsch\n");
            // LoadLanguage(2) is expected to give only "File | Datei\n", without the first line.
            File.WriteAllText(Path.Combine(data, "Languages/2.txt"), "# German\nFile | Datei\n");

            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Server = new ApiServer(data, Path.Combine(Folder, "Run"));
            Server.Start(port);
            Address = "127.0.0.1:" + port + "/Simulator/";
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Without a login and password the client is not signed in, which GetDownloadUrl refuses.
        /// </summary>
        ApiClient Client(string login = null, string password = null) => new ApiClient(Address, login, password) { Product = "EvlaLia test", IID = "iid", HID = "hid", Demo = true };

        /// <summary>
        /// Waits at most 30 seconds, so a server that never answers fails the test instead of
        /// hanging it. If Fail has set an exception, Result rethrows it wrapped in an
        /// AggregateException.
        /// </summary>
        static T Await<T>(Action<TaskCompletionSource<T>> start)
        {
            var result = new TaskCompletionSource<T>();
            start(result);
            Assert.True(result.Task.Wait(TimeSpan.FromSeconds(30)), "no answer");
            return result.Task.Result;
        }

        /// <summary>
        /// Turns an error callback into a faulted task, so an unexpected error fails the test with
        /// its message.
        /// </summary>
        static Action<string> Fail<T>(TaskCompletionSource<T> result) => error => result.SetException(new Exception(error));

        static byte[] Gzip(byte[] bytes)
        {
            using (var memory = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray, or the compressed data is
                // incomplete.
                using (var gzip = new GZipStream(memory, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
                return memory.ToArray();
            }
        }

        static byte[] Gunzip(byte[] bytes)
        {
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var memory = new MemoryStream())
            {
                gzip.CopyTo(memory);
                return memory.ToArray();
            }
        }

        [Fact]
        public void SignIn_AcceptsTheRightPasswordAndRefusesAWrongOne()
        {
            var client = Client();

            // Success gives an empty string. A refusal gives its message through the same
            // callback.
            Assert.Equal("", Await<string>(r => client.LoginAsync("trader", Digest, r.SetResult)));

            var error = Await<string>(r => client.LoginAsync("trader", "0000", r.SetResult));
            Assert.Equal("Wrong login or password.", error);
        }

        /// <summary>
        /// The index line gives path and size; the URL the server gives for them is fetched and
        /// gunzipped, as DownloadTask does, and the day is imported into a ticker.
        /// </summary>
        [Fact]
        public void DownloadUrl_OfAnIndexedFile_IsFetchedAndImported()
        {
            string index;
            using (var web = new WebClient())
                index = Encoding.UTF8.GetString(Gunzip(web.DownloadData("http://" + Address.Replace("Simulator/", "") + "EvlaLia.Index.gz")));
            // Each index line is "path size". The size is passed on to GetDownloadUrl.
            var lines = index.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(' ')).ToArray();
            Assert.Equal(new[] { "Quotes/Test/EURUSD/Ticks.20240102.gz", "Quotes/Test/EURUSD/Ticks.precision.gz" }, lines.Select(x => x[0]));

            var client = Client("trader", Digest);
            var files = new Dictionary<string, string>();
            foreach (var line in lines)
            {
                var url = Await<string>(r => client.GetDownloadUrl(line[0], long.Parse(line[1]), r.SetResult, Fail(r)));
                // Dropping ".gz" gives the names Ticker.Update is handed, e.g. "Ticks.20240102"
                // and "Ticks.precision".
                var name = Path.GetFileNameWithoutExtension(line[0]);
                files[name] = Path.Combine(Folder, name);
                using (var web = new WebClient())
                    File.WriteAllBytes(files[name], Gunzip(web.DownloadData(url)));
            }

            var store = Path.Combine(Folder, "Store");
            var storage = new QuotesStorage(store);
            // The ticker is disposed before a fresh QuotesStorage reads the imported day back.
            using (var ticker = new Ticker(storage.Timeframes, Path.Combine(store, "EURUSD"), 0, storage.TimeZoneConverter))
                ticker.Update(files, storage.TimeZoneConverter);
            var imported = new QuotesStorage(store)["EURUSD"].GetTicks().ToArray();
            Assert.Equal(Ticks.Select(x => x.Bid32), imported.Select(x => x.Bid32));

            // A file the server lacks answers 500: the downloader reports an error, not a file.
            var result = new TaskCompletionSource<string>();
            var downloader = new EvlaLia.Windows.Data.IsolatedDownloader("http://" + Address.Replace("Simulator/", "") + "Files/Quotes/Test/EURUSD/Ticks.20240103.gz", Path.Combine(Folder, "missing.download"), null);
            downloader.Downloaded += (sender, e) => result.TrySetResult(e.ErrorMessage);
            downloader.DownloadAsync();
            Assert.True(result.Task.Wait(TimeSpan.FromSeconds(60)));
            Assert.Contains("HTTP request failed", result.Task.Result);
        }

        /// <summary>
        /// Refusals and a refused URL thrown by the callback both reach the error callback, which
        /// is what fails a DownloadTask.
        /// </summary>
        [Fact]
        public void DownloadUrl_Errors_ReachTheErrorCallback()
        {
            Assert.Equal("Please sign in to download data.", Await<string>(r => Client().GetDownloadUrl("Quotes/Test/EURUSD/Ticks.20240102.gz", 1, url => r.SetResult("ok"), r.SetResult)));

            var client = Client("trader", Digest);
            Assert.StartsWith("No such file", Await<string>(r => client.GetDownloadUrl("Quotes/Test/EURUSD/Ticks.20240103.gz", 1, url => r.SetResult("ok"), r.SetResult)));
            // An exception thrown by the success callback reaches the error callback as its
            // message.
            Assert.Equal("Invalid download url", Await<string>(r => client.GetDownloadUrl("Quotes/Test/EURUSD/Ticks.20240102.gz", 1, url => throw new NotSupportedException("Invalid download url"), r.SetResult)));
        }

        [Fact]
        public void Languages_AreListed_AndOneIsLoaded()
        {
            var client = Client();
            var languages = Await<IEnumerable<KeyValuePair<int, string>>>(r => client.LoadLanguages(r.SetResult, Fail(r)));
            Assert.Equal(new[] { 1, 2 }, languages.Select(x => x.Key));
            Assert.Equal("Deutsch", languages.Last().Value);

            Assert.Equal("File | Datei\n", Await<string>(r => client.LoadLanguage(2, r.SetResult, Fail(r))));
            // An unknown language id gives its message through the error callback, which here also
            // completes the task.
            Assert.Equal("No such language.", Await<string>(r => client.LoadLanguage(3, r.SetResult, r.SetResult)));
        }

        [Fact]
        public void Lessons_AreListed_AndALessonGetsItsExercises()
        {
            var client = Client();
            var category = Await<IEnumerable<Category>>(r => client.LoadLessons(r.SetResult, Fail(r))).Single();
            var lesson = category.Lessons.Single();
            Assert.Equal(new[] { "Basics", "http://127.0.0.1/help", "a1", "Trend" }, new[] { category.Name, category.Url, lesson.ID, lesson.Name });
            Assert.Same(category, lesson.Category);

            // A lesson's exercises are only read after LoadLesson.
            Await<bool>(r => client.LoadLesson(lesson, () => r.SetResult(true), Fail(r)));

            var exercise = lesson.Exercises.Single();
            Assert.Equal("a1.1", exercise.Key);
            Assert.Equal("EURUSD", exercise.Ticker);
            Assert.Equal(TimeSpan.FromHours(4), exercise.Duration);
        }

        /// <summary>
        /// The menus are built in the callbacks, so they must run through the caller's context.
        /// </summary>
        [Fact]
        public void Callbacks_ArePostedToTheCallersContext()
        {
            var context = new RecordingContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var client = Client();
                // A wrong password still calls the callback once, which is enough to see which
                // context it ran in.
                var thread = Await<SynchronizationContext>(r => client.LoginAsync("trader", "0000", e => r.SetResult(SynchronizationContext.Current)));
                Assert.Same(context, thread);
                // Exactly one Post per call: the callback goes through the context once, not
                // twice.
                Assert.Equal(1, context.Posts);
            }
            finally
            {
                // Restored so the recording context does not leak into later tests on this thread.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        class RecordingContext : SynchronizationContext
        {
            public int Posts;

            public override void Post(SendOrPostCallback callback, object state)
            {
                Interlocked.Increment(ref Posts);
                // The callback runs on a pool thread that reports this context. Assert.Same
                // therefore only passes if the callback went through Post.
                ThreadPool.QueueUserWorkItem(x =>
                {
                    SetSynchronizationContext(this);
                    callback(state);
                });
            }
        }
    }
}
