/*
 * Builds range bars from raw ticks. Each bar collects consecutive ticks until its high-low span
 * reaches Width price units, then closes with the closing tick included, and the next tick starts
 * a fresh bar. Any overshoot of the closing tick is clamped so that every closed bar spans exactly
 * Width. Reset looks up the containing bar's time with memoisation, and the memo is cleared after
 * generation finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Cache;

namespace EvlaLia.Data.Quotes.Timeframes
{
  [Timeframe("RANGE", "Range (pps)", 1)]
  public class Timeframe_RANGE : Timeframe
  {
    private readonly PrevDateTimeCache ResetCache = new PrevDateTimeCache();

    public Timeframe_RANGE(int id, int width) : base(id, width, default(TimeSpan))
    {
      if (Width < 1)
        throw new NotSupportedException("Range timeframes must be wider than 1".Translate());
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      // Gives the time of the first bar from GetBarsTo, or DateTime.MinValue if none, cached per
      // ticker, timeframe and time.
      if (!ResetCache.TryGetValue(ticker, this, dateTime, out var result))
      {
        var bar = ticker.GetBarsTo(this, dateTime).FirstOrDefault();
        result = bar == null ? DateTime.MinValue : bar.DateTime;
        ResetCache.AddValue(ticker, this, dateTime, result);
      }
      return result;
    }

    public override IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress)
    {
      return Generate((IEnumerable<Tick>)progress(new TickStorage.TickEnumerator(ticker.Ticks)));
    }

    private IEnumerable<Bar> Generate(IEnumerable<Tick> ticks)
    {
      BarBuilder barBuilder = null;
      foreach (var tick in ticks)
      {
        // The bar is stamped with the time of its first tick.
        if (barBuilder == null) barBuilder = new BarBuilder(this, tick.DateTime);
        barBuilder.Add(tick);
        if (barBuilder.High - barBuilder.Low >= Width)
        {
          if (!barBuilder.IsEmpty)
          {
            // Example: Width 10 with a low of 100 and a tick jumping to 115 caps open, high, low
            // and close at 110.
            if (barBuilder.High == tick.Bid32)
            {
              var max = barBuilder.Low + Width;
              barBuilder.Open = Math.Min(barBuilder.Open, max);
              barBuilder.High = Math.Min(barBuilder.High, max);
              barBuilder.Low = Math.Min(barBuilder.Low, max);
              barBuilder.Close = Math.Min(barBuilder.Close, max);
            }
            // Same clamp when the closing tick set the low, raising every price to at least High -
            // Width.
            if (barBuilder.Low == tick.Bid32)
            {
              var min = barBuilder.High - Width;
              barBuilder.Open = Math.Max(barBuilder.Open, min);
              barBuilder.High = Math.Max(barBuilder.High, min);
              barBuilder.Low = Math.Max(barBuilder.Low, min);
              barBuilder.Close = Math.Max(barBuilder.Close, min);
            }
            yield return barBuilder.ToBar();
          }
          // The closing tick stays in the emitted bar, and the next tick starts a new builder.
          barBuilder = null;
        }
      }
      // A trailing bar that never reached the full range is still emitted.
      if (barBuilder != null && !barBuilder.IsEmpty) yield return barBuilder.ToBar();
      ResetCache.Clear();
    }

    public override int TimeSpan2Diff(TimeSpan timeSpan) { return (int)timeSpan.TotalMilliseconds; }
    public override TimeSpan Diff2TimeSpan(int diff) { return TimeSpan.FromMilliseconds(diff); }
  }
}
