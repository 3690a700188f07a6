/*
 * Builds Renko bricks of Width price units from raw ticks. openPrice tracks the close of the last
 * brick, aligned down from the first bid, and each brick takes the time of the tick that followed
 * the previous brick. Continuing in the same direction needs one Width of movement, while
 * reversing needs two. GetLastBar assembles the still-forming brick from ticks since Reset's
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Cache;
using EvlaLia.Data.Quotes.Ticks;

namespace EvlaLia.Data.Quotes.Timeframes
{
  [Timeframe("RENKO", "Renko (pps)", 0)]
  public class Timeframe_RENKO : Timeframe
  {
    private readonly PrevDateTimeCache ResetCache = new PrevDateTimeCache();

    public Timeframe_RENKO(int id, int width) : base(id, width, default(TimeSpan))
    {
      if (Width < 1)
        throw new NotSupportedException("Renko timeframes must be wider than 1".Translate());
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      // Returns the first bar time from GetBarsTo, or DateTime.MinValue, cached per ticker,
      // timeframe and time.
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
      Tick tick1 = null;
      var openPrice = 0;
      Bar prevBar = null;
      foreach (var tick in ticks)
      {
        if (tick1 == null)
        {
          tick1 = tick;
          // Example: a first bid of 1237 with Width 10 gives openPrice 1230.
          openPrice = tick.Bid32 / Width * Width;
        }
        else
        {
          Bar bar;
          // With no prior brick, or after an up brick, a rise to openPrice + Width emits brick
          // 1230→1240 and moves openPrice to 1240.
          if ((prevBar == null || prevBar.Close > prevBar.Open) && tick.Bid32 >= openPrice + Width)
          {
            prevBar = bar = new Bar(tick1.DateTime, tick1.Precision, openPrice, openPrice + Width, openPrice, openPrice + Width);
            yield return bar;
            tick1 = tick;
            openPrice += Width;
          }
          else if ((prevBar == null || prevBar.Close < prevBar.Open) && tick.Bid32 >= openPrice + 2 * Width)
          {
            prevBar = bar = new Bar(tick1.DateTime, tick1.Precision, openPrice + Width, openPrice + 2 * Width, openPrice + Width, openPrice + 2 * Width);
            yield return bar;
            tick1 = tick;
            openPrice += 2 * Width;
          }
          else if ((prevBar == null || prevBar.Close < prevBar.Open) && tick.Bid32 <= openPrice - Width)
          {
            prevBar = bar = new Bar(tick1.DateTime, tick1.Precision, openPrice, openPrice, openPrice - Width, openPrice - Width);
            yield return bar;
            tick1 = tick;
            openPrice -= Width;
          }
          else if ((prevBar == null || prevBar.Close > prevBar.Open) && tick.Bid32 <= openPrice - 2 * Width)
          {
            prevBar = bar = new Bar(tick1.DateTime, tick1.Precision, openPrice - Width, openPrice - Width, openPrice - 2 * Width, openPrice - 2 * Width);
            yield return bar;
            tick1 = tick;
            openPrice -= 2 * Width;
          }
        }
      }
      ResetCache.Clear();
    }

    public override int TimeSpan2Diff(TimeSpan timeSpan) { return (int)timeSpan.TotalMilliseconds; }
    public override TimeSpan Diff2TimeSpan(int diff) { return TimeSpan.FromMilliseconds(diff); }

    public override Bar GetLastBar(Ticker ticker, DateTime dateTime, List<Bar> fullBars)
    {
      {
        // The forming brick starts at Reset's time. The H1 branch pre-fills hourly bars only when
        // BarWidth exceeds an hour.
        var barStart = Reset(ticker, dateTime);
        var barBuilder = new BarBuilder(this, barStart);
        if (BarWidth > TimeSpan.FromHours(1))
        {
          var endDateTime = H1.Reset(ticker, dateTime - H1.BarWidth);
          foreach (var bar in ticker.GetBarsFrom(H1, barStart).TakeWhile(x => x.DateTime <= endDateTime))
          {
            barBuilder.TryAdd(bar);
            barStart = bar.DateTime + H1.BarWidth;
          }
        }
        var lastTick = ticker.GetTick(dateTime);
        if (lastTick == null)
          return null;
        // Returns null when no tick exists at dateTime or the start lies after it.
        if (barStart > dateTime)
          return null;
        // PrevTicks walks backward, so the ticks back to barStart are reversed into chronological
        // order before being added.
        foreach (var tick in lastTick.PrevTicks.TakeWhile(x => x.DateTime >= barStart).Reverse())
          barBuilder.TryAdd(tick);
        barBuilder.TryAdd(lastTick);
        if (barBuilder.IsEmpty)
          return null;
        // High and low are taken from open and close only, so the forming brick shows a body
        // without wicks.
        return new Bar(barBuilder.DateTime, barBuilder.Precision, barBuilder.Open, Math.Max(barBuilder.Open, barBuilder.Close), Math.Min(barBuilder.Open, barBuilder.Close), barBuilder.Close);
      }
    }
  }
}
