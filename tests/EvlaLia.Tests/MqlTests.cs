/*
 * Compiles C# scripts held in string constants with MqlLoader and runs them through
 * MqlWrapperIndicator and MqlWrapperExpert, checking what they compute. Each script constant
 * prepends the shared Runtime declarations, so each one compiles on its own. Small MqlAccount,
 * MqlOrder and MqlChart subclasses connect the wrappers to a Simulation and to TestQuotes bars.
 * The account converts lots to units at 100000 per lot and commits each change in a simulation
 * transaction. The chart reverses its bars so that index 0 is the newest. Other tests call
 * MqlFunctions, MqlConstants and the conversion extensions directly on known inputs.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Threading;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions;
using EvlaLia.Incremental;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// Converted MQL scripts compiled by MqlLoader and run by the MQL wrappers.
    /// </summary>
    public class MqlTests
    {
        /// <summary>
        /// The declarations a converted script carries itself: its attributes, array type and the
        /// delegates MqlReflector binds to the built-in functions.
        /// </summary>
        const string Runtime = @"
using System;
using EvlaLia.Data.Wrappers.MQL;

public class MqlIndicatorAttribute : Attribute { public string Version = ""1.0""; }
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
public delegate int CLContextCreateDelegate(params object[] p);
public delegate int OrdersTotalDelegate(params object[] p);
public delegate int OrderSendDelegate(params object[] p);
public delegate bool OrderSelectDelegate(params object[] p);
public delegate bool OrderCloseDelegate(params object[] p);
public delegate int OrderTicketDelegate(params object[] p);
public delegate double OrderLotsDelegate(params object[] p);
public delegate string SymbolDelegate(params object[] p);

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
        /// A 3-bar moving average of the close into its one buffer.
        /// </summary>
        const string Indicator = Runtime + @"
[MqlIndicator(Version = ""1.2"")]
public class MovingAverage3 : Series
{
    [MqlProperty] public int indicator_buffers = 1;
    [MqlInput] public int MaPeriod = 3;
    public MqlArray<double> ExtBuffer = new MqlArray<double>();
    public iMADelegate iMA;
    public SetIndexBufferDelegate SetIndexBuffer;
    public CLContextCreateDelegate CLContextCreate;

    public int init() { SetIndexBuffer(0, ""ExtBuffer""); return 0; }

    public int start()
    {
        for (int i = 0; i < ExtBuffer.Count; i++)
            ExtBuffer[i] = iMA(null, (int)ENUM_TIMEFRAMES.PERIOD_CURRENT, MaPeriod, 0, (int)ENUM_MA_METHOD.MODE_SMA, 0, i);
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

    public void OnTick()
    {
        if (OrdersTotal() == 0)
            OrderSend(""EURUSD"", (int)ENUM_ORDER_TYPE.OP_BUY, 0.1, 0.0, 3, 0.0, 0.0, ""test"", 7, 0, -1);
        else if (OrderSelect(0, (int)ENUM_ORDER_SELECT_FLAG.SELECT_BY_POS, (int)ENUM_ORDER_SELECT_MODE.MODE_TRADES))
            OrderClose(OrderTicket(), OrderLots(), 0.0, 3, -1);
    }
}
";

        /// <summary>
        /// Counts its timer events; the timer starts at init.
        /// </summary>
        const string TimerExpert = Runtime + @"
public delegate bool EventSetMillisecondTimerDelegate(params object[] p);

[MqlIndicator]
public class CountTimer : Series
{
    public EventSetMillisecondTimerDelegate EventSetMillisecondTimer;
    public int Timers;

    public int OnInit() { EventSetMillisecondTimer(10); return 0; }
    public void OnTimer() { Timers++; }
}
";

        /// <summary>
        /// The static constructor runs once, before the first test of this class creates a
        /// Simulation or an Account, so the registration is in place for every test here.
        /// </summary>
        static MqlTests()
        {
            // As the program does at start.
            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);
        }

        /// <summary>
        /// The account the program hands to an expert: the simulation's own, one lot being 100000
        /// units.
        /// </summary>
        class SimulatedAccount : MqlAccount
        {
            /// <summary>
            /// Public because SimulatedOrder.Close reaches the simulation's account through it.
            /// </summary>
            public readonly Simulation Simulation;
            /// <summary>
            /// Built once per account; the cache is given the simulation's order set together with
            /// a factory that builds a SimulatedOrder for an Order.
            /// </summary>
            readonly MqlOrderCache orders;

            public SimulatedAccount(Simulation simulation)
            {
                Simulation = simulation;
                // The lambda captures this account, so each wrapped order can run its close
                // through the same Do transaction helper.
                orders = new MqlOrderCache(simulation.Account.Orders, x => new SimulatedOrder(this, x));
            }

            public override MqlOrderCache Orders => orders;

            public override int SendOrder(string symbol, ENUM_ORDER_TYPE cmd, double volume, double price, int slippage, double stoploss, double takeprofit, string comment, int magic, long expiration, Color arrow_color)
            {
                // Volume in lots is scaled to units and cast to long, so 0.1 lot becomes 10000
                // units, the size the expert test asserts; cmd.IsLong() picks the direction, and
                // the created order's ID is returned as the MQL ticket.
                return Do(() => Simulation.Account.CreateMarketOrder(symbol, (long)(volume * 100000), cmd.IsLong(), stoploss, takeprofit, true, magic)).ID;
            }

            /// <summary>
            /// Runs the action inside a simulation transaction and commits only after the action
            /// returns; if it throws, Commit is skipped and the using block still disposes the
            /// transaction.
            /// </summary>
            public T Do<T>(Func<T> action)
            {
                using (var transaction = Simulation.BeginTransaction())
                {
                    var result = action();
                    transaction.Commit();
                    return result;
                }
            }
        }

        class SimulatedOrder : MqlOrder
        {
            readonly SimulatedAccount account;
            readonly Order order;

            public SimulatedOrder(SimulatedAccount account, Order order)
            {
                this.account = account;
                this.order = order;
            }

            /// <summary>
            /// The ticket is the simulation order's ID, the same value SendOrder returned.
            /// </summary>
            public override int Ticket => order.ID;
            /// <summary>
            /// Converts units back to lots, the inverse of SendOrder's scaling: 10000 units read as
            /// 0.1.
            /// </summary>
            public override double Lots => order.Size / 100000;

            public override bool Close(double lots, double price, int slippage, Color arrowColor)
            {
                // The lots are scaled to units the same way SendOrder scales them, and the close
                // is committed in its own transaction.
                account.Do(() => { account.Simulation.Account.CloseOrder(order, lots * 100000); return 0; });
                // The result is the order's IsClosed state after the commit, not a value returned
                // by CloseOrder.
                return order.IsClosed;
            }
        }

        /// <summary>
        /// The chart the wrappers read: one ticker's bars of a timeframe, newest first.
        /// </summary>
        class QuotesChart : MqlChart
        {
            /// <summary>
            /// Converted once in the constructor; Bars returns this same array on every call.
            /// </summary>
            readonly MqlChartBar[] bars;

            public QuotesChart(Bar[] bars)
            {
                // Reverse turns the given order around: bars given oldest first as [a, b, c] are
                // stored as [c, b, a], so shift 0 is the newest bar.
                this.bars = bars.Select(x => x.ToMqlBar()).Reverse().ToArray();
            }

            public override MqlChartBar[] Bars => bars;

            /// <summary>
            /// Fixed at 60 to match the H1 bars this chart is built from in the indicator test.
            /// </summary>
            public override int PeriodInMinutes => 60;
        }

        [Fact]
        public void Indicator_ComputesItsBufferOverStoredBars()
        {
            using (var quotes = new TestQuotes())
            {
                // LoadCode compiles the source text directly; the joined error texts become the
                // assertion message when compilation fails.
                var loader = MqlLoader.LoadCode(Indicator);
                Assert.False(loader.HasErrors, string.Join("\n", loader.Errors.Select(x => x.ToString())));
                // The version comes from the script's MqlIndicator attribute argument, 1.2, not
                // from the attribute's default of 1.0.
                Assert.Equal("1.2", loader.Version);

                var chart = new QuotesChart(quotes.Bars(Timeframe.H1));
                // The file name is only a label here; the compiled script instance comes from the
                // loader.
                var wrapper = new MqlWrapperIndicator("MovingAverage3.cs", loader.Indicator) { Chart = chart };
                // Initialize runs the script's init, which binds ExtBuffer as buffer 0; Calculate
                // then runs start, whose loop covers ExtBuffer.Count shifts.
                wrapper.Initialize(() => { });
                wrapper.Calculate();

                var buffer = wrapper.Buffers.Single().Array;
                // The buffer has one slot per chart bar, so start's loop writes every shift.
                Assert.Equal(chart.Bars.Length, buffer.Count);
                for (var shift = 0; shift < 5; shift++)
                    Assert.Equal(chart.Bars.Skip(shift).Take(3).Average(x => x.Close), (double)buffer[shift], 9);

                // iATR at shift 0 averages the true ranges of the three newest bars. It reads M15,
                // since every H1 bar here has the same true range.
                var m15 = new QuotesChart(quotes.Bars(Timeframe.M15));
                // The function ignores the symbol and timeframe it is asked for, so every chart
                // the built-in functions request is the M15 one.
                wrapper.GetChartFunc = (symbol, timeframe) => m15;
                var b = m15.Bars;
                // With newest-first bars, the previous bar of shift s is s+1, so the true range is
                // the largest of high minus low and the distances from the previous close to this
                // bar's high and low.
                Func<int, double> trueRange = s => Math.Max(b[s].High - b[s].Low, Math.Max(Math.Abs(b[s + 1].Close - b[s].High), Math.Abs(b[s + 1].Close - b[s].Low)));
                // Range(0, 3) averages the true ranges at shifts 0, 1 and 2, the period of 3
                // passed to iATR at shift 0.
                Assert.Equal(Enumerable.Range(0, 3).Average(trueRange), new MqlFunctions(wrapper).iATR(null, (int)ENUM_TIMEFRAMES.PERIOD_M15, 3, 0), 9);

                // iMA is one of the built-in functions; CLContextCreate is declared but not
                // implemented, which is what keeps the program from running such a script.
                Assert.Equal(new[] { "CLContextCreate" }, wrapper.UnimplementedFunctions.ToArray());

                // A descending search gives the first element not above the value.
                var descending = wrapper.GetMqlArray(typeof(double), "descending", new[] { 3 }, new object[] { 5.0, 3.0, 1.0 });
                // In the descending array [5, 3, 1], searching for 4 skips 5, which is above it,
                // and stops at 3, giving index 1.
                Assert.Equal(1, new MqlFunctions(wrapper).ArrayBsearch(descending, 4.0, 0, 0, (int)ENUM_SORT_DIRECTION.MODE_DESCEND));
            }
        }

        [Fact]
        public void Expert_TimerEvents_RunOnTheThreadThatStartedTheTimer()
        {
            // Expert, unlike Indicator in the first test, is the compiled script instance the
            // wrapper runs; the test reads its Timers field directly.
            var loader = MqlLoader.LoadCode(TimerExpert);
            Assert.False(loader.HasErrors, string.Join("\n", loader.Errors.Select(x => x.ToString())));
            var script = loader.Expert;
            // Collects every callback posted to QueueContext, so the test decides when the timer
            // event runs.
            var posted = new BlockingCollection<Action>();
            // Saved so the test thread's original context is restored even if Initialize throws.
            var saved = SynchronizationContext.Current;
            using (var expert = new MqlWrapperExpert("CountTimer.cs", script))
            {
                // The context is installed only while Initialize runs OnInit, so the timer started
                // there captures QueueContext.
                SynchronizationContext.SetSynchronizationContext(new QueueContext(posted));
                try { expert.Initialize(() => { }); }
                finally { SynchronizationContext.SetSynchronizationContext(saved); }

                // The event waits for this thread instead of running beside its other calls.
                Assert.True(posted.TryTake(out var timer, 5000));
                var timers = script.GetType().GetField("Timers");
                // Still 0 while the callback sits in the queue, which shows the event did not run
                // on the timer's own thread.
                Assert.Equal(0, timers.GetValue(script));
                timer();
                // Running the taken callback on this thread calls OnTimer once.
                Assert.Equal(1, timers.GetValue(script));
            }
        }

        class QueueContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> Queue;

            public QueueContext(BlockingCollection<Action> queue) => Queue = queue;

            /// <summary>
            /// Post only queues the callback with its state; Send is not overridden and keeps the
            /// base behaviour.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));
        }

        [Fact]
        public void Functions_AnExpertsObjects_RoundingAndEnumNames()
        {
            // An expert has no indicator; its objects are on its own chart.
            var functions = new MqlFunctions(new MqlWrapperExpert("Bare.cs", new object()));
            // A wrapper built on a bare object still serves the object functions, from the
            // expert's own chart.
            Assert.True(functions.ObjectCreate("level", (int)ENUM_OBJECT.OBJ_HLINE, 0, 0L, 1.1));
            // 0 is the window index returned for an object on the main chart window.
            Assert.Equal(0, functions.ObjectFind("level"));
            // Integer and double properties are read by their own ids; one never set reads 0.
            Assert.True(functions.ObjectSetInteger(0L, "level", (int)ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_FONTSIZE, 12L));
            Assert.Equal(12L, functions.ObjectGetInteger(0L, "level", (int)ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_FONTSIZE));
            Assert.Equal(0L, functions.ObjectGetInteger(0L, "level", (int)ENUM_OBJECT_PROPERTY_INTEGER.OBJPROP_ZORDER));
            Assert.True(functions.ObjectSetDouble(0L, "level", (int)ENUM_OBJECT_PROPERTY_DOUBLE.OBJPROP_ANGLE, 45.0));
            Assert.Equal(45.0, functions.ObjectGetDouble(0L, "level", (int)ENUM_OBJECT_PROPERTY_DOUBLE.OBJPROP_ANGLE));

            // Halves round away from zero; an enum member gives its name.
            Assert.Equal(3.0, functions.MathRound(2.5));
            // Math.Round's default to-even rule would give 2 and -2 for these halves; MathRound
            // gives 3 and -3.
            Assert.Equal(-3.0, functions.MathRound(-2.5));
            // EnumToString returns the member's name, not its number of 60.
            Assert.Equal("PERIOD_H1", functions.EnumToString(ENUM_TIMEFRAMES.PERIOD_H1));
        }

        [Fact]
        public void Expert_OpensAndClosesAnOrderOnTheSimulatedAccount()
        {
            using (var quotes = new TestQuotes())
            {
                var simulation = new Simulation(quotes.Quotes);
                using (var transaction = simulation.Data.BeginTransaction())
                {
                    // The Account record must exist and be committed before SimulatedAccount reads
                    // simulation.Account.
                    simulation.Data.Create<Account>();
                    // Commit takes the simulation's current time as the commit time.
                    transaction.Commit(simulation.DateTime);
                }

                var loader = MqlLoader.LoadCode(Expert);
                Assert.False(loader.HasErrors, string.Join("\n", loader.Errors.Select(x => x.ToString())));
                // Without this Account the expert's order functions would have no simulation to
                // trade on.
                var expert = new MqlWrapperExpert("BuyAndClose.cs", loader.Expert) { Account = new SimulatedAccount(simulation) };
                expert.Initialize(() => { });

                var frame = new MqlBarFrame(Timeframe.H1, 100);
                foreach (var tick in quotes.Ticker.GetTicks(TestQuotes.Day1.AddHours(10), TestQuotes.Day1.AddHours(10).AddMinutes(10)))
                {
                    // The simulation time is moved to each tick before the expert runs, so orders
                    // are placed and closed at that tick's time.
                    simulation.DateTime = tick.DateTime;
                    frame.Add(tick);
                    // The frame, updated with the tick, reaches the expert before OnTick runs, so
                    // the handler sees the new bar data.
                    expert.Calculate(frame);
                    expert.OnTick();
                }

                // The assertions expect exactly one order, opened long at 0.1 lot × 100000 = 10000
                // units, then closed.
                var order = simulation.Account.Orders.All.Single();
                Assert.True(order.IsLong);
                Assert.Equal(10000, order.InitialSize);
                Assert.True(order.IsClosed);
                // Open and close prices are compared to 5 decimals.
                Assert.Equal(1.10207, order.OpenPrice, 5);
                Assert.Equal(1.10273, order.ClosePrice, 5);
            }
        }

        [Fact]
        public void Loader_ReportsEmptyAndBrokenScripts()
        {
            // Whitespace-only source counts as empty and is reported with a single error.
            var empty = MqlLoader.LoadCode("  \n ");
            Assert.True(empty.HasErrors);
            Assert.Equal("Empty file", empty.Errors.Single().ErrorText);

            // A syntax error gives errors and leaves Indicator null instead of throwing.
            var broken = MqlLoader.LoadCode("using System;\npublic class Broken { int x = ; }");
            Assert.True(broken.HasErrors);
            Assert.Null(broken.Indicator);
        }

        [Fact]
        public void Constants_NameColoursAndEnumValues()
        {
            Assert.Equal(0xFFFFFF, MqlConstants.GetValue("clrWhite", -1));
            // A colour name without the clr prefix also resolves.
            Assert.Equal(0x8B0000, MqlConstants.GetValue("DarkRed", -1));
            // Scripts pass enum members as MQL's own numbers.
            Assert.Equal(60, MqlConstants.GetValue("PERIOD_H1", -1));
            Assert.Equal(1, MqlConstants.GetValue("OP_SELL", -1));
            Assert.Equal(3, MqlConstants.GetValue("MODE_LWMA", -1));
            // A name that matches nothing returns the given default, here -7.
            Assert.Equal(-7, MqlConstants.GetValue("clrNoSuchColour", -7));
        }

        [Fact]
        public void Extentions_ConvertTimesColoursAndMethods()
        {
            var time = new DateTime(2020, 1, 6, 10, 30, 15, 900);
            // Seconds since 1970-01-01 with the milliseconds dropped: 18267 days × 86400 =
            // 1578268800, plus 10:30:15 = 37815 seconds, gives 1578306615.
            Assert.Equal(1578306615L, time.ToMqlDateTime());
            // The reverse conversion returns the time without its 900 ms.
            Assert.Equal(time.AddMilliseconds(-900), 1578306615L.FromMqlDateTime());
            // DateTime.MinValue maps to 0, not to a negative count.
            Assert.Equal(0L, DateTime.MinValue.ToMqlDateTime());

            // The integer is read as 0xRRGGBB: 0xFF8000 gives red 255, green 128, blue 0.
            Assert.Equal(Color.FromArgb(255, 128, 0), 0xFF8000.FromMqlColor());
            // -1 maps to Transparent.
            Assert.Equal(Color.Transparent, (-1).FromMqlColor());
            Assert.Equal(0xFF8000, Color.FromArgb(255, 128, 0).ToMqlColor());
            Assert.Equal(Color.FromArgb(255, 255, 255), "clrWhite".FromMqlColor());

            Assert.Equal(MovingAverage.Methods.Weighted, ENUM_MA_METHOD.MODE_LWMA.FromMqlMethod());
            Assert.Equal(MovingAverage.Methods.Smoothed, ENUM_MA_METHOD.MODE_SMMA.FromMqlMethod());

            // DoubleToString rounds and keeps its digits; TimeToStruct fills day_of_week as a number.
            var functions = new MqlFunctions(new MqlWrapperIndicator("Bare.cs", new object()));
            // With 0 digits, 2.7 rounds to "3"; with 2 digits, 1.5 keeps trailing zeros as "1.50".
            Assert.Equal("3", functions.DoubleToString(2.7, 0));
            Assert.Equal("1.50", functions.DoubleToString(1.5, 2));
            var date = new DateStruct();
            functions.TimeToStruct(1578306615L, date);
            // day_of_week counts from Sunday as 0, so Monday is 1.
            Assert.Equal(1, date.day_of_week);   // 2020-01-06, a Monday
        }

        /// <summary>
        /// A plain class with the field names of MQL's MqlDateTime, handed to TimeToStruct to be
        /// filled.
        /// </summary>
        public class DateStruct { public int year, mon, day, hour, min, sec, day_of_week, day_of_year; }
    }
}
