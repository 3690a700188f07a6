/*
 * Builds month bars whose width divides twelve, so buckets never straddle a year. Reset floors a
 * date to the first day of its bucket's first month. Single months are aggregated from D1 bars and
 * wider widths from MN bars.
 */
using System;
using System.Collections.Generic;

using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Collections;

namespace EvlaLia.Data.Quotes.Timeframes
{
  [Timeframe("MN", "Months", 8)]
  public class Timeframe_MN : Timeframe
  {
    /// <summary>
    /// BarWidth approximates a month as 31 days.
    /// </summary>
    public Timeframe_MN(int id, int width) : base(id, width, TimeSpan.FromDays(width * 31))
    {
      if (Width < 1 || 12 % Width > 0)
        throw new NotSupportedException("Month-based timeframes must be a divider of 12, like 2, 3, 4, 6".Translate());
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      // Example: August with Width 3 gives (8 - 1) / 3 * 3 + 1 = 7, so July 1.
      return new DateTime(dateTime.Year, (dateTime.Month - 1) / Width * Width + 1, 1);
    }

    public override IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress)
    {
      if (Width == 1)
        return BarBuilder.Generate(this, (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[D1, ticker.TimeZoneConverter])));
      else
        return BarBuilder.Generate(this, (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[MN, ticker.TimeZoneConverter])));
    }
  }
}
