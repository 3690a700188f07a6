/*
 * Each test gets a fresh TestQuotes storage and a Simulation with one account, moved to 10:00 of
 * the first day, while Program's settings, icons, SDI and shortcuts are set through reflection
 * only when still null and then shared by every later instance. Orders are opened in committed
 * transactions, then menu items are clicked or private handlers are invoked by name, and the tests
 * check the sizes, prices and states of the resulting orders. Private text boxes are filled
 * through reflection so the typed text runs through the forms' own handlers. Chart windows are
 * built while Program reports itself running.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Incremental;
using EvlaLia.Reflection.Properties;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.DrawingTools;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Controls;
using EvlaLia.Windows.Forms;
using EvlaLia.Windows.Forms.Orders;
using EvlaLia.Windows.Windows;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// Trading jobs through the program's own windows and menus over a simulation of TestQuotes,
    /// paused at 10:00 of the first day (bid 1.10203). The settings and icons the menus read are
    /// given to Program the way Program.Run gives them, over a temporary folder; the icons take
    /// their scale from a main form.
    /// </summary>
    public class TradingTests : IDisposable
    {
        /// <summary>
        /// A new storage per test instance, so each test imports its own ticks into its own
        /// temporary folder, and Dispose deletes it.
        /// </summary>
        readonly TestQuotes Quotes = new TestQuotes();
        /// <summary>
        /// Kept for the whole run: another test class may find Program's settings set from it.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "TradingTests.Program");
        readonly Simulation Simulation;

        /// <summary>
        /// Runs once for this class, before any instance is made, so the ORM can build the classes
        /// marked with IncrementalTableAttribute in the simulation assembly before the first
        /// Simulation is created.
        /// </summary>
        static TradingTests()
        {
            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);
        }

        public TradingTests()
        {
            Directory.CreateDirectory(Folder);
            // Program is reached by name through reflection, and its static properties are set the
            // way Program.Run would set them.
            var program = typeof(MainForm).Assembly.GetType("EvlaLia.Windows.Program");
            // Locking on the Type object makes these check-then-set steps one step at a time when
            // instances are built on several threads.
            lock (program)
            {
                // Each property is set only while it is null, so whichever instance comes first
                // sets it and every later one reuses that value.
                if (program.GetProperty("Settings").GetValue(null) == null)
                    program.GetProperty("Settings").SetValue(null, new EvlaLia.Windows.Settings(Folder));
                if (program.GetProperty("Icons").GetValue(null) == null)
                    program.GetProperty("Icons").SetValue(null, new Icons(Folder));
                if (program.GetProperty("SDI").GetValue(null) == null)
                    program.GetProperty("SDI").SetValue(null, new EvlaLia.Windows.SDI(Path.Combine(Folder, "Simulations"), null));
                if (program.GetProperty("Shortcuts").GetValue(null) == null)
                    program.GetProperty("Shortcuts").SetValue(null, new Shortcuts(Path.Combine(Folder, "Shortcuts")));
                // A main form is created only when none is current; the instance is not kept here.
                if (MainForm.Current == null)
                    new MainForm();
            }

            Simulation = new Simulation(Quotes.Quotes);
            using (var transaction = Simulation.Data.BeginTransaction())
            {
                // The account is created and committed at the simulation's starting time, before
                // the time is moved forward.
                Simulation.Data.Create<Account>();
                transaction.Commit(Simulation.DateTime);
            }
            // At 10:00 of Day1 the compiled bid is 110003 + 10 * (0 + 2 * 10 + 0) = 110203, that
            // is 1.10203, with ask 1.10207.
            Simulation.DateTime = TestQuotes.Day1.AddHours(10);
        }

        public void Dispose() => Quotes.Dispose();

        /// <summary>
        /// Opens a long market order for the given lots with no stop loss and no take profit; the
        /// tests expect 100000 units per lot, so Buy(2) gives 200000.
        /// </summary>
        Order Buy(double lots)
        {
            using (var transaction = Simulation.BeginTransaction())
            {
                // The arguments after the size are the direction (true gives a long order), the
                // stop loss price and the take profit price, where 0 means none.
                var order = Simulation.Account.CreateMarketOrder("EURUSD", (long)(lots * Simulation.Account.GetLotSize("EURUSD")), true, 0, 0);
                transaction.Commit();
                return order;
            }
        }

        /// <summary>
        /// Calls a private instance event handler by name, passing the target itself as the sender
        /// and EventArgs.Empty as the arguments.
        /// </summary>
        static void Invoke(object target, string handler) =>
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { target, EventArgs.Empty });

        /// <summary>
        /// Single makes the test fail when no menu item or more than one item carries that text.
        /// </summary>
        static ToolStripMenuItem Item(ToolStripItemCollection items, string text) => items.OfType<ToolStripMenuItem>().Single(x => x.Text == text);

        [Fact]
        public void TradingPanel_Close_ClosesTheNewestOrder_EvenWhenBothOpenedInTheSameTick()
        {
            var older = Buy(1);
            // Both orders are opened at the same simulation time, so their times cannot tell which
            // one is newer.
            var newer = Buy(1);
            using (var window = new Window_Trading { Simulation = Simulation })
                Invoke(window, "OnClose");

            Assert.True(newer.IsClosed);
            Assert.True(older.IsOpen);
        }

        [Fact]
        public void OrderMenu_PartiallyClose_ClosesThatShareAndKeepsTheRestOpen()
        {
            var order = Buy(2);
            // A 25% share of a 200000 order closes 50000 and leaves 150000 open.
            using (var menu = new OrderMenu(order))
                Item(Item(menu.Items, "Partially Close").DropDownItems, "25%").PerformClick();

            Assert.True(order.IsOpen);
            Assert.Equal(150000, order.Size);
            var part = Simulation.Account.Orders.All.Single(x => x.IsClosed);
            Assert.Equal(50000, part.Size);
        }

        [Fact]
        public void OrderMenu_TrailingStop_PutsTheStopThatFarBelowTheBid()
        {
            var order = Buy(1);
            // With five-digit prices a level of 20 points is 0.0002, so the stop lands at 1.10203
            // - 0.0002 = 1.10183.
            using (var menu = new OrderMenu(order))
                Item(Item(menu.Items, "Trailing Stop").DropDownItems, "20").PerformClick();

            Assert.Equal(20, order.TrailingStopLevel);
            Assert.Equal(1.10203 - 0.0002, order.StopLossPrice, 5);
        }

        [Fact]
        public void OrderMenu_Close_AndClearStopLoss()
        {
            Order order;
            using (var transaction = Simulation.BeginTransaction())
            {
                // The stop loss is given as 1.1 so that "Clear Stop Loss" has something to clear.
                order = Simulation.Account.CreateMarketOrder("EURUSD", 100000, true, 1.1, 0);
                transaction.Commit();
            }
            using (var menu = new OrderMenu(order))
                Item(menu.Items, "Clear Stop Loss").PerformClick();
            Assert.Equal(0, order.StopLossPrice);

            using (var menu = new OrderMenu(order))
                Item(menu.Items, "Close").PerformClick();
            Assert.True(order.IsClosed);
            // Once the order is closed, a menu built for it no longer offers "Close".
            Assert.DoesNotContain(new OrderMenu(order).Items.OfType<ToolStripMenuItem>(), x => x.Text == "Close");
        }
    
        /// <summary>
        /// A chart window over the simulation, built the way a running program builds it.
        /// </summary>
        Window_BarChart Chart()
        {
            // The finally block sets IsRunning back to false even when the window's constructor
            // throws, so other tests do not see a running program.
            var running = typeof(MainForm).Assembly.GetType("EvlaLia.Windows.Program").GetProperty("IsRunning");
            running.SetValue(null, true);
            try { return new Window_BarChart { Ticker = Quotes.Ticker, Simulation = Simulation }; }
            finally { running.SetValue(null, false); }
        }

        /// <summary>
        /// Sets the Text of a private control field, so any handler the form attaches to that text
        /// runs as if the user had typed it.
        /// </summary>
        static void Set(object target, string field, string text) =>
            ((Control)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target)).Text = text;

        [Fact]
        public void NewOrderForm_MarketBuy_AndSellLimitAtTheTarget()
        {
            var chart = Chart();
            var form = chart.NewOrderForm;
            Set(form, "marketOrder_VolumeTextBox", "0.5");
            Invoke(form, "OnMarketOrder_Buy");
            var market = Simulation.Account.Orders.All.Single();
            Assert.True(market.IsOpen && market.IsLong);
            Assert.Equal(50000, market.Size);

            form.Type = NewOrderForm.OrderTypes.SellLimit;
            // 1.1030 is above the 1.10203 bid, the side where a sell limit waits.
            form.TargetPrice = 1.1030;
            Invoke(form, "OnLimitOrder_Order");
            var limit = Simulation.Account.Orders.All.Single(x => x != market);
            Assert.False(limit.IsLong);
            Assert.Equal(1.1030, limit.TargetPrice, 5);
            chart.Dispose();
        }

        [Fact]
        public void UpdateOrderForm_SetsStopLossAndTakeProfit_AndClosesPart()
        {
            var order = Buy(2);
            var chart = Chart();
            var form = new UpdateOrderForm(chart, order);
            // No handler is invoked after this, yet the stop loss and take profit are checked on
            // the order itself, so the typed text alone has to reach the order.
            Set(form, "stopLossPriceTextBox", "1.10000");
            Set(form, "takeProfitPriceTextBox", "1.10500");
            // The level is counted from the typed price: 1.10500 is 293 points above the 1.10207 buy.
            Assert.Equal("293", ((Control)typeof(UpdateOrderForm).GetField("takeProfitLevelTextBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text);
            Assert.Equal(1.1, order.StopLossPrice, 5);
            Assert.Equal(1.105, order.TakeProfitPrice, 5);

            Set(form, "closeVolumeTextBox", "0.5");
            // Closing 0.5 lots of a 2-lot order splits off a closed order of 50000 and leaves
            // 150000 open.
            Invoke(form, "OnCloseOrder");
            Assert.True(order.IsOpen);
            Assert.Equal(150000, order.Size);
            Assert.Equal(50000, Simulation.Account.Orders.All.Single(x => x.IsClosed).Size);
            chart.Dispose();
        }

        /// <summary>
        /// Bought at 1.10207, the 10:07:30 bid of 1.10273 is 66 points, as the money says.
        /// </summary>
        [Fact]
        public void Order_ProfitInPoints_AgreesWithTheMoney()
        {
            var order = Buy(1);
            // 450 seconds past 10:00 is the second tick of the hour, with Wiggle 7: bid 110003 +
            // 10 * (20 + 7) = 110273, that is 1.10273.
            Simulation.DateTime = TestQuotes.Day1.AddHours(10).AddSeconds(450);
            Assert.Equal(66, order.ProfitPips);
            // One lot of 100000 units times the 0.00066 gain is 66.
            Assert.Equal(66, order.Profit, 2);
        }

        /// <summary>
        /// The edit dialog opens with the money of the order's own stop loss and take profit.
        /// </summary>
        [Fact]
        public void UpdateOrderForm_OpensWithTheOrdersMoney()
        {
            Order order;
            using (var transaction = Simulation.BeginTransaction())
            {
                // For 50000 units bought at 1.10207, the stop is 0.00056 below, which is -$28.00,
                // and the target is 0.00080 above, which is $40.00.
                order = Simulation.Account.CreateMarketOrder("EURUSD", 50000, true, 1.10151, 1.10287);
                transaction.Commit();
            }
            var chart = Chart();
            var form = new UpdateOrderForm(chart, order);
            string Text(string field) => ((Control)typeof(UpdateOrderForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text;
            Assert.Equal(("-$28.00", "$40.00"), (Text("stopLossMoneyTextBox"), Text("takeProfitMoneyTextBox")));
            chart.Dispose();
        }

        [Fact]
        public void SelectedTrendLine_LineEndDropDownSetsEachEnd()
        {
            var chart = Chart();
            var line = new DrawingTool_TrendLine();
            chart.MultiChart.AddDrawingTool(line);
            var toolbar = (DrawingToolToolbar)typeof(Window_BarChart).GetField("drawingToolToolbar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart);
            toolbar.Tool = line;
            foreach (var end in new[] { LineEnds.Dot, LineEnds.Ray, LineEnds.Segment })
            {
                // The LeftEnd drop-down is found by the Property kept in each button's Tag, and it
                // is looked up again on every pass.
                var dropDown = toolbar.Items.OfType<ToolStripDropDownButton>().Single(x => ((Property)x.Tag).Name == "LeftEnd");
                Item(dropDown.DropDownItems, end.ToString()).PerformClick();
                Assert.Equal(end, line.LeftEnd);
            }
            chart.Dispose();
        }

        [Fact]
        public void RewindToStart_GoesToTheDayItAsksAbout()
        {
            var chart = Chart();
            // The move is announced to the main form's windows.
            typeof(MainForm).GetField("DockPanel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(new MainForm(), new DockPanel());
            // The message box blocks inside OnRewindToStart, so a Windows Forms timer, which ticks
            // on the same thread while the box runs, reads its text and clicks OK.
            string question = null;
            using (var timer = new Timer { Interval = 100 })
            {
                // Mono's message box is a form that keeps its text in a field of its own.
                timer.Tick += (sender, args) =>
                {
                    var box = Application.OpenForms.OfType<Form>().FirstOrDefault(x => x.GetType().Name == "MessageBoxForm");
                    if (box == null) return;
                    // The timer is stopped before the box is answered so that only one box is read
                    // and clicked.
                    timer.Stop();
                    question = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    box.Controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();
                };
                timer.Start();
                Invoke(chart, "OnRewindToStart");
            }
            // Simulation.DateTime is read after the rewind, so the date in the question has to be
            // the day the simulation moved to.
            Assert.Equal("Rewind to " + Simulation.DateTime.ToDateString() + "?", question);
            chart.Dispose();
        }

        [Fact]
        public void Layout_SavedAndApplied_BringsTheWindowsBackWhereTheyWere()
        {
            var form = new MainForm();
            var panel = new DockPanel { Dock = DockStyle.Fill, DocumentStyle = DocumentStyle.DockingWindow, Theme = new MyDarkTheme() };
            typeof(MainForm).GetField("DockPanel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, panel);
            form.Controls.Add(panel);
            // Two trading windows are docked to different sides so that the restored layout can
            // show whether each one went back to its own side.
            new Window_Trading().Show(panel, DockState.DockRight);
            new Window_Trading().Show(panel, DockState.DockBottom);

            // GetLayout returns the layout as a string; SetLayout is then given that same string
            // after one window has been closed.
            var layout = (string)typeof(MainForm).GetMethod("GetLayout", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
            form.Windows.First().Close();
            typeof(MainForm).GetMethod("SetLayout", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { layout });

            // OrderBy on x != DockRight puts DockRight first, because false sorts before true, so
            // the check does not depend on the order of form.Windows.
            Assert.Equal(new[] { DockState.DockRight, DockState.DockBottom }, form.Windows.OfType<Window_Trading>().Select(x => x.DockState).OrderBy(x => x != DockState.DockRight).ToArray());
            form.Dispose();
        }
    }
}
