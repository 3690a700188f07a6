/*
 * Builds line break bars from the bars of another timeframe: a new line appears only when a source
 * close breaks past the extreme of the last Width lines. Because bar start times depend on price,
 * Reset looks up stored bars instead of rounding, and it caches the results until the next
 * complete generation. The base constructor receives no bar width, so BarWidth stays zero;
 * VolumeCalculator handles that case by counting up to the next bar.
 */
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Cache;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Data.Quotes.Timeframes
{
    public class Timeframe_LINEBREAK : Timeframe
    {
        public readonly Timeframe SourceTimeframe;

        #region Fields

        readonly PrevDateTimeCache ResetCache = new PrevDateTimeCache();

        #endregion

        public Timeframe_LINEBREAK(int id, int width, Timeframe sourceTimeframe) : base(id, width)
        {
            if (Width < 1)
                throw new NotSupportedException("Line Break timeframes must be wider than 1".Translate());
            SourceTimeframe = sourceTimeframe;

            // Source name and width make up the name; for example, source H1 with Width 3 gives
            // "H1_3LINEBREAK".
            Name = sourceTimeframe.Name + "_" + Width + "LINEBREAK";
        }

        public override DateTime Reset(Ticker ticker, DateTime dateTime)
        {
            if (!ResetCache.TryGetValue(ticker, this, dateTime, out var result))
            {
                // The bar start is taken from the first bar that GetBarsTo returns for this
                // timeframe up to dateTime, or DateTime.MinValue when there is no bar.
                var bar = ticker.GetBarsTo(this, dateTime).FirstOrDefault();
                result = bar == null ? DateTime.MinValue : bar.DateTime;
                ResetCache.AddValue(ticker, this, dateTime, result);
            }

            return result;
        }

        public override IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress)
        {
            return Generate((IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[SourceTimeframe, ticker.TimeZoneConverter])));
        }

        IEnumerable<Bar> Generate(IEnumerable<Bar> bars)
        {
            // The queue is sized to Width, and Recent is the last line produced.
            var prevBars = new FixedSizeQueue<Bar>(Width);
            foreach (var b in bars)
            {
                Bar result = null;

                // Until Width lines exist, every source bar becomes a line spanning its own open
                // and close.
                if (prevBars.Count < Width)
                {
                    result = new Bar(b.DateTime, b.Precision, b.Open, Math.Max(b.Open, b.Close), Math.Min(b.Open, b.Close),
                        b.Close);
                }
                else
                {
                    // With Width 3 and line lows 1.10, 1.12 and 1.11, a close of 1.09 starts a
                    // down line from the last line's close to 1.09. A close inside the range of
                    // the last lines produces no bar.
                    if (b.Close < prevBars.Min(x => x.Low))
                        result = new Bar(b.DateTime, b.Precision, prevBars.Recent.Close, 
                            prevBars.Recent.Close, b.Close, b.Close);
                    if (b.Close > prevBars.Max(x => x.High))
                        result = new Bar(b.DateTime, b.Precision, prevBars.Recent.Close, 
                            b.Close, prevBars.Recent.Close, b.Close);
                }


                if (result != null)
                {
                    prevBars.Enqueue(result);
                    yield return result;
                }
            }

            // This line runs only when the sequence is enumerated to its end, and it drops the
            // cached Reset results from before the new bars.
            ResetCache.Clear();
        }

        public override Bar GetLastBar(Ticker ticker, DateTime dateTime, List<Bar> bars)
        {
            if (bars.Count == 0)
                return null;

            var recentBar = bars[0];
            var tick = ticker.GetTick(dateTime);
            if (tick == null)
                return null;

            // The open line is stretched between its open and the current bid, and the bid becomes
            // its close.
            var low32 = Math.Min(tick.Bid32, recentBar.Open32);
            var high32 = Math.Max(tick.Bid32, recentBar.Open32);

            return new Bar(recentBar.DateTime, recentBar.Precision, recentBar.Open32, high32, low32, tick.Bid32);
        }

        public override int TimeSpan2Diff(TimeSpan timeSpan)
        {
            // Index differences count minutes for sources a minute or wider and milliseconds
            // otherwise; 90 seconds gives 1 or 90000.
            if (SourceTimeframe.BarWidth >= TimeSpan.FromMinutes(1))
                return (int) timeSpan.TotalMinutes;

            return (int) timeSpan.TotalMilliseconds;
        }

        public override TimeSpan Diff2TimeSpan(int diff)
        {
            if (SourceTimeframe.BarWidth >= TimeSpan.FromMinutes(1))
                return TimeSpan.FromMinutes(diff);

            return TimeSpan.FromMilliseconds(diff);
        }
    }
}
