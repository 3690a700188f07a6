/*
 * Builds week bars starting on Mondays, with widths that divide 52. Reset moves a date back to its
 * Monday and then to the first week of its Width-week group, counted from a fixed Monday. It then
 * truncates the result to midnight. Single weeks are aggregated from D1 bars and wider widths from
 * W1 bars.
 */
using System;
using System.Collections.Generic;

using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;

namespace EvlaLia.Data.Quotes.Timeframes
{
  [Timeframe("W", "Weeks", 7)]
  public class Timeframe_W : Timeframe
  {
    /// <summary>
    /// Anchor for counting whole weeks, so multi-week buckets line up on the same weeks for every
    /// date.
    /// </summary>
    private static readonly DateTime FirstWeek = new DateTime(1900, 1, 1); // Monday

    public Timeframe_W(int id, int width) : base(id, width, TimeSpan.FromDays(width * 7))
    {
      // Accepted widths are 1, 2, 4, 13, 26 and 52.
      if (Width < 1 || 52 % Width > 0)
        throw new NotSupportedException("Week-based timeframe width must be a divider of 52".Translate());
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      // Monday needs no adjustment and falls through unchanged.
      switch (dateTime.DayOfWeek)
      {
        case DayOfWeek.Tuesday:
          dateTime -= TimeSpan.FromDays(1);
          break;
        case DayOfWeek.Wednesday:
          dateTime -= TimeSpan.FromDays(2);
          break;
        case DayOfWeek.Thursday:
          dateTime -= TimeSpan.FromDays(3);
          break;
        case DayOfWeek.Friday:
          dateTime -= TimeSpan.FromDays(4);
          break;
        case DayOfWeek.Saturday:
          dateTime -= TimeSpan.FromDays(5);
          break;
        case DayOfWeek.Sunday:
          dateTime -= TimeSpan.FromDays(6);
          break;
      }
      // Example: with Width 2, a Monday in week 5 after FirstWeek steps back 5 % 2 * 7 = 7 days,
      // so buckets start on even weeks.
      var week = (int)(dateTime - FirstWeek).TotalDays / 7;
      dateTime -= TimeSpan.FromDays(week % Width * 7);
      // Drops the time of day so the bar opens at midnight.
      return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
    }

    public override IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress)
    {
      // Single weeks come from daily bars; wider weeks are combined from one-week bars.
      if (Width == 1)
        return BarBuilder.Generate(this, (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[D1, ticker.TimeZoneConverter])));
      else
        return BarBuilder.Generate(this, (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[W1, ticker.TimeZoneConverter])));
    }
  }
}
