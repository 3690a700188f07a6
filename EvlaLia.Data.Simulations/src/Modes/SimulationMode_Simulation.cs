/*
 * Runs the live simulation. A single in-memory incremental database holds the run's state, and a
 * data session and an account are built lazily on it. Every clock change marks the simulation
 * modified, and account updates happen in OnDateTimeChanging. Moving the clock back cuts the file
 * at the new time and reopens the database, pausing the simulation while it does. Transactions
 * wrap the data session's own transactions.
 */
using System;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Incremental;
using EvlaLia.Misc;
using IncrementalORM = EvlaLia.Incremental.IncrementalORM;

namespace EvlaLia.Data.Simulations.Modes
{
    [SimulationMode("Simulation", 1)]
    public class SimulationMode_Simulation : SimulationMode
    {
        private DateTime _dateTime;

        public SimulationMode_Simulation(Simulation simulation) : base(simulation)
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
                if (_dateTime == value)
                    return;

                if (value < MinDateTime)
                    value = MinDateTime;
                if (value > MaxDateTime)
                    value = MaxDateTime;

                // Going back in time needs _simulationDatabase to exist already, from Bytes or
                // Data. IsRunning is switched off around the cut and then restored. The cached
                // data and account are dropped because they hold the later state.
                if (value < _dateTime)
                {
                    var isRunning = Simulation.IsRunning;
                    Simulation.IsRunning = false;
                    _simulationDatabase.File.Cut(value);
                    _simulationDatabase = new IncrementalDatabase(_simulationDatabase.File);
                    _data = null;
                    _account = null;
                    Simulation.IsRunning = isRunning;
                    Simulation.RaiseFlushRequired();
                }
                
                _dateTime = value;
                Simulation.Modified = true;
            }
        }

        public override void OnDateTimeChanging(DateTime endDateTime, TimeSpan tick, Progress progress)
        {
            // The old time is read before the account update. Its difference from the end time is
            // passed on, so moving from 10:00 to 10:05 reports five minutes of screen time.
            var oldDateTime = DateTime;
            if (Account != null)
                Account.OnDateTimeChanged(oldDateTime, endDateTime, tick, progress);
            Simulation.RaiseScreenTime(endDateTime - oldDateTime);
        }

        public override byte[] Bytes
        {
            // The serialized form is the memory file's current content, and it needs the database
            // to exist.
            get { return ((IncrementalFile_Memory)_simulationDatabase.File).ToArray(); }
            set { _simulationDatabase = GetSimulationDatabase(value); }
        }

        private SimulationDatabase _data;
        public override SimulationDatabase Data => _data ?? (_data = new SimulationDatabase(Simulation, GetSimulationDatabase(new byte[] {}).OpenSession()));

        private IncrementalDatabase _simulationDatabase;

        /// <summary>
        /// Creates the database only on the first call; later calls ignore data and return the
        /// existing one, so reading Data after Bytes reuses the loaded file. The file's Modified
        /// event sets this mode's Modified.
        /// </summary>
        private IncrementalDatabase GetSimulationDatabase(byte[] data)
        {
            if (_simulationDatabase == null)
            {
                var file = new IncrementalFile_Memory(data);
                file.Modified += (sender, args) => Modified = true;
                _simulationDatabase = new IncrementalDatabase(file);
            }
            return _simulationDatabase;
        }

        private Account _account;
        public override Account Account => _account ?? (_account = Data.Get<Account>(1, false));

        public override Transaction BeginTransaction()
        {
            return new SimulationTransaction(Data);
        }

        private class SimulationTransaction : Transaction
        {
            private readonly IncrementalORM.Transaction InnerTransaction;

            public SimulationTransaction(SimulationDatabase database)
            {
                InnerTransaction = database.BeginTransaction();
            }

            public override void Commit(DateTime dateTime)
            {
                InnerTransaction.Commit(dateTime);
            }

            public override void Dispose()
            {
                InnerTransaction.Dispose();
            }
        }
    }
}
