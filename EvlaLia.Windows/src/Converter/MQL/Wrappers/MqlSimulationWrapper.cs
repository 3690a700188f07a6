using System;
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL;


namespace EvlaLia.Windows.Converter.MQL.Wrappers
{
    /// <summary>
    /// The simulation's clock as the MQL clock. TimeZone is what takes the quotes' time to GMT:
    /// quotes kept at GMT+3 give -3 hours.
    /// </summary>
    public class MqlSimulationWrapper : MqlSimulation
    {
        private readonly Simulation Simulation;

        public MqlSimulationWrapper(Simulation simulation)
        {
            Simulation = simulation;
        }

        public override DateTime DateTime => Simulation.DateTime;

        /// <summary>
        /// The quotes were moved by Shift from their source's zone (DefaultTimeZone) into the
        /// chosen one.
        /// </summary>
        public override TimeSpan TimeZone => -(TimeSpan.FromHours(Simulation.Quotes.TimeZoneConverter.DefaultTimeZone) + Simulation.Quotes.TimeZoneConverter.Shift);
    }
}
