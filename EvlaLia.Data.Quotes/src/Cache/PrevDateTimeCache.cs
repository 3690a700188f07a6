/*
 * Caches one DateTime result per ticker, timeframe and input DateTime, in lists indexed directly
 * by ticker ID and then timeframe ID, each leaf a CacheDictionary sized by MaxSize. TryGetValue
 * only reads and never grows the lists, while AddValue creates missing slots first. The whole
 * cache is dropped on Clear or when MemoryManager raises NeedMoreMemory.
 */
using System;
using System.Collections.Generic;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Misc;

namespace EvlaLia.Data.Quotes.Cache
{
    public class PrevDateTimeCache
    {
        private readonly List<List<CacheDictionary<long, DateTime>>> Cache = new List<List<CacheDictionary<long, DateTime>>>();
        /// <summary>
        /// Read only when a timeframe dictionary is created, so a change affects only dictionaries
        /// created afterwards.
        /// </summary>
        public int MaxSize = 1024*1024;

        public PrevDateTimeCache()
        {
            MemoryManager.NeedMoreMemory += OnNeedMoreMemory;
        }

        private void OnNeedMoreMemory(object sender, EventArgs eventArgs)
        {
            Cache.Clear();
        }

        private List<CacheDictionary<long, DateTime>> GetTickerCache(Ticker ticker)
        {
            if (ticker.ID >= Cache.Count) return null;
            return Cache[ticker.ID];
        }

        private List<CacheDictionary<long, DateTime>> CreateTickerCache(Ticker ticker)
        {
            // Pads with empty lists up to the ID: ID 5 on an empty cache adds six lists, at
            // indexes 0 to 5.
            if (ticker.ID >= Cache.Count)
                while (ticker.ID >= Cache.Count)
                    Cache.Add(new List<CacheDictionary<long, DateTime>>());
            return Cache[ticker.ID];
        }

        private CacheDictionary<long, DateTime> GetTimeframeCache(List<CacheDictionary<long, DateTime>> tickerCache, Timeframe timeframe)
        {
            if (timeframe.ID >= tickerCache.Count) return null;
            return tickerCache[timeframe.ID];
        }

        private CacheDictionary<long, DateTime> CreateTimeframeCache(List<CacheDictionary<long, DateTime>> tickerCache, Timeframe timeframe)
        {
            if (timeframe.ID >= tickerCache.Count)
                while (timeframe.ID >= tickerCache.Count)
                    tickerCache.Add(new CacheDictionary<long, DateTime>(MaxSize));
            return tickerCache[timeframe.ID];
        }

        public bool TryGetValue(Ticker ticker, Timeframe timeframe, DateTime dateTime, out DateTime result)
        {
            var tickerCache = GetTickerCache(ticker);
            if (tickerCache != null)
            {
                var timeframeCache = GetTimeframeCache(tickerCache, timeframe);
                // Keys are DateTime.ToBinary values, which encode Kind along with ticks, so equal
                // ticks with a different Kind miss.
                if (timeframeCache != null) return timeframeCache.TryGetValue(dateTime.ToBinary(), out result);
            }
            // A missing ticker or timeframe slot is a miss, and no slot is created.
            result = DateTime.MinValue;
            return false;
        }

        public void AddValue(Ticker ticker, Timeframe timeframe, DateTime dateTime, DateTime value)
        {
            var tickerCache = CreateTickerCache(ticker);
            var timeframeCache = CreateTimeframeCache(tickerCache, timeframe);
            timeframeCache[dateTime.ToBinary()] = value;
        }

        public void Clear()
        {
            Cache.Clear();
        }
    }
}
