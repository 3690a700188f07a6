/*
 * Renders the shipped Trading Report template over a simulation that holds one round-trip trade,
 * then checks fragments of the HTML. The static constructor registers the simulation assembly's
 * incremental tables once, before any instance is built. Each instance owns a TestQuotes that
 * Dispose releases. The template is found relative to this source file's compile-time path, so the
 * test depends on the repository layout rather than the working directory.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Incremental;
using EvlaLia.Windows.Reports;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// Reports (REPORTS menu): the template shipped in Static/Reports rendered by the program's
    /// ReportTemplate over a simulation of TestQuotes with one closed trade.
    /// </summary>
    public class ReportsTests : IDisposable
    {
        readonly TestQuotes Quotes = new TestQuotes();

        static ReportsTests()
        {
            IncrementalORM.ClassFactory.Add<IncrementalTableAttribute>(typeof(Simulation).Assembly);
        }

        public void Dispose() => Quotes.Dispose();

        /// <summary>
        /// CallerFilePath fills source with this file's path. Two levels up from its folder is the
        /// repository root.
        /// </summary>
        static string TemplatePath([CallerFilePath] string source = "") =>
            Path.Combine(Path.GetDirectoryName(source), "..", "..", "EvlaLia.Windows", "Static", "Reports", "Trading Report.html");

        [Fact]
        public void TradingReport_ListsTheClosedTradeAndTheFigures()
        {
            var simulation = new Simulation(Quotes.Quotes);
            using (var transaction = simulation.Data.BeginTransaction())
            {
                simulation.Data.Create<Account>();
                // The account is committed at the simulation's initial time, before the clock
                // moves to 10:00.
                transaction.Commit(simulation.DateTime);
            }
            simulation.DateTime = TestQuotes.Day1.AddHours(10);

            // Buy at 1.10207, closed a tick later at 1.10273: 66 points on 10000 units.
            Order order;
            using (var transaction = simulation.BeginTransaction())
            {
                order = simulation.Account.CreateMarketOrder("EURUSD", 10000, true, 0, 0);
                transaction.Commit();
            }
            // Stepping one tick makes the close happen at the next quote's bid.
            simulation.StepForward(simulation.Quotes["EURUSD"], Timeframe.M1, Simulation.ParseStep("1 tick"));
            using (var transaction = simulation.BeginTransaction())
            {
                simulation.Account.CloseOrder(order, order.Size);
                transaction.Commit();
            }

            // The angle brackets in the name check that the renderer HTML-escapes it, as the h1
            // assertion shows.
            var template = new ReportTemplate(File.ReadAllText(TemplatePath())) { SimulationName = "Week <1>" };
            template.Simulation = simulation;
            template.Orders = simulation.Account.Orders.All;
            var html = template.Render();

            Assert.Contains("<h1>Week &lt;1&gt;</h1>", html);
            Assert.Contains("<td class=\"text\">EURUSD</td>", html);
            // (1.10273 − 1.10207) × 10000 units = 6.6, printed as dollars with two decimals.
            Assert.Contains("<td>$6.60</td>", html);
            Assert.Contains("<td class=\"text\">Total trades</td><td>1</td>", html);
        }
    }
}
