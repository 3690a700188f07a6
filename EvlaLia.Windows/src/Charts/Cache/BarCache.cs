/*
 * Keeps a sorted, de-duplicated list of bar times paired with their global indexes for one ticker,
 * timeframe and chart type, and fills it on demand from the chart type's date enumerations.
 * GlobalIndexOf is the entry point. It memoizes results per time and prefetch, and on a miss or a
 * gap it fetches enough times forward or backward to cover the requested span. Offset,
 * GetDateTimesFrom and GetDateTimesTo call it first so the span is cached, then read positions
 * straight from the list. AddBars feeds pairs and bar objects in from outside, and every access to
 * the sorted list happens under a lock on it.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Windows.Charts.Types;

#endregion

namespace EvlaLia.Windows.Charts.Cache
{
    public class BarCache
    {
        private readonly Ticker Ticker;
        private readonly Timeframe Timeframe;
        private readonly ChartType ChartType;
        /// <summary>
        /// Set once a backward fetch returns fewer times than asked. After that, backward refetches
        /// happen only for times absent from the list.
        /// </summary>
        private bool FetchedUntilTheBeginning;
        /// <summary>
        /// Set once a forward fetch returns fewer times than asked. After that, forward refetches
        /// happen only for times absent from the list.
        /// </summary>
        private bool FetchedUntilTheEnd;

        /// <summary>
        /// Sorted pairs of bar time and global index. Lookups build a probe pair with index 0 and
        /// then confirm that the found entry's time matches.
        /// </summary>
        private readonly UniqueSortedList<DateIndexPair> Cache = new UniqueSortedList<DateIndexPair>();
        /// <summary>
        /// Memo of GlobalIndexOf results keyed by time and prefetch. A stored result is returned
        /// without consulting the list again.
        /// </summary>
        private readonly CacheDictionary<string, int> Level2Cache = new CacheDictionary<string, int>(10000);
        private readonly CacheDictionary<DateTime, Bar> Bars = new CacheDictionary<DateTime, Bar>(10000);
        private readonly CacheDictionary<DateTime, DateTime> PrevBarDateTimes = new CacheDictionary<DateTime, DateTime>(10000);

        public BarCache(Ticker ticker, Timeframe timeframe, ChartType chartType)
        {
            Ticker = ticker;
            Timeframe = timeframe;
            ChartType = chartType;
        }

        public int GlobalIndexOf(DateTime dateTime, int prefetch = 0)
        {
            // The key joins the time's binary form and the prefetch, so the same time asked with
            // prefetch 3 and with -3 is memoized separately.
            var key = dateTime.ToBinary() + "." + prefetch;
            if (!Level2Cache.TryGetValue(key, out int result))
                result = Level2Cache[key] = _GlobalIndexOf(dateTime, prefetch);
            return result;
        }

        private int _GlobalIndexOf(DateTime dateTime, int prefetch)
        {
            lock (Cache)
            {
                var index = Cache.IndexOf(new DateIndexPair(dateTime, 0));
                var needRefetch = index < 0 || Cache[index].DateTime != dateTime;
                if (!needRefetch)
                {
                    if (prefetch > 0)
                    {
                        var j = index + prefetch;
                        // The span is whole only if the global indexes differ by as much as the
                        // list positions do. At positions 5 and 8, indexes 100 and 103 are
                        // contiguous, but 100 and 110 mean bars between them are missing from the
                        // list.
                        if (j >= Cache.Count || ((Cache[index].Index - Cache[j].Index) != (index - j)))
                            needRefetch = true;
                    }
                    else if (prefetch < 0)
                    {
                        var j = index + prefetch;
                        if (j < 0 || ((Cache[index].Index - Cache[j].Index) != (index - j)))
                            needRefetch = true;
                    }
                }
                if (needRefetch)
                {
                    // A forward fetch takes prefetch+1 times, starting with dateTime itself.
                    // Getting fewer than that marks the end of the data, and no forward fetch is
                    // made again for a time already cached.
                    if (prefetch >= 0)
                    {
                        // index < 0 forces a fetch even after the end was reached, because the
                        // time itself is not in the list.
                        if (!FetchedUntilTheEnd || index < 0)
                        {
                            var newItems =
                                ChartType.GetDateTimesFrom(Ticker, Timeframe, dateTime)
                                    .Take(prefetch + 1)
                                    .ToArray();
                            foreach (var item in newItems) Cache.Add(item);
                            if (newItems.Length < prefetch + 1)
                                FetchedUntilTheEnd = true;
                        }
                    }
                    else
                    {
                        if (!FetchedUntilTheBeginning || index < 0)
                        {
                            var newItems =
                                ChartType.GetDateTimesTo(Ticker, Timeframe, dateTime).Take(-prefetch + 1)
                                    .ToArray();
                            foreach (var item in newItems) Cache.Add(item);
                            if (newItems.Length < -prefetch + 1)
                                FetchedUntilTheBeginning = true;
                        }
                    }
                    // Searched again because fetched items were inserted and positions may have
                    // shifted. int.MinValue signals that the time is still unknown.
                    index = Cache.IndexOf(new DateIndexPair(dateTime, 0));
                    if (index < 0)
                        return int.MinValue;
                }
                return Cache[index].Index;
            }
        }

        public DateTime? Offset(DateTime startDate, int offset)
        {
            lock (Cache)
            {
                // Monitor locks are reentrant, so the nested lock in _GlobalIndexOf does not
                // block. Passing the offset as prefetch asks for the whole span to be cached, and
                // any negative result is treated as not found.
                if (GlobalIndexOf(startDate, offset) < 0)
                    return null;
                var index = Cache.IndexOf(new DateIndexPair(startDate, 0));
                if (index < 0)
                    return null;
                // Moves by list position, e.g. offset -2 from position 10 reads position 8.
                // Positions outside the list give null.
                index += offset;
                if (index < 0 || index >= Cache.Count)
                    return null;
                return Cache[index].DateTime;
            }
        }

        public IEnumerable<DateTime> GetDateTimesFrom(DateTime startDateTime, int count)
        {
            // In an iterator the lock is taken on the first MoveNext and held across every yield
            // until enumeration finishes or the enumerator is disposed.
            lock (Cache)
            {
                if (GlobalIndexOf(startDateTime, count) < 0)
                    yield break;
                var cacheIndex = Cache.IndexOf(new DateIndexPair(startDateTime, 0));
                if (cacheIndex < 0)
                    yield break;
                // Yields up to count times, starting with startDateTime itself, and stops early at
                // the end of the list.
                for (var i = 0; i < count; i++)
                {
                    if (cacheIndex + i >= Cache.Count)
                        yield break;
                    yield return Cache[cacheIndex + i].DateTime;
                }
            }
        }

        public IEnumerable<DateTime> GetDateTimesTo(DateTime endDateTime, int count)
        {
            lock (Cache)
            {
                if (GlobalIndexOf(endDateTime, -count) < 0)
                    yield break;
                var cacheIndex = Cache.IndexOf(new DateIndexPair(endDateTime, 0));
                if (cacheIndex < 0)
                    yield break;
                // Walks backwards, so times come newest first, starting with endDateTime.
                for (var i = 0; i < count; i++)
                {
                    if (cacheIndex - i < 0)
                        yield break;
                    yield return Cache[cacheIndex - i].DateTime;
                }
            }
        }

        /// <summary>
        /// Chains up to 100 times from the chart type's backward enumeration, mapping each visited
        /// time to the next one yielded, so later calls for those earlier times are answered from
        /// the memo. Returns DateTime.MinValue when nothing was recorded for the requested time.
        /// </summary>
        public DateTime GetPrevBarDateTime(DateTime dateTime)
        {
            if (!PrevBarDateTimes.TryGetValue(dateTime, out var result))
            {
                var visited = dateTime;
                foreach (var pair in ChartType.GetDateTimesTo(Ticker, Timeframe, dateTime).Take(100))
                {
                    PrevBarDateTimes[visited] = pair.DateTime;
                    visited = pair.DateTime;
                }
                if (!PrevBarDateTimes.TryGetValue(dateTime, out result))
                    return DateTime.MinValue;
            }
            return result;
        }

        public bool TryGetBar(DateTime dateTime, out Bar bar)
        {
            lock (Cache)
                return Bars.TryGetValue(dateTime, out bar);
        }

        public Bar GetBar(DateTime dateTime)
        {
            return TryGetBar(dateTime, out var result) ? result : null;
        }

        public void AddBars(IEnumerable<Bar> bars)
        {
            lock (Cache)
            {
                foreach (var bar in bars)
                {
                    // Each bar adds its time/index pair to the sorted list and also stores the bar
                    // object itself, keyed by time.
                    Cache.Add(new DateIndexPair(bar.DateTime, bar.Index));
                    Bars[bar.DateTime] = bar;
                }
            }
        }
    }
}
