/*
 * Turns closing prices of a source timeframe's bars into point-and-figure columns, with box size
 * Width and reversal threshold ReversalAmount boxes. Each emitted bar covers one column, from its
 * box-aligned start to its end, and takes the time of the bar that opened it. Reset finds the time
 * of the column containing a moment through the ticker's bars and memoises the answer. Completing
 * Generate clears that memo. GetLastBar shapes a forming column from the current tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Cache;

namespace EvlaLia.Data.Quotes.Timeframes
{
  public class Timeframe_POINTFIGURE : Timeframe
  {
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum PointAndFigureMethod
    {
      Close,
      HighLow
    }

    public readonly int ReversalAmount;
    public readonly PointAndFigureMethod Source;
    public readonly Timeframe SourceTimeframe;
    private readonly PrevDateTimeCache ResetCache = new PrevDateTimeCache();

    /// <summary>
    /// A width below 1 is rejected; the timeframe is identified by a composite Name built from the
    /// source name, box size, reversal and method.
    /// </summary>
    public Timeframe_POINTFIGURE(int id, int width, Timeframe sourceTimeframe, int reversalAmount, PointAndFigureMethod source) : base(id, width, default(TimeSpan))
    {
      if (Width < 1)
        throw new NotSupportedException("Point&Figure timeframes must be wider than 1".Translate());
      SourceTimeframe = sourceTimeframe;
      ReversalAmount = reversalAmount;
      Source = source;
      Name = sourceTimeframe.Name + "_" + Width + '_' + reversalAmount + '_' + Enum.GetName(typeof(PointAndFigureMethod), source) + "_POINTFIGURE";
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      // Returns the time of the first bar GetBarsTo yields, or DateTime.MinValue when there is
      // none, and caches that per ticker, timeframe and time.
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
      return Generate((IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[SourceTimeframe, ticker.TimeZoneConverter])));
    }


    /// <summary>
    /// A startPrice of 0 means no column has started, and an endPrice of 0 means the first column
    /// has no direction yet, so a price of exactly 0 is treated as unset.
    /// </summary>
    private IEnumerable<Bar> Generate(IEnumerable<Bar> bars)
    {
      var startPrice = 0;
      var endPrice = 0;
      byte precision = 0;
      var dateTime = new DateTime();
      foreach (var bar in bars)
      {
        if (precision == 0)
          precision = bar.Precision;
        var price = Price.ToInt32Safe(bar.Close, precision);
        if (startPrice == 0)
        {
          // Example: Width 10 and close 1234 give a start of 1230.
          startPrice = price / Width * Width;
          dateTime = bar.DateTime;
        }
        else if (endPrice == 0)
        {
          // Falling prices round the end up to the next box boundary, and rising prices round it
          // down. Example: start 1230 with ReversalAmount 3 and a price of 1195 moves 35 ≥ 30, so
          // the end becomes 1190 + 10 = 1200.
          if (price - startPrice >= Width * ReversalAmount)
            endPrice = price / Width * Width;
          if (startPrice - price >= Width * ReversalAmount)
          {
            endPrice = price / Width * Width;
            if (endPrice != price)
              endPrice += Width;
          }
        }
        else if (endPrice > startPrice)
        {
          // A rising column extends on new highs. A drop of ReversalAmount boxes below its end
          // closes it, and the new falling column starts one box below the old end.
          if (price > endPrice)
          {
            endPrice = price / Width * Width;
          }
          else if (price <= endPrice - Width * ReversalAmount)
          {
            // Argument order is open, high, low, close, so a rising column reads start, end,
            // start, end.
            yield return new Bar(dateTime, precision, startPrice, endPrice, startPrice, endPrice);
            dateTime = bar.DateTime;
            startPrice = endPrice - Width;
            endPrice = price / Width * Width;
            if (endPrice != price)
              endPrice += Width;
          }
        }
        else if (endPrice < startPrice)
        {
          // Mirrors the rising case: a falling column extends downward, and a rise of
          // ReversalAmount boxes closes it with a new column starting one box above.
          if (price < endPrice)
          {
            endPrice = price / Width * Width;
            if (endPrice != price)
              endPrice += Width;
          }
          else if (price >= endPrice + Width * ReversalAmount)
          {
            yield return new Bar(dateTime, precision, startPrice, startPrice, endPrice, endPrice);
            dateTime = bar.DateTime;
            startPrice = endPrice + Width;
            endPrice = price / Width * Width;
          }
        }

      }
      // Flushes the column still open; a first column that never gained a direction is dropped.
      if (endPrice > startPrice) yield return new Bar(dateTime, precision, startPrice, endPrice, startPrice, endPrice);
      else if (endPrice < startPrice) yield return new Bar(dateTime, precision, startPrice, startPrice, endPrice, endPrice);
      ResetCache.Clear();
    }

    public override Bar GetLastBar(Ticker ticker, DateTime dateTime, List<Bar> bars)
    {
      // bars[0] is taken as the latest column, and the result runs from its open to the current
      // tick's bid.
      if (bars.Count == 0)
        return null;
      var lastBar = bars[0];
      var tick = ticker.GetTick(dateTime);
      if (tick == null)
        return null;

      // Despite their names, these are the low and high of the resulting bar.
      var openPrice = Math.Min(tick.Bid32, lastBar.Open32);
      var closePrice = Math.Max(tick.Bid32, lastBar.Open32);

      return new Bar(lastBar.DateTime, lastBar.Precision, lastBar.Open32, closePrice, openPrice, tick.Bid32);
    }

    /// <summary>
    /// Differences are counted in minutes when source bars span at least a minute, otherwise in
    /// milliseconds.
    /// </summary>
    public override int TimeSpan2Diff(TimeSpan timeSpan) { return SourceTimeframe.BarWidth >= TimeSpan.FromMinutes(1) ? (int)timeSpan.TotalMinutes : (int)timeSpan.TotalMilliseconds; }
    public override TimeSpan Diff2TimeSpan(int diff) { return SourceTimeframe.BarWidth >= TimeSpan.FromMinutes(1) ? TimeSpan.FromMinutes(diff) : TimeSpan.FromMilliseconds(diff); }
  }
}
