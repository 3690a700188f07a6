/*
 * Runs a simulated trading clock over stored quotes and delegates time, account and data to the
 * active SimulationMode. Time moves forward through OnNextTick from wall-clock ticks scaled by
 * Speed, or through Simulate and StepForward. These call Mode.OnDateTimeChanging inside a
 * Transaction that holds a lock until it is disposed. StepBack instead sets DateTime directly.
 * Save and Load write and read the base mode's state, the speed, the total screen time and the
 * layout in a versioned binary format, using a .bak copy for recovery.
 */
using System;
using System.Linq;
using System.Threading;
using EvlaLia;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Simulations.Modes;
using EvlaLia.Misc;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using Extentions = EvlaLia.Extentions;

namespace EvlaLia.Data.Simulations
{
    public class Simulation
    {
        #region Members

        public readonly QuotesStorage Quotes;

        /// <summary>
        /// _mode is the active mode, and SimulationMode is the base mode created in the
        /// constructor. Save and Load always use the base mode.
        /// </summary>
        private SimulationMode _mode;
        public readonly SimulationMode SimulationMode;
        private bool           _isRunning;

        public bool IsBacktesting;

        public string Layout;

        private string _error;

        #endregion // Members

        #region Instance

        /// <summary>
        /// The class subscribes to its own ScreenTime event, so every RaiseScreenTime call adds to
        /// TotalScreenTime.
        /// </summary>
        public Simulation(QuotesStorage quotes)
        {
            Quotes = quotes;
            ScreenTime += OnScreenTime;

            _mode = SimulationMode = new SimulationMode_Simulation(this);
        }

        public SimulationMode Mode
        {
            get { return _mode; }
            // Changing mode stops the clock first. A SimulationMode_Simulation value is swapped
            // for the stored base mode. Any other mode is seeded with the base mode's Bytes, so it
            // starts from the same state.
            set
            {
                IsRunning = false;
                var mode = value;
                if (value is SimulationMode_Simulation)
                    mode = SimulationMode;
                else
                    mode.Bytes = SimulationMode.Bytes;
                _mode = mode;
                RaiseUpdated();
                RaiseFlushRequired();
            }
        }

        public DateTime DateTime
        {
            get { return Mode.DateTime; }
            set { Mode.DateTime = value; }
        }

        public DateTime MinDateTime
        {
            get { return Mode.MinDateTime; }
        }

        public DateTime MaxDateTime
        {
            get { return Mode.MaxDateTime; }
        }

        public SimulationDatabase Data
        {
            get { return Mode.Data; }
        }

        public Account Account
        {
            get { return Mode.Account; }
        }

        /// <summary>
        /// These are the speed multipliers, in ascending order. SpeedUp and SlowDown move to the
        /// next entry, while Speed itself can hold any positive value.
        /// </summary>
        public int[] Speeds = new[] { 1, 2, 3, 4, 5, 6, 10, 15, 30, 60, 120, 300, 600 };

        private int _speed = 1;

        public int Speed
        {
            get { return _speed; }
            set
            {
                // Zero or negative values become 1. Every change marks the simulation as modified,
                // so the speed is saved.
                _speed = value;
                if (_speed <= 0)
                    _speed = 1;
                Modified = true;
            }
        }

        public bool CanSpeedUp
        {
            get { lock (Speeds) return Speed < Speeds[Speeds.Length - 1]; }
        }

        /// <summary>
        /// Picks the first entry larger than the current speed, so a speed of 7 becomes 10. At 600
        /// or above, nothing changes.
        /// </summary>
        public void SpeedUp()
        {
            lock (Speeds)
            foreach (var x in Speeds)
                if (x > Speed)
                {
                    Speed = x;
                    break;
                }
        }

        public bool CanSlowDown
        {
            get { lock (Speeds) return Speed > Speeds[0]; }
        }

        /// <summary>
        /// Scans from the end to find the largest entry smaller than the current speed, so a speed
        /// of 7 becomes 6.
        /// </summary>
        public void SlowDown()
        {
            lock (Speeds)
            for (var n = Speeds.Length - 1; n >= 0; n--)
                if (Speeds[n] < Speed)
                {
                    Speed = Speeds[n];
                    break;
                }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                // While backtesting, the running flag cannot change. The start and stop sounds
                // play only on a real transition.
                if (IsBacktesting)
                    return;
                if (!_isRunning && value) Sounds.Play("SimulationStarted");
                if (_isRunning && !value) Sounds.Play("SimulationStopped");
                _isRunning = value;
            }
        }

        public DateTime ServerTime
        {
            get
            {
                // A stored value of 0 means the time has not been set yet. It is set to the
                // current local time on first read and kept as a DateTime.ToBinary value.
                if (_serverTime == 0)
                    _serverTime = DateTime.Now.ToBinary();
                return DateTime.FromBinary(_serverTime);
            }
            set { _serverTime = value.ToBinary(); }
        }

        public long _serverTime { get; set; }

        public bool WasUpdated
        {
            get { return Mode.WasUpdated; }
            set { Mode.WasUpdated = value; }
        }

        public void RaiseUpdated()
        {
            WasUpdated = true;
        }

        /// <summary>
        /// Advances the simulated clock by the wall-clock time since the last tick, multiplied by
        /// Speed. For example, 500 ms at speed 10 moves the clock 5 s. While stopped, only the
        /// reference time is updated, so resuming does not jump ahead by the paused time.
        /// </summary>
        public void OnNextTick(DateTime serverTime)
        {
            if (IsBacktesting)
                return;

            if (!IsRunning)
            {
                ServerTime = serverTime;
                return;
            }

            var diff = serverTime - ServerTime;
            var step = TimeSpan.FromMilliseconds(diff.TotalMilliseconds * Speed);
            var cmp = DateTime;

            // If the current time is outside market hours, the target moves forward a minute at a
            // time until it is inside them, and the step becomes one minute. The new target is the
            // first in-hours minute plus one minute.
            while (!Quotes.IsInMarketHours(cmp, cmp + TimeSpan.FromMinutes(1)))
            {
                step = TimeSpan.FromMinutes(1);
                cmp += TimeSpan.FromMinutes(1);
            }

            // The change happens under the transaction lock. ServerTime is updated inside it, so
            // the next tick measures from this moment.
            using (var transaction = BeginTransaction())
            {
                Mode.OnDateTimeChanging(cmp + step, step, null);
                ServerTime = serverTime;
                transaction.Commit();
            }

            RaiseUpdated();
        }

        /// <summary>
        /// Always moves to endDateTime. The market-hours loop only changes the granularity passed
        /// as the step: one minute if the current time is outside market hours, otherwise the whole
        /// distance.
        /// </summary>
        public void Simulate(DateTime endDateTime)
        {
            var start = DateTime;
            var step  = endDateTime - start;

            while (!Quotes.IsInMarketHours(start, start + TimeSpan.FromMinutes(1)))
            {
                step = TimeSpan.FromMinutes(1);
                start += TimeSpan.FromMinutes(1);
            }

            Mode.OnDateTimeChanging(endDateTime, step, null);
            RaiseUpdated();
        }

        /// <summary>
        /// Returns true only at exactly 22:00 on a Sunday or a Friday.
        /// </summary>
        public bool IsSessionBoundaries(DateTime date)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    if (date.Hour == 22 && date.Minute == 0)
                        return true;
                    break;
                case DayOfWeek.Friday:
                    if (date.Hour == 22 && date.Minute == 0)
                        return true;
                    break;
                default:
                    return false;
            }
            return false;
        }

        #endregion // Instance

        #region Stepper

        public static readonly TimeSpan InvalidStep = TimeSpan.FromMilliseconds(0);

        /// <summary>
        /// Parses text such as "5 bars" into a TimeSpan. The count must be between 1 and 98, and
        /// the text must have two tokens. Ticks, bars and random days are stored as millisecond
        /// codes: ticks as the count, bars as 100 plus the count, and random days as 200 plus the
        /// count, so "5 bars" becomes 105 ms. Anything else returns InvalidStep.
        /// </summary>
        public static TimeSpan ParseStep(string name)
        {
            var tokens = name.SplitWithoutEmptyEntries(" ", StringSplitOptions.RemoveEmptyEntries);

            if (tokens.Length != 2)
                return InvalidStep;

            var value = Format.ToInt32(tokens[0]);
            if (value <= 0 || value >= 99)
                return InvalidStep;

            switch (tokens[1].ToLower())
            {
                case "tick":
                case "ticks":
                case "t":
                    return TimeSpan.FromMilliseconds(value);
                case "bars":
                case "bar":
                case "b":
                    return TimeSpan.FromMilliseconds(100 + value);
                case "sec":
                case "second":
                case "seconds":
                case "s":
                    return TimeSpan.FromSeconds(value);
                case "min":
                case "minute":
                case "minutes":
                case "m":
                    return TimeSpan.FromMinutes(value);
                case "hour":
                case "hours":
                case "hr":
                case "h":
                    return TimeSpan.FromHours(value);
                case "days":
                case "day":
                case "d":
                    return TimeSpan.FromDays(value);
                case "random_day":
                case "random_days":
                    return TimeSpan.FromMilliseconds(200 + value);
                default:
                    return InvalidStep;
            }
        }

        /// <summary>
        /// Decodes a tick count from a step below 100 ms. InvalidStep decodes to 0, which means no
        /// tick step.
        /// </summary>
        private int TickStep(TimeSpan step)
        {
            if (step < TimeSpan.FromMilliseconds(100))
                return (int)step.TotalMilliseconds;
            return 0;
        }

        /// <summary>
        /// Decodes a bar count from a step strictly between 100 and 200 ms.
        /// </summary>
        private int BarStep(TimeSpan step)
        {
            if (step > TimeSpan.FromMilliseconds(100) && step < TimeSpan.FromMilliseconds(200))
                return (int)step.TotalMilliseconds - 100;
            return 0;
        }

        /// <summary>
        /// Decodes a random-day count from a step strictly between 200 and 300 ms.
        /// </summary>
        private int RandomStep(TimeSpan step)
        {
            if (step > TimeSpan.FromMilliseconds(200) && step < TimeSpan.FromMilliseconds(300))
                return (int)step.TotalMilliseconds - 200;
            return 0;
        }

        private readonly Random Random  = new Random();

        /// <summary>
        /// The base number of seconds used as the advance granularity for large forward steps. It
        /// is multiplied by 5 or 30 for longer jumps.
        /// </summary>
        public int LargeSimulationStep = 10;

        /// <summary>
        /// Moves the clock backward while paused, then restores the previous running state. The
        /// time is set directly, without a transaction or OnDateTimeChanging. If an
        /// ArgumentOutOfRangeException occurs, the method returns early, leaving the simulation
        /// stopped and not raising an update.
        /// </summary>
        public void StepBack(Ticker ticker, Timeframe timeframe, TimeSpan step)
        {
            if (ticker == null)
                return;
            if (Mode.Account == null)
                return;
            if (IsBacktesting)
                return;
            Sounds.Play("SimulationStepBack");

            var isRunning = IsRunning;
            IsRunning = false;
            try
            {
                if (RandomStep(step) > 0)
                {
                    // Jumps back a random number of minutes, below the encoded number of days.
                    var newDateTime = DateTime - TimeSpan.FromMinutes(Random.Next((int)TimeSpan.FromDays(RandomStep(step)).TotalMinutes));
                    DateTime = newDateTime;
                }
                else if (TickStep(step) > 0)
                {
                    var tick = ticker.GetTick(DateTime);
                    // Walks back one PrevTick at a time. If the chain ends early, the time stays
                    // unchanged.
                    for (var n = 0; n < TickStep(step); n++)
                    {
                        if (tick == null)
                            break;
                        tick = tick.PrevTick;
                    }
                    if (tick != null)
                        DateTime = tick.DateTime;
                }
                else if (BarStep(step) > 0)
                {
                    var skip = BarStep(step);    
                    // Takes the bar at index N of the sequence returned by GetBarsTo from the
                    // current time. If that sequence is too short, the time stays unchanged.
                    var bar  = ticker.GetBarsTo(timeframe, DateTime).Skip(skip).FirstOrDefault();
                    if (bar != null)
                        DateTime = bar.DateTime;
                }
                else
                {
                    DateTime -= step;
                }
            }
            catch(ArgumentOutOfRangeException)
            {
                return;
            }

            IsRunning = isRunning;
            RaiseUpdated();
        }

        /// <summary>
        /// Moves the clock forward inside a progress scope and a transaction, so the mode advances
        /// to the target in increments of the chosen size. TimeSpan.MaxValue jumps straight to
        /// MaxDateTime.
        /// </summary>
        public void StepForward(Ticker ticker, Timeframe timeframe, TimeSpan step)
        {
            if (ticker == null)
                return;
            if (Account == null)
                return;
            if (Quotes == null)
                return;
            if (IsBacktesting)
                return;
            Sounds.Play("SimulationStepForward");

            using (var progress = new Misc.Progress())
            using (var transaction = BeginTransaction())
            {
                IsRunning = false;

                if (step == TimeSpan.MaxValue)
                    DateTime = MaxDateTime;
                else if (RandomStep(step) > 0)
                {
                    var newDateTime = DateTime + TimeSpan.FromMinutes(Random.Next((int)TimeSpan.FromDays(RandomStep(step)).TotalMinutes));
                    // A random jump is simulated in fixed increments of LargeSimulationStep × 30
                    // seconds.
                    Mode.OnDateTimeChanging(newDateTime, TimeSpan.FromSeconds(LargeSimulationStep * 30), progress);
                }
                else if (TickStep(step) > 0)
                {
                    var tick = ticker.GetTick(DateTime);
                    for (var n = 0; n < TickStep(step); n++)
                    {
                        if (tick == null)
                            break;
                        tick = tick.NextTick;
                    }
                    if (tick != null)
                        Mode.OnDateTimeChanging(tick.DateTime, tick.DateTime - DateTime, progress);
                }
                else if (BarStep(step) > 0)
                {
                    var skip = BarStep(step);
                    // When the current time falls inside a bar rather than at its start, the skip
                    // is reduced by one.
                    if (timeframe.Reset(ticker, DateTime) != DateTime)
                        skip--;
                    var bar  = ticker.GetBarsFrom(timeframe, DateTime).Skip(skip).FirstOrDefault();
                    if (bar != null)
                    {
                        step = bar.DateTime - DateTime;
                        var advance = TimeSpan.FromSeconds(1);
                        // The increment grows with the jump: 1 s below 1 h, 10 s from 1 h, 50 s
                        // from 4 h, and 300 s from 1 day when LargeSimulationStep is 10. For
                        // example, a two-day jump uses 300 s.
                        if (step >= TimeSpan.FromHours(1))
                            advance = TimeSpan.FromSeconds(LargeSimulationStep);
                        if (step >= TimeSpan.FromHours(4))
                            advance = TimeSpan.FromSeconds(LargeSimulationStep * 5);
                        if (step >= TimeSpan.FromDays(1))
                            advance = TimeSpan.FromSeconds(LargeSimulationStep * 30);
                        Mode.OnDateTimeChanging(bar.DateTime, advance, progress);
                    }
                }
                else
                {
                    // Uses the same increment table as the bar step, based on the requested step
                    // length.
                    var advance = TimeSpan.FromSeconds(1);
                    if (step >= TimeSpan.FromHours(1))
                        advance = TimeSpan.FromSeconds(LargeSimulationStep);
                    if (step >= TimeSpan.FromHours(4))
                        advance = TimeSpan.FromSeconds(LargeSimulationStep * 5);
                    if (step >= TimeSpan.FromDays(1))
                        advance = TimeSpan.FromSeconds(LargeSimulationStep * 30);
                    Mode.OnDateTimeChanging(DateTime + step, advance, progress);
                }

                transaction.Commit();
            }
            RaiseUpdated();
        }

        #endregion // Stepper

        #region Serialize

        public bool Modified
        {
            get { return Mode.Modified; }
            set { Mode.Modified = value; }
        }

        public event EventHandler FlushRequired;

        public void RaiseFlushRequired()
        {
            FlushRequired?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Copies any existing file to .bak before overwriting it, so Load can recover from a
        /// failed write. The format is a header string, version 3, the base mode's time, the speed,
        /// the mode blob, the screen hours and the layout.
        /// </summary>
        public void Save(string filePath)
        {
            if (Extentions.FileExists(filePath))
                System.IO.File.Copy(filePath, filePath + ".bak", true);

            using (var writer = new MemoryWriter(65536))
            {
                writer.Write("EvlaLia.Simulation");
                writer.Write(3);

                writer.Write(SimulationMode.DateTime);
                writer.Write(Speed);
                writer.WriteBlob(SimulationMode.Bytes);

                // Stored as whole hours, so 90 minutes of screen time is saved as 1.
                writer.Write((int)TotalScreenTime.TotalHours);

                writer.Write(Layout);

                Extentions.WriteAllBytes(filePath, writer.ToArray());

                Modified = false;
            }
        }

        /// <summary>
        /// A wrong header or an unknown version returns silently. Version 1 files lack the screen
        /// time and layout, and version 2 files lack the layout.
        /// </summary>
        public void Load(string filePath)
        {
            try
            {
                using (var reader = new MemoryReader(Extentions.ReadAllBytes(filePath, null)))
                {
                    var head = reader.ReadString();
                    if (head != "EvlaLia.Simulation")
                        return;

                    var version = reader.ReadInt32();
                    if (version != 1 && version != 2 && version != 3)
                        return;

                    SimulationMode.DateTime = reader.ReadDateTime();
                    Speed = reader.ReadInt32();
                    // Resets the tick reference to now, so the first tick after loading does not
                    // count the time the file was closed.
                    ServerTime = DateTime.Now;
                    SimulationMode.Bytes = reader.ReadBlob();

                    if (version >= 2)
                        TotalScreenTime = TimeSpan.FromHours(reader.ReadInt32());

                    if (version >= 3)
                        Layout = reader.ReadString();

                    Modified = false;
                }
            }
            catch
            {
                // On any failure, the backup replaces the file and is deleted, then loading is
                // retried once. A second failure finds no backup and sets Error.
                var backup = filePath + ".bak";
                if (Extentions.FileExists(backup))
                {
                    System.IO.File.Copy(backup, filePath, true);
                    EvlaLia.Extentions.DeleteFile(backup, false);

                    Load(filePath);
                }
                else
                    Error = "Can't load simulation data";
            }
        }

        #endregion // Serialize

        #region Error

        /// <summary>
        /// An explicitly set error takes priority. Otherwise, a missing account is reported as an
        /// empty file.
        /// </summary>
        public string Error
        {
            get
            {
                if (_error.HasValue())
                    return _error;
                if (Account == null)
                    return "Empty simulation file";
                return null;
            }
            set { _error = value; }
        }

        #endregion // Error

        #region Transaction

        /// <summary>
        /// Takes TransactionLock and keeps it until the returned transaction is disposed. Because a
        /// Monitor lock belongs to its thread, the transaction must be disposed on the thread that
        /// began it. If constructing the transaction throws, the lock is released before
        /// rethrowing.
        /// </summary>
        public Transaction BeginTransaction()
        {
            Monitor.Enter(TransactionLock);
            try
            {
                CurrentTransaction = new Transaction(this);
            }
            catch
            {
                Monitor.Exit(TransactionLock);
                throw;
            }
            CurrentTransaction.Disposed += OnTransactionDisposed;
            return CurrentTransaction;
        }

        private Transaction CurrentTransaction;
        private readonly object TransactionLock = new object();

        /// <summary>
        /// Called when the transaction is disposed. It detaches the handler, releases the lock
        /// taken in BeginTransaction, and marks the simulation as updated.
        /// </summary>
        private void OnTransactionDisposed(object sender, EventArgs eventArgs)
        {
            CurrentTransaction.Disposed -= OnTransactionDisposed;
            Monitor.Exit(TransactionLock);
            RaiseUpdated();
        }

        /// <summary>
        /// Wraps the active mode's own transaction. Commit records the simulation's current
        /// DateTime, so call it after the time has moved. Dispose ends the inner transaction first,
        /// then releases the outer lock.
        /// </summary>
        public class Transaction : IDisposable
        {
            public readonly Simulation Simulation;
            private readonly SimulationMode.Transaction InnerTransaction;

            public Transaction(Simulation simulation)
            {
                this.Simulation = simulation;
                InnerTransaction = simulation.Mode.BeginTransaction();
            }

            public event EventHandler Disposed;

            public void Commit()
            {
                InnerTransaction.Commit(Simulation.DateTime);
            }

            public void Dispose()
            {
                InnerTransaction.Dispose();
                Disposed?.Invoke(this, new EventArgs());
            }
        }

        #endregion // Transaction

        #region Screen Time

        /// <summary>
        /// Callers report viewing time through this event. The total is accumulated in
        /// TotalScreenTime and saved in whole hours.
        /// </summary>
        public event EventHandler<EventArgs<TimeSpan>> ScreenTime;

        public void RaiseScreenTime(TimeSpan timeSpan)
        {
            ScreenTime?.Invoke(this, new EventArgs<TimeSpan>(timeSpan));
        }

        private TimeSpan TotalScreenTime = TimeSpan.FromSeconds(0);

        private void OnScreenTime(object sender, EventArgs<TimeSpan> eventArgs)
        {
            TotalScreenTime += eventArgs.Value;
        }

        #endregion // Screen Time

        #region Order Closed

        public event EventHandler<EventArgs<Order>> OrderClosed;

        public void RaiseOrderClosed(Order order)
        {
            OrderClosed?.Invoke(this, new EventArgs<Order>(order));
        }

        #endregion // Order Closed

        #region Market Orders

        public bool CanCreateOrders
        {
            get
            {
                return true;
            }
        }

        #endregion // Market Orders
    }
}
