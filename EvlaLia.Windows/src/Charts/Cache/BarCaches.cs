using System;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Collections;
using System.Collections.Generic;

namespace EvlaLia.Windows.Charts.Cache
{
    /// <summary>
    /// Cache system that caches bar objects for cpu-intensive operations.
    /// </summary>
    public class BarCaches
    {
        /// <summary>
        /// Cache dictionary.
        /// </summary>
        private readonly CacheDictionary<String, BarCache> Cache = new CacheDictionary<String, BarCache>(10000);

        /// <summary>
        /// Ticker whose update handler is already attached for each key.
        /// </summary>
        private readonly Dictionary<String, Ticker> Subscribed = new Dictionary<String, Ticker>();

        /// <summary>
        /// Gets a cache by ticker, timeframe and chart type.
        /// </summary>
        /// <param name="ticker">Ticker instance.</param>
        /// <param name="timeframe">Timeframe instance.</param>
        /// <param name="chartType">Chart type instance.</param>
        /// <returns>Cache matching the parameters.</returns>
        public BarCache this[Ticker ticker, Timeframe timeframe, ChartType chartType]
        {
            get
            {
                BarCache item;

                // Lookup and insert happen under one lock, so concurrent callers asking for the
                // same combination get the same BarCache instance.
                lock (Cache)
                {
                    // The key joins the ticker, timeframe and chart type names with single spaces.
                    // Each distinct combination gets its own cache.
                    var key = ticker.Name + " " + timeframe.Name + " " + chartType.Name;

                    if (!Cache.TryGetValue(key, out item))
                    {
                        Cache[key] = item = new BarCache(ticker, timeframe, chartType);

                        // Remove the cache in case this ticker changes the quotes

                        Ticker subscribedTicker;
                        if (!Subscribed.TryGetValue(key, out subscribedTicker) || !ReferenceEquals(subscribedTicker, ticker))
                        {
                            Subscribed[key] = ticker;
                            ticker.Updated += delegate
                            {
                                // Dropping the entry on a quote update makes the next access build a
                                // fresh BarCache from the changed quotes. The handler captures this
                                // key, so it removes only this combination.
                                Cache.Remove(key);
                            };
                        }
                    }
                }

                return item;
            }
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void Clear()
        {
            // Uses the same lock as the indexer, so a clear cannot interleave with a lookup and
            // insert.
            lock (Cache)
            {
                Cache.Clear();
            }
        }
    }
}
