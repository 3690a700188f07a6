/*
 * Abstract base for the ways a simulation can run. Each mode exposes a current time bounded by
 * mode-specific limits, a serialized byte form, a database, an account and transactions. Concrete
 * modes are built through Factory from classes that carry SimulationModeAttribute, and each takes
 * the owning Simulation in its constructor.
 */
using System;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Misc;
using EvlaLia.Reflection;

namespace EvlaLia.Data.Simulations.Modes
{
    public abstract class SimulationMode : IDisposable
    {
        protected readonly Simulation Simulation;
        /// <summary>
        /// Volatile so that a flag set on one thread is seen by another; the replay mode sets it
        /// after moving its clock.
        /// </summary>
        public volatile bool WasUpdated;

        protected SimulationMode(Simulation simulation)
        {
            Simulation = simulation;
        }

        public abstract DateTime DateTime { get; set; }

        /// <summary>
        /// The default limits are the quote range, and both modes override at least one of them.
        /// </summary>
        public virtual DateTime MinDateTime => Simulation.Quotes.MinDate;

        public virtual DateTime MaxDateTime => Simulation.Quotes.MaxDate;

        public abstract void OnDateTimeChanging(DateTime endDateTime, TimeSpan tick, Progress progress);

        public virtual bool Modified { get; set; }

        public virtual void Dispose()
        {
        }

        public abstract byte[] Bytes { get; set; }
        public abstract SimulationDatabase Data { get; }

        public abstract Account Account { get; }

        public abstract Transaction BeginTransaction();

        public abstract class Transaction : IDisposable
        {
            public abstract void Commit(DateTime dateTime);
            public abstract void Dispose();
        }

        public static readonly ClassFactory<SimulationMode> Factory = ClassFactory.Build<SimulationMode, SimulationModeAttribute>();
    }
}
