/*
 * Stores byte arrays by string key, each with an expiry time of now plus Expires. A
 * BackgroundTimer, set to the same interval, runs Cleanup, which removes entries whose expiry has
 * passed. Reads do not look at the expiry, so an entry can still be read until the next Cleanup
 * pass removes it. Dispose disposes the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using EvlaLia.Threads;

namespace EvlaLia.Collections
{
    public class Cache : IDisposable
    {
        private readonly ConcurrentDictionary<string, KeyValuePair<DateTime, byte[]>> Data = new ConcurrentDictionary<string, KeyValuePair<DateTime, byte[]>>();
        private readonly TimeSpan Expires;
        private readonly BackgroundTimer Timer;

        public Cache(TimeSpan expires = default(TimeSpan))
        {
            // A zero or omitted span becomes one minute, used both as the entry lifetime and as
            // the timer interval.
            if (expires == default(TimeSpan)) expires = new TimeSpan(0, 1, 0);
            Expires = expires;
            Timer = new BackgroundTimer {Action = Cleanup, TimeSpan = expires, IsActive = true};
        }

        public byte[] this[string key]
        {
            get
            {
                if (!key.HasValue()) return null;
                KeyValuePair<DateTime, byte[]> item;
                if (!Data.TryGetValue(key, out item)) return null;
                return item.Value;
            }
            set
            {
                if (!key.HasValue()) return;
                // Writing an existing key replaces its bytes and restarts its lifetime.
                Data[key] = new KeyValuePair<DateTime, byte[]>(DateTime.Now + Expires, value);
            }
        }

        public void Dispose()
        {
            Timer.Dispose();
        }

        private void Cleanup()
        {
            DateTime now = DateTime.Now;
            // Loops over a ToArray snapshot, so removing entries does not disturb the loop.
            foreach (KeyValuePair<string, KeyValuePair<DateTime, byte[]>> pair in Data.ToArray())
            {
                KeyValuePair<DateTime, byte[]> item = pair.Value;
                if (item.Key < now) Data.TryRemove(pair.Key, out item);
            }
        }
    }
}
