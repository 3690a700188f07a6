/*
 * Runs a read-only replay of a recorded simulation. The Bytes setter loads the recording to find
 * its first time. The clock can then move from just before that time up to the time of
 * Simulation.SimulationMode. Each change of clock or bytes drops the cached database, data session
 * and account. They are rebuilt lazily from the bytes, with CutDateTime set to the current time.
 * Modified always reads false, and transactions do nothing.
 */
using System;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Incremental;
using EvlaLia.Misc;

namespace EvlaLia.Data.Simulations.Modes
{
    [SimulationMode("Replay", 2)]
    public class SimulationMode_Replay : SimulationMode
    {
        private DateTime _dateTime;
        private DateTime _minDateTime;

        public SimulationMode_Replay(Simulation simulation) : base(simulation)
        {
        }

        public override DateTime DateTime
        {
            get
            {
                if (_dateTime < MinDateTime)
                    _dateTime = MinDateTime;
                if (_dateTime > MaxDateTime)
                    _dateTime = MaxDateTime;
                return _dateTime;
            }
            set
            {
                // Returning on an equal raw value keeps an unchanged time from raising flush and
                // update events.
                if (value == _dateTime)
                    return;
                if (value < MinDateTime)
                    value = MinDateTime;
                if (value > MaxDateTime)
                    value = MaxDateTime;
                _dateTime = value;
                // The cached views were built for the old time, so they are cleared and are
                // rebuilt on next access.
                _data = null;
                _account = null;
                _simulationDatabase = null;

                Simulation.RaiseFlushRequired();
                Simulation.RaiseUpdated();
            }
        }

        public override DateTime MinDateTime => _minDateTime;

        /// <summary>
        /// The upper limit follows the clock of Simulation.SimulationMode, so the replay cannot
        /// move past that time.
        /// </summary>
        public override DateTime MaxDateTime => Simulation.SimulationMode.DateTime;

        public override void OnDateTimeChanging(DateTime endDateTime, TimeSpan tick, Progress progress)
        {
            DateTime = endDateTime;
            WasUpdated = true;
        }

        public override bool Modified
        {
            get { return false; }
            set { }
        }

        private byte[] _bytes;
        public override byte[] Bytes
        {
            get { return _bytes; }
            set
            {
                _bytes = value;
                _data = null;
                _account = null;
                _simulationDatabase = null;
                var file = new IncrementalFile_Memory(Bytes);
                // The loop's results are discarded; it only runs the load before file.MinDateTime
                // is read. One minute is then subtracted, so the starting time sits before the
                // earliest record.
                foreach (var unused in file.Load()) { }
                _minDateTime = file.MinDateTime - TimeSpan.FromMinutes(1);
                DateTime = MinDateTime;
            }
        }

        private SimulationDatabase _data;
        public override SimulationDatabase Data => _data ?? (_data = new SimulationDatabase(Simulation, GetSimulationDatabase().OpenSession()));

        private IncrementalDatabase _simulationDatabase;

        /// <summary>
        /// Builds a fresh in-memory file over Bytes with CutDateTime set to the clamped current
        /// time, and caches the database until the next clock or byte change.
        /// </summary>
        private IncrementalDatabase GetSimulationDatabase() => _simulationDatabase ?? (
            _simulationDatabase = new IncrementalDatabase(
                new IncrementalFile_Memory(Bytes)
                {
                    CutDateTime = DateTime
                }));
        
        private Account _account;
        /// <summary>
        /// The account is the entity with ID 1 in the data session.
        /// </summary>
        public override Account Account => _account ?? (_account = Data.Get<Account>(1, false));

        public override Transaction BeginTransaction()
        {
            return new ReplayTransaction();
        }

        private class ReplayTransaction : Transaction
        {
            public override void Commit(DateTime dateTime)
            {
            }

            public override void Dispose()
            {
            }
        }
    }
}
