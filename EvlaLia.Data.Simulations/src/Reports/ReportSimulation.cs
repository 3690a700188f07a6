/*
 * Holds the report header values for a simulation: its date range, leverage and commission rate.
 * All are read once when the object is constructed.
 */
using System.Linq;

namespace EvlaLia.Data.Simulations.Reports
{
    public class ReportSimulation
    {
        public readonly string              StartDate;
        public readonly string              EndDate;
        public readonly int                 Leverage;
        public readonly double              Comission;
        public readonly double              Commission;

        public ReportSimulation(Simulation simulation)
        {
            // The start date is the creation date of the first order in Orders.All. It is an empty
            // string when there are no orders.
            var firstOrder = simulation.Account.Orders.All.FirstOrDefault();

            StartDate = firstOrder != null ? firstOrder.Created.ToDateString() : "";
            // The end date is the simulation's current time, not the time of the last order.
            EndDate = simulation.DateTime.ToDateString();
            Leverage = simulation.Account.Leverage;
            Comission = simulation.Account.CommissionPerMillion;
            // Both commission fields hold the same per-million value.
            Commission = Comission;
        }
    }
}
