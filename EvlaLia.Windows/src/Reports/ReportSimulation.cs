using System.Reflection;

namespace EvlaLia.Windows.Reports
{
    /// <summary>
    /// The simulation figures of EvlaLia.Data.Simulations.Reports.ReportSimulation, plus what the
    /// program knows of the simulation beside its data: the name it is saved under and how its
    /// account writes money.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ReportSimulation : EvlaLia.Data.Simulations.Reports.ReportSimulation
    {
        public readonly string Name;
        public readonly string Currency;
        public readonly string CurrencyFormatting;

        public ReportSimulation(EvlaLia.Data.Simulations.Simulation simulation, string name) : base(simulation)
        {
            Name = name;
            Currency = simulation.Account.Currency;
            CurrencyFormatting = simulation.Account.CurrencyFormatting;
        }
    }
}
