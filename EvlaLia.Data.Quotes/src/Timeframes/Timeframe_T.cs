/*
 * Builds tick-count bars: each bar is stamped with the time of its first tick and is emitted once
 * the builder's Volume equals Width. Reset maps a time to its bar start through the ticker,
 * caching results until a full Generate pass clears them. Time differences are counted in
 * milliseconds.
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
  [Timeframe("T", "Ticks", 2)]
  public class Timeframe_T : Timeframe
  {
    private readonly PrevDateTimeCache ResetCache = new PrevDateTimeCache();

    public Timeframe_T(int id, int width) : base(id, width, default(TimeSpan))
    {
      if (Width < 1)
        throw new NotSupportedException("Tick-based timeframes must be wider than 1".Translate());
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      if (!ResetCache.TryGetValue(ticker, this, dateTime, out var result))
      {
        // With Width 1 every tick is its own bar, so the tick's own time is used directly instead
        // of scanning bars.
        if (Width == 1)
        {
          var bar = ticker.GetTick(dateTime);
          result = bar == null ? DateTime.MinValue : bar.DateTime;
        }
        else
        {
          // Wider bars use the first bar GetBarsTo yields; a missing bar or tick gives
          // DateTime.MinValue.
          var bar = ticker.GetBarsTo(this, dateTime).FirstOrDefault();
          result = bar == null ? DateTime.MinValue : bar.DateTime;
        }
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
        if (barBuilder == null) barBuilder = new BarBuilder(this, tick.DateTime);
        barBuilder.Add(tick);
        // The check is for exact equality, and the builder is dropped after emission so the next
        // tick starts a new bar.
        if (barBuilder.Volume == Width)
        {
          if (!barBuilder.IsEmpty) yield return barBuilder.ToBar();
          barBuilder = null;
        }
      }
      // A trailing bar holding fewer than Width ticks is still emitted.
      if (barBuilder != null && !barBuilder.IsEmpty) yield return barBuilder.ToBar();
      ResetCache.Clear();
    }

    public override int TimeSpan2Diff(TimeSpan timeSpan) { return (int)timeSpan.TotalMilliseconds; }
    public override TimeSpan Diff2TimeSpan(int diff) { return TimeSpan.FromMilliseconds(diff); }
  }
}
