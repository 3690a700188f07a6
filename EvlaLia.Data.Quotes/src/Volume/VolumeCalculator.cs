/*
 * Counts the ticks in each bar without blocking the caller. The indexer returns a cached count, or
 * queues the bar start and returns 0. Calculate runs from a background timer set to 100 ms; it
 * fills the cache for the queued times and then removes them from the queue. Tasks is shared
 * between threads and is accessed only under its lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Threads;

namespace EvlaLia.Data.Quotes.Volume
{
    public class VolumeCalculator : IDisposable
    {
        private readonly Ticker Ticker;
        private readonly Timeframes.Timeframe Timeframe;
        private readonly BackgroundTimer Timer;
        private readonly CacheDictionary<DateTime, int> Cache = new CacheDictionary<DateTime, int>(1024);
        private readonly SortedSet<DateTime> Tasks = new SortedSet<DateTime>();

        public VolumeCalculator(Ticker ticker, Timeframes.Timeframe timeframe)
        {
            Ticker = ticker;
            Timeframe = timeframe;

            Timer = new BackgroundTimer
            {
                TimeSpan = TimeSpan.FromMilliseconds(100),
                Action = Calculate,
                IsActive = true
            };
        }

        public int CalculationProgress
        {
            get
            {
                lock (Tasks)
                {
                    var r1 = Tasks.Count;
                    if (r1 == 0)
                        return 100;

                    // The share of queued times already counted; for example, 1 of 4 gives 25.
                    return Tasks.Count(x => Cache.ContainsKey(x)) * 100 / r1;
                }
            }
        }

        public int this[DateTime dateTime]
        {
            get
            {
                // During an import nothing is queued, so callers get 0 until they ask again later.
                if (Ticker.IsImporting)
                    return 0;

                if (!Cache.TryGetValue(dateTime, out var value))
                {
                    lock (Tasks)
                        Tasks.Add(dateTime);

                    return 0;
                }

                return value;
            }
        }

        public void Dispose()
        {
            Timer.Dispose();
        }

        private void Calculate()
        {
            DateTime[] tasks;
            // The snapshot is taken in descending order so the latest bar starts are counted
            // first, and counting runs without holding the lock.
            lock (Tasks)
                tasks = Tasks.Reverse().ToArray();

            try
            {
                foreach (var task in tasks)
                {
                    if (Cache.ContainsKey(task))
                        continue;

                    if (Timeframe.BarWidth != TimeSpan.Zero)
                        Cache[task] = Ticker.Ticks.GetRange(task, task + Timeframe.BarWidth).Count();
                    else
                    {
                        // With zero BarWidth the bar ends where the next bar starts. If there is
                        // no next bar yet, nothing is cached and the time is queued again on the
                        // next lookup.
                        var bar = Ticker.GetBarsFrom(Timeframe, task).Skip(1).FirstOrDefault();
                        if (bar != null)
                            Cache[task] = Ticker.Ticks.GetRange(task, bar.DateTime).Count();
                    }
                }
            }
            catch
            {
            }

            // Every snapshot time is removed even if counting it failed; times queued in the
            // meantime stay in Tasks.
            lock (Tasks)
            {
                foreach (var task in tasks)
                    Tasks.Remove(task);
            }
        }
    }
}
