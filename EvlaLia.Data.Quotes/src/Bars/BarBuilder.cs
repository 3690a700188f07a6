using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using System;
using System.Collections.Generic;

namespace EvlaLia.Data.Quotes.Bars
{
    /// <summary>
    /// A bar generator for a series of Bar or Tick instances. 
    /// </summary>
    public class BarBuilder
    {
        /// <summary>
        /// The timestamp of a generating bar. 
        /// </summary>
        public readonly DateTime DateTime;
        readonly Timeframe Timeframe;
        /// <summary>
        /// The close value of a generating bar in normalized integer format. 
        /// </summary>
        public int Close;
        /// <summary>
        /// The maximum value of a generating bar in normalized integer format. 
        /// </summary>
        public int High;
        /// <summary>
        /// The minimum value of a generating bar in normalized integer format. 
        /// </summary>
        public int Low;
        /// <summary>
        /// The open value of a generating bar in normalized integer format. 
        /// </summary>
        public int Open;
        /// <summary>
        /// The precision of a generating bar. 
        /// </summary>
        public byte Precision;
        /// <summary>
        /// The number of ticks of a generating bar. 
        /// </summary>
        public int Volume;
        /// <summary>
        /// creates a new bar generator by a timeframe and a timestamp of a starting bar.
        /// </summary>
        /// <param name="timeframe"></param>
        /// <param name="dateTime"></param>
        public BarBuilder(Timeframe timeframe, DateTime dateTime)
        {
            Timeframe = timeframe;
            DateTime = dateTime;
        }
        /// <summary>
        /// returns true if the generator is empty.
        /// </summary>
        public bool IsEmpty { get; private set; } = true;
        /// <summary>
        /// adds a new tick to a bar and updates a bar in order to the increasing timestamp. 
        /// </summary>
        /// <param name="tick"></param>
        public void Add(Tick tick)
        {
            // The first tick sets all four prices and a volume of 1; later ticks only widen High
            // and Low and move Close, so Open stays the earliest tick and ticks must come in
            // increasing time.
            if (IsEmpty)
            {
                Precision = tick.Precision;
                Open = tick.Bid32;
                High = tick.Bid32;
                Low = tick.Bid32;
                Close = tick.Bid32;
                Volume = 1;
                IsEmpty = false;
                return;
            }
            if (High < tick.Bid32) High = tick.Bid32;
            if (Low > tick.Bid32) Low = tick.Bid32;
            Close = tick.Bid32;
            Volume++;
        }
        /// <summary>
        /// The generator tries to add a new tick or return false if the timestamp of this generator is too old.
        /// </summary>
        /// <param name="tick"></param>
        /// <returns></returns>
        public bool TryAdd(Tick tick)
        {
            // A tick outside this bar's period leaves the builder unchanged; the caller then
            // closes this bar and starts a new builder.
            if (!Timeframe.AreEqual(tick.Ticker, DateTime, tick.DateTime)) return false;
            Add(tick);
            return true;
        }
        /// <summary>
        /// The generator tries to add a previous bar with a proper timestamp or return false if the timestamp of this generator is too old.
        /// </summary>
        /// <param name="bar"></param>
        /// <returns></returns>
        public bool TryAdd(Bar bar)
        {
            if (!Timeframe.AreEqual(null, DateTime, bar.DateTime)) return false;
            // Open is taken only from the first bar added, so finer bars must come in increasing
            // time.
            if (IsEmpty)
            {
                Precision = bar.Precision;
                Open = bar.Open32;
                High = bar.High32;
                Low = bar.Low32;
                Close = bar.Close32;
                Volume = bar.Volume;
                IsEmpty = false;
            }
            else
            {
                if (High < bar.High32) High = bar.High32;
                if (Low > bar.Low32) Low = bar.Low32;
                Close = bar.Close32;
                // Volume sums the tick counts of the finer bars, e.g. bars of 12 and 30 ticks give
                // 42.
                Volume += bar.Volume;
            }
            return true;
        }
        /// <summary>
        /// adds a new tick to a bar and updates a bar in a reversed order of the decreasing timestamp. 
        /// </summary>
        /// <param name="tick"></param>
        public bool TryAddReverse(Tick tick)
        {
            if (!Timeframe.AreEqual(tick.Ticker, DateTime, tick.DateTime)) return false;
            if (IsEmpty)
            {
                Precision = tick.Precision;
                Open = tick.Bid32;
                High = tick.Bid32;
                Low = tick.Bid32;
                Close = tick.Bid32;
                Volume = 1;
                IsEmpty = false;
            }
            else
            {
                if (High < tick.Bid32) High = tick.Bid32;
                if (Low > tick.Bid32) Low = tick.Bid32;
                // In reverse order each earlier tick replaces Open, while Close stays at the first
                // tick added. Example: ticks added as 5, 7, 3 give Close 5, High 7, Low 3, Open 3.
                Open = tick.Bid32;
                Volume++;
            }
            return true;
        }
        /// <summary>
        /// returns a Bar by a generating bar. The generator is difficult to use anymore after that.
        /// </summary>
        /// <returns></returns>
        public Bar ToBar()
        {
            // An empty builder has no prices to return.
            if (IsEmpty) throw new NotSupportedException();

            return new Bar(DateTime.ToBinary(), Precision, Open, High, Low, Close) { Volume = Volume };
        }
        /// <summary>
        /// Generates bars with a specified timeframe by ticks in order to the increasing timestamp. 
        /// </summary>
        /// <param name="timeframe"></param>
        /// <param name="ticks"></param>
        /// <returns></returns>
        public static IEnumerable<Bar> Generate(Timeframe timeframe, IEnumerable<Tick> ticks)
        {
            BarBuilder builder = null;
            foreach (var tick in ticks)
            {
                // The first builder starts at the period start that Reset gives for the first
                // tick; empty input yields no bars.
                if (builder == null) builder = new BarBuilder(timeframe, timeframe.Reset(null, tick.DateTime));
                if (!builder.TryAdd(tick))
                {
                    if (!builder.IsEmpty) yield return builder.ToBar();
                    // Builders are only created for periods that contain a tick, so gaps in the
                    // input yield no empty bars.
                    builder = new BarBuilder(timeframe, timeframe.Reset(null, tick.DateTime));
                    builder.TryAdd(tick);
                }
            }
            // The last bar is yielded even if its period is not complete.
            if (builder != null && !builder.IsEmpty) yield return builder.ToBar();
        }
        /// <summary>
        /// generates bars with a specified timeframe by bars in order to the increasing timestamp. 
        /// </summary>
        /// <param name="timeframe"></param>
        /// <param name="bars"></param>
        /// <returns></returns>
        public static IEnumerable<Bar> Generate(Timeframe timeframe, IEnumerable<Bar> bars)
        {
            BarBuilder builder = null;
            foreach (var inputBar in bars)
            {
                if (builder == null) builder = new BarBuilder(timeframe, timeframe.Reset(null, inputBar.DateTime));
                if (!builder.TryAdd(inputBar))
                {
                    if (!builder.IsEmpty) yield return builder.ToBar();
                    builder = new BarBuilder(timeframe, timeframe.Reset(null, inputBar.DateTime));
                    builder.TryAdd(inputBar);
                }
            }
            if (builder != null && !builder.IsEmpty) yield return builder.ToBar();
        }
        /// <summary>
        /// The method converts a collection of loaded original bars by shifting their timestamps.
        /// </summary>
        /// <param name="timeframe"></param>
        /// <param name="bars"></param>
        /// <param name="shift"></param>
        /// <returns></returns>
        public static IEnumerable<Bar> Convert(Timeframe timeframe, IEnumerable<Bar> bars, TimeSpan shift)
        {
            // Prices are copied unchanged and only the timestamp moves, e.g. a 10:00 bar with a
            // shift of -3 hours becomes 07:00.
            foreach (var bar in bars) yield return new Bar(bar.DateTime + shift, bar.Precision, bar.Open, bar.High, bar.Low, bar.Close);
        }
    }
}
