using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Api;
using EvlaLia.Data.Simulations.Lessons;
using EvlaLia.Incremental;
using EvlaLia.Misc;
using ApiServer = EvlaLia.Stubs.ApiServer;
using EvlaLia.Windows;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Data;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Windows;
using Xunit;

// Program's static members (settings, documents, the running flag) and MainForm.Current are shared
// by every test class that builds the program's forms, so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvlaLia.Tests
{
    /// <summary>
    /// The program started the way Program.Run starts it, with its data under a temporary folder
    /// and signed in to the local stand-in server, and its MainForm shown on a thread of its own
    /// that runs the window messages and the work posted to it. (Mono's WindowsFormsSynchronizationContext
    /// posts to the thread that first used it, which may be another test's.)
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        /// <summary>
        /// Kept after the run: the settings and the languages loaded from it stay in use.
        /// </summary>
        readonly string Folder = Path.Combine(Path.GetTempPath(), "ProgramTests." + Guid.NewGuid().ToString("N"));
        readonly ApiServer Server;
        readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        volatile bool Stopped;
        readonly Dictionary<string, object> Saved = new[] { "IsRunning", "DataManager", "SDI" }.ToDictionary(x => x, x => typeof(Program).GetProperty(x).GetValue(null));
        readonly MainForm SavedForm = MainForm.Current;
        readonly Func<Progress, IDisposable> SavedProgress = Progress.ShowProgressIndicator;
        readonly int SavedFrequency = Progress.UpdateFrequency;
        readonly Dictionary<string, string> SavedDescriptions = Currency.Descriptions;
        readonly string SavedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        public readonly List<Exception> Errors = new List<Exception>();
        public MainForm Form;

        public ProgramFixture()
        {
            // Settings.DynamicDataFolder is the local application data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new ApiServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"), Path.Combine(Folder, "Run"));
            Server.Start(port);

            var thread = new Thread(() =>
            {
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new UiContext(this));
                Application.ThreadException += (sender, e) => Errors.Add(e.Exception);
                while (!Stopped)
                {
                    Application.DoEvents();
                    if (Work.TryTake(out var work, 10))
                        work();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();

            Run(() => Start("127.0.0.1:" + port + "/Simulator"));
            var deadline = DateTime.Now.AddMinutes(2);
            while (!Get(() => Form.Windows.Any()) && DateTime.Now < deadline)
                Thread.Sleep(100);
        }

        static void Set(string property, object value) => typeof(Program).GetProperty(property).SetValue(null, value);

        /// <summary>
        /// What Program.Run does before Application.Run, with a stored login, no welcome form or
        /// tips, and no check for updates.
        /// </summary>
        void Start(string apiUrl)
        {
            Set("IsRunning", true);
            var settings = new Settings(Settings.DynamicDataFolder);
            Set("Settings", settings);
            settings["ApiUrl"] = apiUrl;
            settings.ApiLogin = "demo";
            settings.ApiPassword = "demo";
            settings.WasWelcomeDialogShown = true;
            settings.DontShowTipsOnStartup = true;
            settings.CheckedForUpdates = DateTime.Now;

            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);
            Set("Api", new ApiClient(settings.ApiUrl + "/", settings.ApiLogin, settings.ApiPassword) { Product = Settings.Product.Name + " v" + Settings.Product.Version, Https = settings.UseHTTPS, IID = settings.InstallationID, HID = settings.HardwareID, Demo = true });
            Set("FontIcons", new FontIcons(Settings.StaticFolder.CombinePath("IconFonts")));
            Set("Shortcuts", new Shortcuts(settings.Folder.CombinePath("Shortcuts")));
            Set("Icons", new Icons(settings.IconsFolder));
            Set("DataManager", new DataManager(settings.DataFolder, Program.Api));
            Set("SDI", new SDI(settings.Folder.CombinePath("Simulations"), settings));

            Form = new MainForm();
            Form.Show();
        }

        /// <summary>
        /// Runs the action on the form's thread and waits for it.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null)
                throw error;
        }

        class UiContext : SynchronizationContext
        {
            readonly ProgramFixture Fixture;

            public UiContext(ProgramFixture fixture) => Fixture = fixture;

            public override void Post(SendOrPostCallback d, object state) => Fixture.Work.Add(() =>
            {
                try { d(state); } catch (Exception e) { Fixture.Errors.Add(e); }
            });
        }

        public T Get<T>(Func<T> get)
        {
            var result = default(T);
            Run(() => result = get());
            return result;
        }

        /// <summary>
        /// Clicks the menu or toolbar item of that name, as a user would.
        /// </summary>
        public void Click(string name) => Run(() => Items(Form.Controls.OfType<Control>()).First(x => x.Name == name).PerformClick());

        static IEnumerable<ToolStripItem> Items(IEnumerable<Control> controls) => controls
            .SelectMany(x => (x is ToolStrip strip ? Items(strip.Items) : Enumerable.Empty<ToolStripItem>()).Concat(Items(x.Controls.OfType<Control>())));

        static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) => items.OfType<ToolStripItem>()
            .SelectMany(x => new[] { x }.Concat(x is ToolStripDropDownItem d ? Items(d.DropDownItems) : Enumerable.Empty<ToolStripItem>()));

        public void Dispose()
        {
            Run(() =>
            {
                Program.SDI.Dispose();
                Form.Dispose();
                Program.DataManager.Dispose();
                Stopped = true;
            });
            Server.Dispose();
            foreach (var x in Saved)
                Set(x.Key, x.Value);
            typeof(MainForm).GetProperty("Current").SetValue(null, SavedForm);
            Progress.ShowProgressIndicator = SavedProgress;
            Progress.UpdateFrequency = SavedFrequency;
            Currency.Descriptions = SavedDescriptions;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SavedDataHome);
        }
    }

    /// <summary>
    /// Start, the default workspace and the menus of the main window, driven
    /// through the program's own menu items.
    /// </summary>
    public class ProgramTests : IClassFixture<ProgramFixture>
    {
        readonly ProgramFixture App;

        public ProgramTests(ProgramFixture app)
        {
            App = app;
        }

        [Fact]
        public void Start_ShowsTheDefaultWorkspace()
        {
            var windows = App.Get(() => App.Form.Windows.ToArray());
            Assert.Empty(App.Errors);

            foreach (var type in new[] { typeof(Window_Tickers), typeof(Window_TickChart), typeof(Window_Trading), typeof(Window_Orders), typeof(Window_History), typeof(Window_BalanceChart), typeof(Window_Lessons) })
                Assert.Contains(windows, x => x.GetType() == type);
            Assert.Equal(new[] { "EURUSD", "GBPUSD", "USDJPY" }, App.Get(() => windows.OfType<Window_BarChart>().Select(x => x.Ticker.Name).OrderBy(x => x).ToArray()));

            // The first simulation's file holds these windows, which File > Open restores.
            var layout = App.Get(() => { var saved = new Simulation(Program.DataManager.ActiveQuotesDataSet.Quotes); saved.Load(Program.SDI.FilePath); return saved.Layout; });
            Assert.Contains(Window.Factory.GetName<Window_BarChart>(), layout);
        }

        [Fact]
        public void SimulationMenu_StartsSpeedsUpAndStops()
        {
            var simulation = App.Get(() => Program.SDI.Simulation);
            var speed = simulation.Speed;

            App.Click("menu_Simulation_Start");
            Assert.True(simulation.IsRunning);
            App.Click("menu_Simulation_SpeedUp");
            Assert.True(simulation.Speed > speed);
            App.Click("menu_Simulation_Stop");
            Assert.False(simulation.IsRunning);
        }

        [Fact]
        public void MouseWheel_SpeedsTheSimulationUpAndDown()
        {
            var simulation = App.Get(() => Program.SDI.Simulation);
            var speed = simulation.Speed;

            Assert.Equal(Settings.WheelActions.SimulationSpeed, App.Get(() => Program.SDI.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120), Keys.None, null, null)));
            Assert.True(simulation.Speed > speed);
            App.Run(() => Program.SDI.OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120), Keys.None, null, null));
            Assert.Equal(speed, simulation.Speed);
        }

        [Fact]
        public void ViewMenu_HidesAndShowsADockedWindow_AndTheCompactMode()
        {
            App.Click("menu_View_Tickers");
            Assert.DoesNotContain(App.Get(() => App.Form.Windows.ToArray()), x => x is Window_Tickers);
            App.Click("menu_View_Tickers");
            Assert.Contains(App.Get(() => App.Form.Windows.ToArray()), x => x is Window_Tickers);

            // The toolbar, with its Full Mode button, stays within the top panel.
            var toolbar = App.Get(() => App.Form.MainMenuStrip.Parent.Controls["toolbar"]);
            App.Click("menu_View_CompactMode");
            Assert.False(App.Get(() => App.Form.MainMenuStrip.Visible));
            Assert.True(App.Get(() => toolbar.Parent.ClientRectangle.Contains(toolbar.Bounds)));
            App.Click("toolbar_FullMode");
            Assert.True(App.Get(() => App.Form.MainMenuStrip.Visible));
        }

        /// <summary>
        /// With the charts tiled, the Windows menu's next and previous and Alt+N walk every chart,
        /// and the Trading window follows the chart they activate.
        /// </summary>
        [Fact]
        public void WindowsMenu_NextAndPrevious_WalkAllCharts_AndTheTradingWindowFollows()
        {
            string Active() => App.Get(() => App.Form.ActiveBarChart.Ticker.Name);
            App.Click("menu_Windows_TileVertically");
            try
            {
                var seen = new List<string>();
                for (var i = 0; i < 3; i++)
                {
                    App.Click("menu_Windows_Next");
                    seen.Add(Active());
                    Assert.Equal(seen.Last(), App.Get(() => App.Form.Windows.OfType<Window_Trading>().First().Ticker.Name));
                }
                Assert.Equal(new[] { "EURUSD", "GBPUSD", "USDJPY" }, seen.OrderBy(x => x));
                App.Click("menu_Windows_Previous");
                Assert.Equal(seen[1], Active());
                App.Run(() => Program.Shortcuts.First(x => x.ID == "Windows/3").Action());
                Assert.Equal(App.Get(() => App.Form.Windows.OfType<Window_BarChart>().Last().Ticker.Name), Active());
            }
            finally
            {
                App.Click("menu_Windows_Dock");
            }
        }

        /// <summary>
        /// A click on the arrow part of a left-toolbar button below the top one opens its
        /// drop-down; a command picked from a drop-down becomes the button's face.
        /// </summary>
        [Fact]
        public void DrawingToolsButton_ArrowClick_OpensTheDropDown()
        {
            App.Run(() =>
            {
                var window = App.Form.Windows.OfType<Window_BarChart>().First(x => x.Visible);
                var button = window.DrawingToolsToolbar.Items.OfType<DrawingToolsButton>().Last();
                var click = new MouseEventArgs(MouseButtons.Left, 1, button.Bounds.Right - 2, button.Bounds.Top + button.Bounds.Height / 2, 0);
                typeof(ToolStripItem).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(button, new object[] { click });
                Assert.True(button.DropDown.Visible);
                button.HideDropDown();

                var lines = window.DrawingToolsToolbar.Items.OfType<DrawingToolsButton>().Single(x => x.ID == "TrendLines");
                lines.ShowDropDown();
                lines.Commands.Single(x => x.Icon == "vertical_line").Item.PerformClick();
                Assert.Same(Program.Icons.GetDrawingToolIcon("vertical_line_" + (lines.IsLightTheme ? "black" : "white")), lines.Image);
                lines.HideDropDown();
                window.DrawingTool = null;
            });
        }

        /// <summary>
        /// Every chart registers the same drawing-tool commands; the key acts on the active chart,
        /// not on the one opened last.
        /// </summary>
        [Fact]
        public void DrawingToolShortcut_ActsOnTheActiveChart()
        {
            var id = DrawingTool.Factory.GetName<DrawingTool_HorizontalLine>();
            var charts = App.Get(() => App.Form.Windows.OfType<Window_BarChart>().ToArray());
            try
            {
                App.Run(() =>
                {
                    App.Form.ShowBarChart(charts[0].Ticker);
                    Program.Shortcuts[id] = "Ctrl+Shift+H";
                    var message = new Message();
                    Assert.True(Program.Shortcuts.ProcessCmdKey(ref message, Keys.Control | Keys.Shift | Keys.H));
                    Assert.Equal(new[] { true, false, false }, charts.Select(x => x.DrawingTool is DrawingTool_HorizontalLine));
                });
            }
            finally
            {
                App.Run(() =>
                {
                    Program.Shortcuts[id] = null;
                    foreach (var chart in charts)
                        chart.DrawingTool = null;
                });
            }
        }

        /// <summary>
        /// A key assigned to a step of the step list runs it from the main window once a
        /// simulation is open; the time moves by the step and no further than the data.
        /// </summary>
        [Fact]
        public void StepShortcut_MovesTheTimeForwardAndStopsAtTheEnd()
        {
            var simulation = App.Get(() => Program.SDI.Simulation);
            var start = simulation.DateTime;
            var processCmdKey = typeof(MainForm).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            bool Press(Keys keys) => App.Get(() => (bool)processCmdKey.Invoke(App.Form, new object[] { new Message(), keys }));
            try
            {
                App.Run(() =>
                {
                    App.Form.ShowBarChart(App.Form.Windows.OfType<Window_BarChart>().First().Ticker);
                    Program.Shortcuts["Simulation/StepForward/1 hour"] = "Ctrl+F";
                    Program.Shortcuts["Simulation/StepForward/1 day"] = "Ctrl+D";
                });
                Assert.True(Press(Keys.Control | Keys.F));
                Assert.Equal(start.AddHours(1), simulation.DateTime);
                for (var i = 0; i < 10; i++)
                    Press(Keys.Control | Keys.D);
                Assert.Equal(simulation.MaxDateTime, simulation.DateTime);
            }
            finally
            {
                App.Run(() =>
                {
                    Program.Shortcuts["Simulation/StepForward/1 hour"] = null;
                    Program.Shortcuts["Simulation/StepForward/1 day"] = null;
                    simulation.DateTime = start;
                });
            }
        }

        /// <summary>
        /// A key assigned to a chart-toolbar command reaches it through the chart window's
        /// ProcessCmdKey; the screenshot goes to the screenshots folder as a PNG.
        /// </summary>
        [Fact]
        public void ChartShortcut_SavesAScreenshotToTheFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ProgramTests.Shots." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                App.Run(() =>
                {
                    Program.Settings.ScreenshotsFolder = folder;
                    Program.Shortcuts["ScreenshotToFolder"] = "Ctrl+F12";
                    var chart = App.Form.Windows.OfType<Window_BarChart>().Last();
                    var args = new object[] { new Message(), Keys.Control | Keys.F12 };
                    Assert.True((bool)typeof(Window_BarChart).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(chart, args));
                });
                using (var image = System.Drawing.Image.FromFile(Directory.GetFiles(folder, "*.png").Single()))
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
            }
            finally
            {
                App.Run(() => Program.Shortcuts["ScreenshotToFolder"] = null);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Practice starts the exercise with no orders and the reset balance: an order left with a
        /// take profit that the exercise's prices pass is gone, not closed into its account.
        /// </summary>
        [Fact]
        public void LessonPractice_StartsWithNoOrdersAndTheResetBalance()
        {
            var simulation = App.Get(() => Program.SDI.Simulation);
            var start = simulation.DateTime;
            var lesson = new Lesson { ID = "t", Name = "Test" };
            lesson.Exercises = new[] { new Exercise { Lesson = lesson, ID = 1, Ticker = "EURUSD", Started = new DateTime(2024, 3, 6, 8, 0, 0), Ended = new DateTime(2024, 3, 6, 16, 0, 0) } };
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            try
            {
                App.Run(() =>
                {
                    using (var transaction = simulation.BeginTransaction())
                    {
                        simulation.Account.CreateMarketOrder("EURUSD", 100000, true, 0, 1.0855);
                        transaction.Commit();
                    }
                    var window = App.Form.Windows.OfType<Window_Lessons>().Single();
                    window.Ticker = simulation.Quotes["EURUSD"];
                    typeof(Window_Lessons).GetProperty("Lesson", flags).SetValue(window, lesson);
                    typeof(Window_Lessons).GetMethod("OnPractice", flags).Invoke(window, new object[] { window, EventArgs.Empty });
                    simulation.IsRunning = false;
                    simulation.Simulate(lesson.Exercises[0].Started.AddMinutes(30));
                });
                Assert.Empty(simulation.Account.Orders.All);
                Assert.Equal(simulation.Account.InitialBalance, simulation.Account.Balance);
            }
            finally
            {
                App.Run(() => simulation.DateTime = start);
            }
        }

        /// <summary>
        /// Windows > Layouts > Manage Layouts and the chart's Templates > Manage open their folder
        /// without an error.
        /// </summary>
        [Fact]
        public void ManageLayoutsAndTemplates_OpenTheFolder()
        {
            App.Click("menu_Windows_Layouts_Manage");
            App.Click("toolbar_Templates_Manage");
        }

        /// <summary>
        /// A chart template that fails to load is reported, and its file is kept.
        /// </summary>
        [Fact]
        public void Template_ThatFailsToLoad_IsKept()
        {
            var path = Path.Combine(App.Get(() => Program.Settings.TemplatesFolder), "Broken.template");
            File.WriteAllText(path, "not a template");
            try
            {
                Answering(null, () => App.Form.Windows.OfType<Window_BarChart>().First().LoadTemplate("Broken"));
                Assert.True(File.Exists(path));
            }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// A second copy of the program of the same user finds the first one running and ends.
        /// </summary>
        [Fact]
        public void Start_SecondCopyOfTheSameUser_Ends()
        {
            using (var first = new SingleInstance())
            using (var second = System.Diagnostics.Process.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvlaLia.Windows.exe") + "\""))
            {
                Assert.False(first.AlreadyRunning);
                var ended = second.WaitForExit(30000);
                if (!ended)
                    second.Kill();
                Assert.True(ended && second.ExitCode == 0);
            }
        }

        /// <summary>
        /// The login form's link shows its whole text, and the updates form's text box ends above
        /// its buttons.
        /// </summary>
        [Fact]
        public void LoginAndUpdatesForms_DrawTheirControlsWhole()
        {
            App.Run(() =>
            {
                using (var form = new EvlaLia.Windows.Forms.Onboarding.LoginForm())
                {
                    var link = (LinkLabel)form.GetType().GetField("resetPasswordLabel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
                    form.Show();
                    using (var bitmap = new System.Drawing.Bitmap(link.Width, link.Height))
                    {
                        link.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, link.Width, link.Height));
                        var background = bitmap.GetPixel(0, 0);
                        var left = Enumerable.Range(0, link.Width).First(x => Enumerable.Range(0, link.Height).Any(y => bitmap.GetPixel(x, y) != background));
                        Assert.True(left + TextRenderer.MeasureText(link.Text, link.Font).Width <= link.Width + 4);
                    }
                }
                using (var form = new UpdatesForm())
                {
                    form.Show();
                    var controls = form.Controls.OfType<Control>().ToArray();
                    Assert.True(controls.OfType<TextBox>().Single().Bottom < controls.OfType<Button>().Min(x => x.Top));
                }
            });
        }

        /// <summary>
        /// Runs the action while the dialogs it opens are answered as the user would: the file
        /// name typed into a file dialog and OK, any other box closed. All runs on the program's
        /// thread, the one thread that draws.
        /// </summary>
        void Answering(string fileName, Action action) => App.Run(() =>
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                // One dialog a tick, the topmost; OK is pressed after the tick, which may open a box.
                timer.Tick += (sender, e) =>
                {
                    var form = Application.OpenForms.OfType<Form>().LastOrDefault(x => x.Modal);
                    if (form?.AcceptButton is Button ok && form.ActiveControl is ComboBox name && name.Text == "")
                    {
                        name.Text = fileName;
                        form.BeginInvoke(new Action(ok.PerformClick));
                    }
                    else
                        form?.Close();
                };
                timer.Start();
                action();
            }
        });

        /// <summary>
        /// The Open dialog starts in the simulations folder: the bare name of a simulation there
        /// opens it. Opening a file that is not a simulation tells so and keeps the open one.
        /// </summary>
        [Fact]
        public void Simulation_Open_StartsInTheSimulationsFolder_AndAFailedOpenKeepsTheSimulation()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ProgramTests.SDI." + Guid.NewGuid().ToString("N"));
            var settings = new Settings(folder);
            try
            {
                using (var sdi = new SDI(Path.Combine(folder, "Simulations"), settings))
                {
                    sdi.New();
                    var path = sdi.FilePath;
                    Assert.True(sdi.TryClose(false));
                    Answering(Path.GetFileName(path), () => sdi.Open());
                    var simulation = sdi.Simulation;
                    Assert.NotNull(simulation);
                    Assert.Equal(path, sdi.FilePath);

                    var notASimulation = Path.Combine(folder, "Not a simulation.simulation");
                    File.WriteAllText(notASimulation, "text");
                    Answering(null, () => sdi.Open(notASimulation));
                    Assert.Same(simulation, sdi.Simulation);
                }
            }
            finally
            {
                settings.TradingProgress.Dispose();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// File menu jobs on a document folder of their own: a new simulation takes the account
        /// terms of the settings, and saving, reloading and opening give back its time.
        /// </summary>
        [Fact]
        public void Simulation_NewSaveReloadOpen_KeepsTheAccountTermsAndTheTime()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ProgramTests.SDI." + Guid.NewGuid().ToString("N"));
            var settings = new Settings(folder) { Currency = "EUR", CurrencyFormatting = "{0} EUR", InitialBalance = 5000, Leverage = 100 };
            try
            {
                using (var sdi = new SDI(Path.Combine(folder, "Simulations"), settings))
                {
                    sdi.New();
                    var account = sdi.Simulation.Account;
                    Assert.Equal(new object[] { "EUR", "{0} EUR", 5000d, 5000d, 100 }, new object[] { account.Currency, account.CurrencyFormatting, account.InitialBalance, account.Balance, account.Leverage });

                    var path = sdi.FilePath;
                    var dateTime = sdi.Simulation.DateTime.AddHours(1);
                    sdi.Simulation.DateTime = dateTime;
                    sdi.Save(false);
                    sdi.Simulation.DateTime = dateTime.AddHours(1);
                    sdi.Reload();
                    Assert.Equal(dateTime, sdi.Simulation.DateTime);

                    Assert.True(sdi.TryClose(false));
                    Assert.Null(sdi.Simulation);
                    sdi.Open(sdi.Recent.First());
                    Assert.Equal(new object[] { path, dateTime, 5000d }, new object[] { sdi.FilePath, sdi.Simulation.DateTime, sdi.Simulation.Account.InitialBalance });
                }
            }
            finally
            {
                settings.TradingProgress.Dispose();
                Directory.Delete(folder, true);
            }
        }
    }
}
