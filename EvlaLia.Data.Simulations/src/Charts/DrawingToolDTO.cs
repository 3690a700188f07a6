/*
 * Maps a row of the DrawingTools incremental table to four string properties, each read and
 * written by name through the base class's Get and Set.
 */
using EvlaLia.Incremental;

namespace EvlaLia.Data.Simulations.Charts
{
    [IncrementalTable("DrawingTools")]
    public class DrawingToolDTO : SimulationDatabaseObject
    {
        public string Ticker { get => Get<string>("Ticker"); set => Set("Ticker", value); }
        public string Type { get => Get<string>("Type"); set => Set("Type", value); }
        public string Data { get => Get<string>("Data"); set => Set("Data", value); }
        public string TypeSignature { get => Get<string>("TypeSignature"); set => Set("TypeSignature", value); }
    }
}
