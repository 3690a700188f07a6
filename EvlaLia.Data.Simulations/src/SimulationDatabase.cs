/*
 * Connects the simulation to an incremental ORM session, so stored objects can reach their owning
 * Simulation.
 */
using EvlaLia.Incremental;

namespace EvlaLia.Data.Simulations
{
    public class SimulationDatabase : IncrementalORM
    {
        public readonly Simulation Simulation;

        public SimulationDatabase(Simulation simulation, IncrementalSession session)
            : base(session)
        {
            Simulation = simulation;
        }
    }

    public class SimulationDatabaseObject : IncrementalORM.Object
    {
        public SimulationDatabase Database
        {
            // Casts the owning ORM, so using this with an object that belongs to another ORM type
            // throws InvalidCastException.
            get { return (SimulationDatabase)ORM; }
        }
    }
}
