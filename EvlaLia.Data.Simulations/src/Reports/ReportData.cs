/*
 * Takes a snapshot of a simulation for reporting: header values, statistics, every order, and the
 * closed trades, each wrapped in a ReportOrder.
 */
using System.Linq;

namespace EvlaLia.Data.Simulations.Reports
{
    public class ReportData
    {
        public readonly ReportSimulation Simulation;
        public readonly ReportStats     Stats;
        public readonly ReportOrder[]    Orders;
        public readonly ReportOrder[]    Trades;

        public ReportData(Simulation simulation)
        {
            Simulation = new ReportSimulation(simulation);
            Stats    = new ReportStats(simulation);
            Orders   = simulation.Account.Orders.All.Select(x => new ReportOrder(x)).ToArray();
            // Trades holds only orders that were actually opened and later closed. These get their
            // own ReportOrder wrappers, separate from the ones in Orders.
            Trades   = simulation.Account.Orders.All.Where(x => x.WasOpen && x.IsClosed).Select(x => new ReportOrder(x)).ToArray();
        }
    }
}
