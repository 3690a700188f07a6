/*
 * Checks that converted MQL scripts run inside the program: an indicator draws its buffer on a
 * chart, experts trade on the simulated account through a Backtester, and the indicator manager
 * reads conversion status from marker files. Each script is the Runtime prelude plus one class,
 * written as C# source into the quotes folder and loaded by Indicator_MQL or Expert_MQL from that
 * path. The static constructor prepares the ORM and the settings once, and NewSimulation gives
 * every test a simulation whose account already exists. Experts are driven either by setting the
 * simulation time and calling Simulate tick by tick, or by activating a date-range run and polling
 * until it finishes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Incremental;
using EvlaLia.Windows;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Converter.MQL;
using EvlaLia.Windows.Forms;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// Converted MQL indicators and experts run by the program: on its charts, on the simulated
    /// account and in the backtester.
    /// </summary>
    public class MqlProgramTests
    {
        /// <summary>
        /// What a converted script declares itself. It names no version, as the product version is
        /// unknown to a test run.
        /// </summary>
        const string Runtime = @"
using System;
using EvlaLia.Data.Wrappers.MQL;

public class MqlIndicatorAttribute : Attribute { public string Version; }
public class MqlPropertyAttribute : Attribute { }
public class MqlInputAttribute : Attribute { }

public class MqlArray<T>
{
    public T[] Data = new T[0];
    public int[] Dimensions = { 0 };
    public bool IsSeries;
    public int Count { get { return Data.Length; } }
    public void Resize(int size) { Array.Resize(ref Data, size); }
    public T this[int i]
    {
        get { return Data[IsSeries ? Data.Length - 1 - i : i]; }
        set { Data[IsSeries ? Data.Length - 1 - i : i] = value; }
    }
}

public delegate double iMADelegate(params object[] p);
public delegate bool SetIndexBufferDelegate(params object[] p);
public delegate int OrdersTotalDelegate(params object[] p);
public delegate int OrderSendDelegate(params object[] p);
public delegate bool OrderSelectDelegate(params object[] p);
public delegate bool OrderCloseDelegate(params object[] p);
public delegate int OrderTicketDelegate(params object[] p);
public delegate double OrderLotsDelegate(params object[] p);

public class Series
{
    public MqlArray<double> Close = new MqlArray<double>();
    public MqlArray<double> High = new MqlArray<double>();
    public MqlArray<double> Low = new MqlArray<double>();
    public MqlArray<double> Open = new MqlArray<double>();
    public MqlArray<long> Time = new MqlArray<long>();
    public MqlArray<long> Volume = new MqlArray<long>();
}
";

        /// <summary>
        /// A 3-bar moving average of the close into its one yellow buffer.
        /// </summary>
        const string Indicator = Runtime + @"
[MqlIndicator]
public class MovingAverage3 : Series
{
    [MqlProperty] public int indicator_buffers = 1;
    [MqlProperty] public int indicator_color1 = 0xFFFF00;
    public MqlArray<double> ExtBuffer = new MqlArray<double>();
    public iMADelegate iMA;
    public SetIndexBufferDelegate SetIndexBuffer;

    public int init() { SetIndexBuffer(0, ""ExtBuffer""); return 0; }

    public int start()
    {
        for (int i = 0; i < ExtBuffer.Count; i++)
            ExtBuffer[i] = iMA(null, 0, 3, 0, (int)ENUM_MA_METHOD.MODE_SMA, 0, i);
        return ExtBuffer.Count;
    }
}
";

        /// <summary>
        /// Buys 0.1 lot on a tick without open orders and closes it on the next one.
        /// </summary>
        const string Expert = Runtime + @"
[MqlIndicator]
public class BuyAndClose : Series
{
    public OrdersTotalDelegate OrdersTotal;
    public OrderSendDelegate OrderSend;
    public OrderSelectDelegate OrderSelect;
    public OrderCloseDelegate OrderClose;
    public OrderTicketDelegate OrderTicket;
    public OrderLotsDelegate OrderLots;
    public double Ask, Bid;

    public void OnTick()
    {
        if (OrdersTotal() == 0)
            OrderSend(""EURUSD"", (int)ENUM_ORDER_TYPE.OP_BUY, 0.1, Ask, 3, 0.0, 0.0, ""test"", 7, 0, -1);
        else if (OrderSelect(0, (int)ENUM_ORDER_SELECT_FLAG.SELECT_BY_POS, (int)ENUM_ORDER_SELECT_MODE.MODE_TRADES))
            OrderClose(OrderTicket(), OrderLots(), Bid, 3, -1);
    }
}
";

        /// <summary>
        /// Buys 0.1 lot on its first tick, numbered with the previous bar's close in points as
        /// converted MQL4 reads it.
        /// </summary>
        const string LastCloseExpert = Runtime + @"
[MqlIndicator]
public class LastClose : Series
{
    public OrdersTotalDelegate OrdersTotal;
    public OrderSendDelegate OrderSend;
    public double Ask;

    public void OnTick()
    {
        if (OrdersTotal() == 0)
            OrderSend(""EURUSD"", (int)ENUM_ORDER_TYPE.OP_BUY, 0.1, Ask, 3, 0.0, 0.0, ""test"", (int)Math.Round(Close[1] * 100000), 0, -1);
    }
}
";

        /// <summary>
        /// Runs once, before the first test, so the ORM knows the simulation assembly's tables and
        /// charts have settings to read.
        /// </summary>
        static MqlProgramTests()
        {
            // As the program does at start.
            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);
            // Charts read the program's settings.
            var settings = typeof(Settings).Assembly.GetType("EvlaLia.Windows.Program").GetProperty("Settings");
            // Settings are installed only when none are set yet, so settings already put in place
            // by other code are left as they are.
            if (settings.GetValue(null) == null)
                settings.SetValue(null, new Settings(Path.Combine(Path.GetTempPath(), "MqlProgramTests.Settings")));
        }

        /// <summary>
        /// Builds a simulation over the test quotes with one account, then moves it to dateTime.
        /// </summary>
        static Simulation NewSimulation(TestQuotes quotes, DateTime dateTime)
        {
            var simulation = new Simulation(quotes.Quotes);
            // The account is created and committed at the simulation's starting time, before
            // DateTime is moved, so it exists for every tick the tests replay.
            using (var transaction = simulation.Data.BeginTransaction())
            {
                simulation.Data.Create<Account>();
                transaction.Commit(simulation.DateTime);
            }
            simulation.DateTime = dateTime;
            return simulation;
        }

        /// <summary>
        /// Saves the script source under the quotes root and returns the path that FilePath takes.
        /// </summary>
        static string Write(TestQuotes quotes, string name, string code)
        {
            var path = Path.Combine(quotes.Root, name);
            File.WriteAllText(path, code);
            return path;
        }

        /// <summary>
        /// Draws the moving-average indicator on a 400 by 200 chart through GDI on a bitmap.
        /// </summary>
        [Fact]
        public void Indicator_OnAChartDrawsItsBufferOverTheQuotes()
        {
            using (var quotes = new TestQuotes())
            using (var bitmap = new Bitmap(400, 200))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                var simulation = NewSimulation(quotes, TestQuotes.Day2);
                // Day2 is the simulation time, and the chart shows the quotes' H1 bars.
                var multiChart = new MultiChart { Simulation = simulation, Ticker = quotes.Ticker, Timeframe = Timeframe.H1, Bars = quotes.Bars(Timeframe.H1) };
                var chart = new Chart { MultiChart = multiChart, Rect = new Rectangle(0, 0, 400, 200) };
                multiChart.Charts.Add(chart);
                var indicator = new Indicator_MQL { FilePath = Write(quotes, "MovingAverage3.cs", Indicator) };

                // Asking for the primitives loads and runs the script, so Error and the wrapper
                // are only checked after this call.
                var primitives = indicator.Primitives(chart, new GDI(graphics, multiChart.Settings));

                Assert.Null(indicator.Error);
                // One buffer gives exactly one lines primitive.
                Assert.IsType<Primitive_Lines>(primitives.Single());
                // The chart's bars reach the script through MqlChartWrapper, newest first.
                var bars = Enumerable.Reverse(multiChart.Bars).ToArray();
                // Shift 0 of the buffer is the newest bar, matching the reversed bars above.
                var buffer = indicator.GetWrapper(chart).Buffers.Single();
                // indicator_color1 = 0xFFFF00 comes out as red 255, green 255, blue 0.
                Assert.Equal(Color.FromArgb(255, 255, 0), buffer.Color);
                // For shift 0 the expected value is the average close of the three newest bars;
                // shift 1 moves the window back by one bar. Values are compared to 9 decimal
                // places.
                for (var shift = 0; shift < 3; shift++)
                    Assert.Equal(bars.Skip(shift).Take(3).Average(x => x.Close), (double)buffer.Array[shift], 9);
            }
        }

        /// <summary>
        /// Steps the BuyAndClose expert through three ticks at 10:00, 10:07:30 and 10:15 and checks
        /// the one order it leaves.
        /// </summary>
        [Fact]
        public void Expert_OnAChartTradesOnTheSimulatedAccount()
        {
            using (var quotes = new TestQuotes())
            {
                var start = TestQuotes.Day1.AddHours(10);
                var simulation = NewSimulation(quotes, start);
                // The chart's bars type replays each tick up to the simulation time through the
                // experts of the chart.
                var backtester = new Backtester { Simulation = simulation, Ticker = quotes.Ticker, Timeframe = Timeframe.H1 };
                var expert = new Expert_MQL { FilePath = Write(quotes, "BuyAndClose.cs", Expert) };
                // A non-null wrapper shows the script compiled before it is given to the
                // backtester.
                Assert.NotNull(expert.GetWrapper(backtester.Chart));
                backtester.Experts = new Expert[] { expert };

                // As the simulation moves on, the chart replays the ticks up to its time.
                foreach (var time in new[] { start, start.AddSeconds(450), start.AddMinutes(15) })
                {
                    // The time is set first, so the replay inside Simulate reaches this tick.
                    simulation.DateTime = time;
                    backtester.Simulate(quotes.Ticker.GetTick(time));
                }

                // Bought on the 10:07:30 tick and closed on the 10:15 one, in the transactions of
                // those ticks.
                var order = simulation.Account.Orders.All.Single();
                // The order is marked as an expert's and carries the magic number 7 from
                // OrderSend.
                Assert.True(order.IsExpertGenerated);
                Assert.Equal(7, order.MagicNumber);
                // The 0.1 lot requested by the script is expected as an initial size of 10000.
                Assert.Equal(10000, order.InitialSize);
                Assert.Equal(start.AddSeconds(450), order.Opened);
                Assert.Equal(start.AddMinutes(15), order.Closed);
            }
        }

        /// <summary>
        /// From the first tick on, Close[1] is the previous bar's: the 9:00 bar closes at the
        /// 9:52:30 bid.
        /// </summary>
        [Fact]
        public void Expert_OnAChartReadsThePreviousBarsClose()
        {
            // LastClose buys on its first tick and numbers the order from Close[1].
            using (var quotes = new TestQuotes())
            {
                var start = TestQuotes.Day1.AddHours(10);
                var simulation = NewSimulation(quotes, start);
                var backtester = new Backtester { Simulation = simulation, Ticker = quotes.Ticker, Timeframe = Timeframe.H1 };
                backtester.Experts = new Expert[] { new Expert_MQL { FilePath = Write(quotes, "LastClose.cs", LastCloseExpert) } };

                // At 10:00 and 10:07:30 the open bar is the 10:00 bar, so Close[1] is the 9:00
                // bar's close.
                foreach (var time in new[] { start, start.AddSeconds(450) })
                {
                    simulation.DateTime = time;
                    backtester.Simulate(quotes.Ticker.GetTick(time));
                }

                // Math.Round(Close[1] * 100000) = 110193 means Close[1] rounds to 1.10193, the bid
                // named in the summary above.
                Assert.Equal(110193, simulation.Account.Orders.All.Single().MagicNumber);

                // An expert whose file doesn't compile has no wrapper: the step skips it.
                backtester.Experts = new Expert[] { new Expert_MQL { FilePath = Write(quotes, "Broken.cs", "class Broken { int }") } };
                // A broken script gets a simulation step of its own at 10:15.
                simulation.DateTime = start.AddMinutes(15);
                backtester.Simulate(quotes.Ticker.GetTick(start.AddMinutes(15)));
                // Simulate returns without adding an order, and the earlier order stays the only
                // one.
                Assert.Single(simulation.Account.Orders.All);
            }
        }

        /// <summary>
        /// Runs BuyAndClose over 10:00 to 10:59 on M5 through the backtester's own run rather than
        /// manual Simulate calls.
        /// </summary>
        [Fact]
        public void Backtester_RunsTheExpertOverTheDateRange()
        {
            using (var quotes = new TestQuotes())
            {
                // The backtester hands each batch of ticks to the main form; one that has no
                // window yet runs it at once.
                new MainForm();
                var start = TestQuotes.Day1.AddHours(10);
                var simulation = NewSimulation(quotes, start);
                var backtester = new Backtester { Simulation = simulation, Ticker = quotes.Ticker, Timeframe = Timeframe.M5, StartDate = start, EndDate = start.AddMinutes(59) };
                backtester.Experts = new Expert[] { new Expert_MQL { FilePath = Write(quotes, "BuyAndClose.cs", Expert) } };
                // The script is loaded here, on the test's thread, before IsActive starts the run.
                backtester.Experts[0].Reload();

                backtester.IsActive = true;
                var deadline = DateTime.Now.AddSeconds(30);
                // Polls every 50 ms until four orders exist and the backtest has ended, with a 30
                // second limit so a stalled run fails the assertions below instead of hanging.
                while ((simulation.Account.Orders.All.Length < 4 || simulation.IsBacktesting) && DateTime.Now < deadline)
                    System.Threading.Thread.Sleep(50);
                // Stops the backtester before the orders are read.
                backtester.Dispose();

                // Eight ticks in the hour: bought on every other one and closed on the next.
                var orders = simulation.Account.Orders.All;
                Assert.Equal(4, orders.Length);
                Assert.All(orders, x => Assert.True(x.IsClosed));
                // Eight ticks 7.5 minutes apart from 10:00 put the last one at 10:52:30, where the
                // fourth order closes.
                Assert.Equal(start.AddMinutes(52.5), orders.Last().Closed);
            }
        }

        /// <summary>
        /// The manager's icon and comment come from files beside the converted path, checked in
        /// order of precedence.
        /// </summary>
        [Fact]
        public void IndicatorManager_StatusComesFromTheConvertedFolder()
        {
            // A fresh folder per run, named with a hyphen-free Guid, so earlier marker files can't
            // affect the result.
            var folder = Path.Combine(Path.GetTempPath(), "MqlProgramTests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var manager = new MqlIndicatorManager(Path.Combine(folder, "Rsi.mq4"), Path.Combine(folder, "Rsi"));
                // With no files at all, the manager reports that conversion is in progress.
                Assert.Equal("converting... (up to 48 hours)", manager.Comment);

                File.WriteAllText(Path.Combine(folder, "Rsi.wait"), "next week");
                // A .wait file shows a calendar icon and its text as the comment.
                Assert.Equal(("Calendar", "next week"), (manager.Icon, manager.Comment));
                File.WriteAllText(Path.Combine(folder, "Rsi.error"), "can't convert");
                // With both .wait and .error present, the error marker wins.
                Assert.Equal(("Delete", "can't convert"), (manager.Icon, manager.Comment));
                File.WriteAllText(Path.Combine(folder, "Rsi.hide"), "");
                // A .hide file hides the entry and clears the comment, even with an empty file.
                Assert.True(manager.IsHidden);
                Assert.Null(manager.Comment);

                // A converted file wins over every marker.
                File.WriteAllText(manager.ConvertedFilePath, Indicator);
                // Once the converted file exists, the manager reports success with no comment,
                // even with all three markers present.
                Assert.True(manager.IsConverted);
                Assert.Equal(("Success", null), (manager.Icon, manager.Comment));
            }
            finally
            {
                // Deleted recursively, so the markers and the converted file go with the folder.
                Directory.Delete(folder, true);
            }
        }
    }
}
