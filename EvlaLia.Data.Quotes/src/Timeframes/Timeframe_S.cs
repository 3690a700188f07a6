/*
 * Builds second-based bars from raw ticks by bucketing each tick's time into intervals whose width
 * divides a minute. Ticks are added to the current builder until one is refused, at which point
 * the bar is emitted and a new bucket is started with that tick. Time differences are counted in
 * whole seconds.
 */
using System;
using System.Collections.Generic;

using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;

namespace EvlaLia.Data.Quotes.Timeframes
{
  [Timeframe("S", "Seconds", 3)]
  public class Timeframe_S : Timeframe
  {
    public Timeframe_S(int id, int width) : base(id, width, TimeSpan.FromSeconds(width))
    {
      // A width that does not divide 60, such as 7, is rejected so buckets never straddle a minute
      // boundary.
      if (Width < 1 || 60 % Width > 0)
        throw new NotSupportedException("Second-based timeframes must be a divider of 60, like 3, 10, 15, 20, 30, etc".Translate());
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      // Example: 10:15:47 with Width 20 gives 47 / 20 * 20 = 40, so 10:15:40.
      return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second / Width * Width);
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
        if (barBuilder == null)
          barBuilder = new BarBuilder(this, Reset(null, tick.DateTime));
        if (!barBuilder.TryAdd(tick))
        {
          if (!barBuilder.IsEmpty)
            yield return barBuilder.ToBar();
          barBuilder = new BarBuilder(this, Reset(null, tick.DateTime));
          // The refused tick opens the new bar, so no tick is lost at a bucket boundary.
          barBuilder.TryAdd(tick);
        }
      }
      // The last bucket is emitted even if incomplete.
      if (barBuilder != null && !barBuilder.IsEmpty)
        yield return barBuilder.ToBar();
    }

    public override int TimeSpan2Diff(TimeSpan timeSpan) { return (int)timeSpan.TotalSeconds; }
    public override TimeSpan Diff2TimeSpan(int diff) { return TimeSpan.FromSeconds(diff); }
  }
}
