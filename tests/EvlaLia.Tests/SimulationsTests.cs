/*
 * Drives a Simulation over TestQuotes through the same transaction-wrapped calls the program uses.
 * Every account change runs inside Simulation.BeginTransaction and is committed, mostly through
 * the Do helper. xUnit builds a fresh instance for each test, so each test starts with its own
 * quotes, one account and the clock at 10:00 of Day1, and Dispose releases the quotes afterwards.
 * Expected prices are read from the bid series in the class summary, with asks four points higher.
 */
using System;
using System.IO;
using System.Linq;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Simulations.Charts;
using EvlaLia.Data.Simulations.Modes;
using EvlaLia.Data.Simulations.Reports;
using EvlaLia.Incremental;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// The simulations part over the two made-up days of TestQuotes: a simulation with an account,
    /// started at 10:00 of the first day. Bids there run 1.10203, 1.10273, 1.10173, 1.10253,
    /// 1.10223, 1.10143, 1.10293, 1.10213 every 7.5 minutes, asks 4 points above.
    /// </summary>
    public class SimulationsTests : IDisposable
    {
        static readonly DateTime Start = TestQuotes.Day1.AddHours(10);
        readonly TestQuotes Quotes = new TestQuotes();
        readonly Simulation Simulation;

        static SimulationsTests()
        {
            // As the program does at start.
            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);
        }

        public SimulationsTests()
        {
            // The account is created in a data transaction committed at the initial time, and only
            // then is the clock moved to Start. This order makes the account exist before any time
            // a test visits.
            Simulation = new Simulation(Quotes.Quotes);
            // As a new simulation file starts: the account is the first object.
            using (var transaction = Simulation.Data.BeginTransaction())
            {
                Simulation.Data.Create<Account>();
                transaction.Commit(Simulation.DateTime);
            }
            Simulation.DateTime = Start;
        }

        public void Dispose() => Quotes.Dispose();

        Account Account => Simulation.Account;
        Ticker Ticker => Simulation.Quotes["EURUSD"];
        /// <summary>
        /// Returns the latest source tick at or before the given time, the same rule GetTick
        /// follows. Last throws if no tick precedes the time.
        /// </summary>
        Tick TickAt(DateTime dateTime) => Quotes.Ticks.Last(x => x.DateTime <= dateTime);

        /// <summary>
        /// If action throws, Commit is skipped and the transaction is only disposed.
        /// </summary>
        T Do<T>(Func<T> action)
        {
            using (var transaction = Simulation.BeginTransaction())
            {
                var result = action();
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// By default a market order is 10000 units with zero stop loss and take profit.
        /// </summary>
        Order Market(bool buy, long size = 10000, double stopLoss = 0, double takeProfit = 0) =>
            Do(() => Account.CreateMarketOrder("EURUSD", size, buy, stopLoss, takeProfit));

        /// <summary>
        /// Returns 0 only so the call fits Do's Func&lt;T&gt;.
        /// </summary>
        void Close(Order order, double size) => Do(() => { Account.CloseOrder(order, size); return 0; });

        /// <summary>
        /// Steps are measured against the M1 timeframe unless another one is passed.
        /// </summary>
        void Step(string step, Timeframe timeframe = null) => Simulation.StepForward(Ticker, timeframe ?? Timeframe.M1, Simulation.ParseStep(step));

        [Fact]
        public void Simulation_StepsByTicksTimeframeAndBack()
        {
            // Three ticks at 7.5 minutes each make 22.5 minutes.
            Step("3 ticks");
            Assert.Equal(Start.AddMinutes(22.5), Simulation.DateTime);
            // One H1 bar from 10:22:30 lands on 11:00, the next bar start, not on 11:22:30.
            Step("1 bar", Timeframe.H1);
            Assert.Equal(Start.AddHours(1), Simulation.DateTime);
            Step("5 min");
            Assert.Equal(Start.AddMinutes(65), Simulation.DateTime);

            Simulation.StepBack(Ticker, Timeframe.M1, Simulation.ParseStep("2 ticks"));
            Assert.Equal(Start.AddMinutes(45), Simulation.DateTime);
            // One H1 bar back from 10:45 goes to 09:00, a whole bar before the start of the
            // current hour.
            Simulation.StepBack(Ticker, Timeframe.H1, Simulation.ParseStep("1 bar"));
            Assert.Equal(Start.AddHours(-1), Simulation.DateTime);
            // An unusable step comes back as the InvalidStep value rather than an exception.
            Assert.Equal(Simulation.InvalidStep, Simulation.ParseStep("99 ticks"));

            // A jump forward that is not a whole number of the 10 s chunks lands on its time.
            Simulation.StepForward(Ticker, Timeframe.M1, new TimeSpan(1, 0, 3));
            Assert.Equal(Start.AddSeconds(3), Simulation.DateTime);
        }

        [Fact]
        public void MarketOrders_ProfitFollowsPrice()
        {
            var buy = Market(true);
            var sell = Market(false);
            // A buy opens at the 10:00 ask, 1.10207, and a sell at the 10:00 bid, 1.10203.
            Assert.Equal(1.10207, buy.OpenPrice, 5);
            Assert.Equal(1.10203, sell.OpenPrice, 5);

            Step("2 hours");
            var tick = TickAt(Simulation.DateTime);
            // A long is valued at the bid and a short at the ask, each multiplied by the size.
            Assert.Equal((tick.Bid - 1.10207) * 10000, buy.Profit, 6);
            Assert.Equal((1.10203 - tick.Ask) * 10000, sell.Profit, 6);
            // Equity is the balance plus the floating profit of the open orders.
            Assert.Equal(Account.Balance + buy.Profit + sell.Profit, Account.Equity, 6);

            Close(buy, buy.Size);
            Assert.True(buy.IsClosed);
            Assert.Equal(tick.Bid, buy.ClosePrice, 5);
            // The starting balance of 10000 takes the realized profit only once the order is
            // closed.
            Assert.Equal(10000 + buy.Profit, Account.Balance, 6);
            Assert.Single(Account.Orders.Open);
        }

        [Fact]
        public void PendingOrders_FillWhenPriceIsReached()
        {
            // The third argument chooses limit (true) or stop (false) and the fourth the buy side:
            // a buy limit below the 1.10207 ask and a buy stop above it.
            var limit = Do(() => Account.CreateLimitOrder("EURUSD", 10000, true, true, 1.10180, 0, 0));
            var stop = Do(() => Account.CreateLimitOrder("EURUSD", 10000, false, true, 1.10290, 0, 0));
            Assert.True(limit.IsPending && stop.IsPending);

            Step("1 hour");
            // The limit fills at its own price at 10:15, the stop at the ask of 10:45.
            Assert.True(limit.IsOpen && stop.IsOpen);
            // The limit triggers at 10:15, when the ask of 1.10177 is at or below 1.10180, and
            // fills at its target. The stop first meets its level at 10:45, when the ask is
            // 1.10297, and fills at that ask.
            Assert.Equal(Start.AddMinutes(15), limit.Opened);
            Assert.Equal(1.10180, limit.OpenPrice, 5);
            Assert.Equal(Start.AddMinutes(45), stop.Opened);
            Assert.Equal(1.10297, stop.OpenPrice, 5);
        }

        [Fact]
        public void StopLossAndTakeProfit_CloseOrders()
        {
            var stopped = Market(true, stopLoss: 1.10150);
            var taken = Market(true, takeProfit: 1.10290);

            Step("1 hour");
            Assert.True(stopped.WasClosedByStopLoss);
            // The 10:15 bid of 1.10173 is still above the 1.10150 stop loss. The 10:37:30 bid of
            // 1.10143 crosses it, and the order closes at that bid rather than at the stop level.
            Assert.Equal(Start.AddMinutes(37.5), stopped.Closed);
            Assert.Equal(1.10143, stopped.ClosePrice, 5);
            Assert.True(taken.WasClosedByTakeProfit);
            // The take profit first triggers at the 10:45 bid of 1.10293.
            Assert.Equal(Start.AddMinutes(45), taken.Closed);
            Assert.Equal(1.10293, taken.ClosePrice, 5);
            Assert.Equal(10000 + stopped.Profit + taken.Profit, Account.Balance, 6);
        }

        [Fact]
        public void PartialClose_SplitsOrder()
        {
            var order = Market(true);
            Step("1 tick");
            Close(order, 4000);

            Assert.True(order.IsOpen);
            Assert.Equal(6000, order.Size);
            Assert.Equal(10000, order.InitialSize);
            // The closed 4000 units become a separate closed order. The original keeps the
            // remaining 6000 and its InitialSize.
            var closed = Assert.Single(Account.Orders.Closed);
            Assert.Equal(4000, closed.Size);
            // Opened at the 10:00 ask, 1.10207, and closed at the 10:07:30 bid, 1.10273, so 4000
            // units earn 0.00066 × 4000 = 2.64.
            Assert.Equal((1.10273 - 1.10207) * 4000, closed.Profit, 6);
            Assert.Equal(10000 + closed.Profit, Account.Balance, 6);

            // With a commission, the closed part takes its share of it and the rest stays on the order.
            Do(() => Account.CommissionPerMillion = 50);
            var charged = Market(true);
            var full = charged.Commission;
            Close(charged, 4000);
            // The order keeps 6000 of its 10000 units, so 60% of the commission stays with it.
            Assert.Equal(full * 0.6, charged.Commission, 6);
            // The first closed part carries no commission because its order was opened before the
            // rate was set, so this filter picks the new part.
            Assert.Equal(full * 0.4, Account.Orders.Closed.Single(x => x.Commission != 0).Commission, 6);
        }

        [Fact]
        public void Margin_OrderRefusedWhenFundsAreShort()
        {
            var order = Market(true, 100000);
            // EURUSD against a USD account: open price / leverage 500 × size.
            Assert.Equal(1.10207 / 500 * 100000, order.Margin, 6);
            Assert.Equal(order.Margin, Account.Margin, 6);
            Assert.Equal(Account.Balance + order.Profit - order.Margin, Account.FreeMargin, 6);

            Do(() => Account.Balance = 300);
            // With a balance of 300, the open order's −4 profit and its 220.414 margin leave about
            // 75.6 free, less than the 220.414 the second order needs.
            var error = Assert.Throws<OrderException>(() => Market(true, 100000));
            Assert.StartsWith("Not enough free balance", error.Message);
            // The refused order is not recorded.
            Assert.Single(Account.Orders.All);
        }

        [Fact]
        public void ReplayMode_ShowsTheAccountAsItWas()
        {
            Market(true);
            Step("1 hour");
            Market(false);

            Simulation.Mode = SimulationMode.Factory.CreateInstance("Replay", Simulation);
            Assert.IsType<SimulationMode_Replay>(Simulation.Mode);
            // MaxDateTime is the latest time reached, 11:00, when the second order was placed.
            Assert.Equal(Start.AddHours(1), Simulation.MaxDateTime);
            Simulation.DateTime = Start.AddMinutes(30);
            // Moving the clock back to 10:30 hides the order placed at 11:00.
            Assert.Single(Account.Orders.All);
            Simulation.DateTime = Start.AddHours(1);
            Assert.Equal(2, Account.Orders.All.Length);

            Simulation.Mode = new SimulationMode_Simulation(Simulation);
            // The new mode instance becomes the simulation's SimulationMode, and the clock returns
            // to the latest time.
            Assert.Same(Simulation.SimulationMode, Simulation.Mode);
            Assert.Equal(Start.AddHours(1), Simulation.DateTime);
        }

        [Fact]
        public void SaveAndLoad_KeepDateSpeedAndOrders()
        {
            var order = Market(true);
            Simulation.Speed = 5;
            // The file sits under the TestQuotes root.
            var path = Path.Combine(Quotes.Root, "test.simulation");
            Simulation.Save(path);

            var loaded = new Simulation(Quotes.Quotes);
            loaded.Load(path);
            // A null Error means the load succeeded.
            Assert.Null(loaded.Error);
            Assert.Equal(Start, loaded.DateTime);
            Assert.Equal(5, loaded.Speed);
            var copy = Assert.Single(loaded.Account.Orders.Open);
            Assert.Equal(order.OpenPrice, copy.OpenPrice);
            Assert.Equal(order.Size, copy.Size);
            Assert.True(copy.IsLong);
        }

        [Fact]
        public void ReportStats_OverClosedOrders()
        {
            // A win, then two losses: buy 1.10207 → 1.10273, buy 1.10277 → 1.10173, sell 1.10173 → 1.10257.
            foreach (var buy in new[] { true, true, false })
            {
                var order = Market(buy);
                Step("1 tick");
                // Trade 1 makes +6.6 and trade 2 makes −10.4. Trade 3 is a sell at the 10:15 bid,
                // 1.10173, closed at the 10:22:30 ask, 1.10257, for −8.4.
                Close(order, order.Size);
            }

            var stats = new ReportStats(Simulation);
            Assert.Equal(3, stats.Trades);
            Assert.Equal(1, stats.WinningTrades);
            Assert.Equal(2, stats.LosingTrades);
            Assert.Equal(2, stats.LongTrades);
            Assert.Equal(6.6, stats.GrossProfit, 6);
            Assert.Equal(-18.8, stats.GrossLoss, 6);
            Assert.Equal(-10.4, stats.LargestLosingTrade, 6);
            Assert.Equal(2, stats.MaximumConsecutiveLosses);
            // The balance runs 10000, 10006.6, 9996.2, 9987.8, so the drop from peak to trough is
            // 10006.6 − 9987.8 = 18.8.
            Assert.Equal(18.8, stats.MaxDrawdown, 6);
            // The loss below the starting balance is 10000 − 9987.8 = 12.2.
            Assert.Equal(12.2, stats.AbsoluteDrawdown, 6);

            // Series groups consecutive results in closing order: one winning run, then one losing
            // run of −10.4 − 8.4.
            var series = new Series(Account.Orders.Closed.OrderBy(x => x.Closed));
            Assert.Single(series.Winning);
            Assert.Equal(-18.8, Assert.Single(series.Losing).Profit, 6);
        }

        [Fact]
        public void DrawingTool_StoredAndReadBack()
        {
            Do(() =>
            {
                var tool = Simulation.Data.Create<DrawingToolDTO>();
                tool.Ticker = "EURUSD";
                tool.Type = "TrendLine";
                tool.Data = "1.1;1.2";
                tool.TypeSignature = "sig";
                return tool;
            });

            var copy = new Simulation(Quotes.Quotes);
            // Copying the mode's Bytes into a fresh simulation carries the stored objects with
            // them, as listing the tool from copy.Data shows.
            copy.SimulationMode.Bytes = Simulation.SimulationMode.Bytes;
            var stored = Assert.Single(copy.Data.List<DrawingToolDTO>());
            Assert.Equal("EURUSD", stored.Ticker);
            Assert.Equal("TrendLine", stored.Type);
            Assert.Equal("1.1;1.2", stored.Data);
            Assert.Equal("sig", stored.TypeSignature);
        }

        [Theory]
        [InlineData("GBPUSD", 10000, 0, 0, "No data for GBPUSD")]
        [InlineData("EURUSD", 10000, 1.10250, 0, "Stop loss must be lower than 1.10202")]
        [InlineData("EURUSD", 10000, 0, 1.10100, "Take profit must be higher than 1.10208")]
        [InlineData("EURUSD", 500, 0, 0, "Order size must be higher that 0.01 lots")]
        public void MarketOrder_Refused(string ticker, int size, double stopLoss, double takeProfit, string message)
        {
            var error = Assert.Throws<OrderException>(() => Account.CreateMarketOrder(ticker, size, true, stopLoss, takeProfit));
            Assert.Equal(message, error.Message);
            // A refused order leaves no trace in the account.
            Assert.Empty(Account.Orders.All);
        }

        [Theory]
        [InlineData(true, 0, "Invalid target price")]
        [InlineData(true, 1.10250, "Target price must be lower than 1.10202")]
        [InlineData(false, 1.10150, "Target price must be higher than 1.10208")]
        public void PendingOrder_Refused(bool isLimit, double target, string message)
        {
            var error = Assert.Throws<OrderException>(() => Account.CreateLimitOrder("EURUSD", 10000, isLimit, true, target, 0, 0));
            Assert.Equal(message, error.Message);
        }
    }
}
