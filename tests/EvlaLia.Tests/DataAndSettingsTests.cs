using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EvlaLia.Data.Simulations.Api;
using EvlaLia.Misc;
using EvlaLia.Reflection;
using ApiServer = EvlaLia.Stubs.ApiServer;
using EvlaLia.Windows;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Data;
using EvlaLia.Windows.Data.Sets;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// The DATA menu's data sets, and the SETTINGS and HELP menus' languages, colours,
    /// shortcuts, sounds and updates, through the program's own classes. The stand-in
    /// server runs over a copy of its data folder holding one set of one ticker.
    /// </summary>
    public class DataAndSettingsTests : IDisposable
    {
        const string Password = "e44a80898e9cc516710c449d0a9ed1c8";
        static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;
        readonly string Folder = Path.Combine(Path.GetTempPath(), "DataAndSettingsTests." + Guid.NewGuid().ToString("N"));
        readonly string Served;
        readonly ApiServer Server;
        readonly int Port;

        static DataAndSettingsTests()
        {
            // Program.Settings is shared with the other tests; it is made only when none has been.
            var settings = typeof(Program).GetProperty("Settings");
            lock (typeof(Program))
                if (settings.GetValue(null) == null)
                    settings.SetValue(null, new Settings(Path.Combine(Path.GetTempPath(), "DataAndSettingsTests.Settings")));
        }

        public DataAndSettingsTests()
        {
            Served = Path.Combine(Folder, "Served");
            Path.Combine(Output, "Data", "Languages").CopyDirectory(Path.Combine(Served, "Languages"), true);
            Path.Combine(Output, "Data", "Files", "Quotes", "Forex", "EURUSD").CopyDirectory(Path.Combine(Served, "Files", "Quotes", "Forex", "EURUSD"), true);
            foreach (var name in new[] { "Users.txt", "Languages.txt", "changelog.txt" })
                File.Copy(Path.Combine(Output, "Data", name), Path.Combine(Served, name));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new ApiServer(Served, Path.Combine(Folder, "Run"));
            Server.Start(Port);
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(Folder, true); } catch { }
        }

        ApiClient Api() => new ApiClient("127.0.0.1:" + Port + "/Simulator/", "demo", Password) { Product = "EvlaLia test", IID = "iid", HID = "hid", Demo = true };

        static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < deadline)
                Thread.Sleep(50);
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// The DATA menu refreshes the index from the server. The set's downloads are queued as the
        /// download dialog queues them; a file the server lacks fails the manager and lowers the
        /// threads; the status bar's retry then finishes the download, the set is imported and,
        /// once activated, is the active set after a restart.
        /// </summary>
        [Fact]
        public void DataSet_IsListedDownloadedRetriedAndActivated()
        {
            var data = Path.Combine(Folder, "EvlaLiaData");
            var lacking = Path.Combine(Served, "Files", "Quotes", "Forex", "EURUSD", "Ticks.20240308.gz");
            File.Move(lacking, lacking + ".away");

            var manager = new DataManager(data, Api());
            string error = null;
            var indexUrl = Program.Settings["DataIndexUrl"];
            Program.Settings["DataIndexUrl"] = "http://127.0.0.1:" + Port + "/EvlaLia.Index.gz";
            manager.UpdateIndex(() => { }, e => error = e);
            Program.Settings["DataIndexUrl"] = indexUrl;
            Assert.Null(error);
            var set = manager.Get<DataSet_Quotes>("Quotes.Forex");
            Assert.Equal(new[] { "Quotes.Demo", "Quotes.Forex" }, manager.Select(x => x.Name));
            Assert.Equal(new[] { "EURUSD" }, set.Tickers.Select(x => x.Name));
            Assert.False(set.IsReady);

            var downloaded = new ManualResetEventSlim();
            manager.DataSetDownloaded += (sender, args) => downloaded.Set();
            var downloads = manager.GetDownloadManager(set);
            var settings = Program.Settings;
            settings.DownloadThreads = 3;
            downloads.Add(set.Tickers.SelectMany(x => x.DownloadsInRange(set.Dates.First(), set.Dates.Last())));
            downloads.IsActive = true;
            WaitFor(() => downloads.Error != null);
            Assert.StartsWith("No such file", downloads.Error);
            Assert.Same(downloads, manager.ActiveDownloadManager);
            // Other test classes may have put their own Program.Settings in place meanwhile.
            if (Program.Settings == settings)
                Assert.Equal(2, settings.DownloadThreads);

            File.Move(lacking + ".away", lacking);
            downloads.Error = null;
            downloads.IsActive = true;
            Assert.True(downloaded.Wait(TimeSpan.FromSeconds(60)));
            Assert.Null(manager.ActiveDownloadManager);
            Assert.True(set.IsReady);
            Assert.Equal(set.TotalSize, set.DownloadedSize);
            Assert.Equal(2, set.Quotes["EURUSD"].GetTicks().Select(x => x.DateTime.Date).Distinct().Count());

            manager.Activate(set);
            manager.Dispose();
            using (var restarted = new DataManager(data, Api()))
                Assert.Equal("Quotes.Forex", restarted.ActiveQuotesDataSet.Name);
        }

        /// <summary>
        /// Cancelling drops the queue and the error, so the status bar no longer shows a download.
        /// </summary>
        [Fact]
        public void Download_Cancelled_LeavesNothingToDownload()
        {
            using (var downloads = new DownloadManager(Path.Combine(Folder, "Quotes.Forex", ".downloads"), "Quotes.Forex", Api()))
            {
                Assert.True(downloads.Add(new[] { new Download { Path = "Quotes/Forex/EURUSD/Ticks.20240307.gz", Size = 10306 } }));
                downloads.Error = "Download timeout";
                Assert.True(downloads.IsDownloading);

                downloads.Cancel();
                Assert.False(downloads.IsDownloading);
                Assert.Empty(downloads.Downloads);
                Assert.Equal(0, downloads.TotalSize);
            }
        }

        /// <summary>
        /// Files that end together end the download once: each gives one DownloadFinished, and
        /// only the last one's handler, however long the one before takes, finds nothing left.
        /// </summary>
        [Fact]
        public void Download_OfSeveralFiles_EndsOnce()
        {
            var files = Directory.GetFiles(Path.Combine(Served, "Files", "Quotes", "Forex", "EURUSD"));
            int finished = 0, ends = 0;
            using (var downloads = new DownloadManager(Path.Combine(Folder, "Quotes.Forex", ".downloads"), "Quotes.Forex", Api()))
            {
                downloads.DownloadFinished += (sender, args) =>
                {
                    // As the data manager imports before it asks whether the download is over.
                    Thread.Sleep(500);
                    if (!downloads.IsDownloading) Interlocked.Increment(ref ends);
                    Interlocked.Increment(ref finished);
                };
                Program.Settings.DownloadThreads = 5;
                downloads.Add(files.Select(x => new Download { Path = "Quotes/Forex/EURUSD/" + Path.GetFileName(x), Size = new FileInfo(x).Length }));
                downloads.IsActive = true;
                WaitFor(() => finished == files.Length);
                Thread.Sleep(1000);
            }
            Assert.Equal((files.Length, 1), (finished, ends));
        }

        /// <summary>
        /// A language loaded from the server is saved and, after the restart, translates the menu
        /// keys; the keys it has are the program's own. A key it lacks shows the text given and is
        /// kept for the translators.
        /// </summary>
        [Fact]
        public void Language_LoadedFromTheServer_TranslatesAfterTheRestart()
        {
            var result = new TaskCompletionSource<string>();
            Api().LoadLanguage(2, result.SetResult, result.SetResult);
            Assert.True(result.Task.Wait(TimeSpan.FromSeconds(30)));

            var translator = EvlaLia.Extentions.Translator;
            var languages = Languages.All;
            try
            {
                var folder = Path.Combine(Folder, "Languages");
                var fallback = Settings.StaticFolder.CombinePath("Languages");
                Languages.Load(folder, fallback);
                Languages.Save(2, result.Task.Result);
                Languages.Load(folder, fallback);

                var german = Languages.All[2];
                Assert.Equal("&DATEI", german["&FILE", "Menu.File"]);
                Assert.Equal("Download abbrechen", german["Cancel download", "Toolbar.CancelDownload"]);
                Assert.All(german.Select(x => x.Key), key => Assert.NotNull(Languages.All[1].Get(key)));

                Assert.Equal("Shown text", german["Shown text", "No.Such.Key"]);
                Assert.Contains("No.Such.Key|Shown text", Languages.All.UnknownKeys);
            }
            finally
            {
                EvlaLia.Extentions.Translator = translator;
                typeof(Languages).GetProperty("All").SetValue(null, languages);
            }
        }

        /// <summary>
        /// Colours edited in the dialog are written under the scheme's name and read back; a built-in
        /// scheme is read from the program's folder.
        /// </summary>
        [Fact]
        public void ColorScheme_Edited_IsSavedUnderItsNameAndReadBack()
        {
            var settings = new Settings(Path.Combine(Folder, "Settings"));
            settings.ColorSchemeName = "Green and Red";
            Assert.Equal(System.Drawing.Color.FromArgb(255, 255, 255).ToArgb(), settings.ColorScheme.BackgroundColor.ToArgb());

            var name = "Test " + Guid.NewGuid().ToString("N");
            settings.ColorSchemeName = name;
            settings.ColorScheme.BackgroundColor = System.Drawing.Color.FromArgb(1, 2, 3);
            var file = settings.UserColorsFolder.CombinePath(settings.ColorSchemeName + ".txt");
            try
            {
                file.WriteAllText(ObjectProperties.Serialize(settings.ColorScheme));
                settings.ColorSchemeName = settings.ColorSchemeName;

                Assert.Equal(System.Drawing.Color.FromArgb(1, 2, 3).ToArgb(), settings.ColorScheme.BackgroundColor.ToArgb());
                Assert.Contains(name, settings.ColorSchemeNames);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// EDIT in a properties dialog changes the selected value and leaves the dialog open; OK
        /// then keeps the edit (here a yes/no setting, which EDIT flips).
        /// </summary>
        [Fact]
        public void PropertiesDialog_Edit_StaysOpen_AndOkKeepsTheEdit()
        {
            var settings = new Settings(Path.Combine(Folder, "Settings"));
            var before = settings.SlowDownOnOrders;
            using (var form = new EvlaLia.Windows.Editors.PropertiesForm { Object = new SettingsProperties(settings) })
            {
                void Click(string name) => ((Button)form.Controls.Find(name, false).Single()).PerformClick();
                form.Shown += (sender, e) =>
                {
                    Click("editButton");
                    form.BeginInvoke(new Action(() => Click("okButton")));
                };
                Assert.Equal(DialogResult.OK, form.ShowDialog());
            }
            Assert.NotEqual(before, settings.SlowDownOnOrders);
        }

        /// <summary>
        /// Menu items become commands with their designer keys; keys given in the shortcuts dialog
        /// are saved, and after a restart they, not the old ones, click the item.
        /// </summary>
        [Fact]
        public void Shortcuts_SavedKeys_ClickTheMenuItemAfterARestart()
        {
            var clicks = 0;
            var save = new ToolStripMenuItem("&Save") { Tag = "Menu.File.Save.Command", ShortcutKeys = Keys.Control | Keys.S };
            save.Click += (sender, args) => clicks++;
            var menu = new MenuStrip();
            menu.Items.Add(new ToolStripMenuItem("&FILE", null, save) { Tag = "Menu.File" });

            var file = Path.Combine(Folder, "Shortcuts");
            var shortcuts = new Shortcuts(file);
            shortcuts.Add(menu);
            shortcuts.Load();
            Assert.Equal("FILE/Save", shortcuts.Single().Name);
            Assert.Equal("Ctrl+S", shortcuts["Menu.File.Save.Command"]);

            shortcuts["Menu.File.Save.Command"] = Shortcuts.ToString(Keys.Control | Keys.Shift | Keys.D1);
            shortcuts.Save();

            var restarted = new Shortcuts(file);
            restarted.Add(menu);
            restarted.Load();
            var message = new Message();
            Assert.False(restarted.ProcessCmdKey(ref message, Keys.Control | Keys.S));
            Assert.True(restarted.ProcessCmdKey(ref message, Keys.Control | Keys.Shift | Keys.D1));
            Assert.Equal(1, clicks);
        }

        /// <summary>
        /// Sounds chosen in the dialog are kept as settings text and play (here with no audio
        /// device); muted, nothing plays and the next choice is tried.
        /// </summary>
        [Fact]
        public void Sounds_StoredChoicePlays_AndMuteSilencesIt()
        {
            var global = Sounds.Global;
            var folder = Settings.StaticFolder.CombinePath("Sounds");
            try
            {
                var stored = new AppSounds(folder) { OrderClosedWithProfitSound = "ding1.wav" }.Settings;
                using (var sounds = new AppSounds(folder) { Settings = stored })
                {
                    Assert.IsType<Sounds.EndCondition>(Sounds.Play(true, Sounds.OrderClosedWithProfit));
                    Assert.IsType<Sounds.ElseCondition>(Sounds.Play(Sounds.SimulationStarted));

                    sounds.Mute = true;
                    Assert.IsType<Sounds.ElseCondition>(Sounds.Play(true, Sounds.OrderClosedWithProfit).Else(Sounds.OrderClosed));
                }
            }
            finally
            {
                Sounds.Global = global;
            }
        }

        /// <summary>
        /// The server's changelog has nothing newer than this version; a newer entry is offered
        /// with its changes, newest first.
        /// </summary>
        [Fact]
        public void Changelog_OffersOnlyNewerVersions()
        {
            string served;
            using (var web = new WebClient())
                served = web.DownloadString("http://127.0.0.1:" + Port + "/changelog.txt");
            // Settings.Product.Version is the version of the running program's exe.
            var version = typeof(Program).Assembly.GetName().Version.ToString();
            Assert.Empty(new Changelog(served).GetChangesSince(version));

            var changelog = new Changelog("1.2.0.0\nFaster charts.\n\n1.1.0.0\nNew lessons.\n" + served);
            Assert.Equal(new[] { "1.2.0.0", "Faster charts.", "1.1.0.0", "New lessons." }, changelog.GetChangesSince(version));
        }
    }
}
