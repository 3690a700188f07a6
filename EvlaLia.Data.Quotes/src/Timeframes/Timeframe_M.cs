/*
 * Builds bars bucketed into whole-minute intervals whose width divides an hour. Reset floors a
 * time to its bucket start. Generate picks a source: for one-minute bars it converts an existing
 * M1 bar file with the ticker's shift, or builds from raw ticks when no file exists; wider minute
 * bars are aggregated from the M1 bars.
 */
using System;
using System.Collections.Generic;

using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;

namespace EvlaLia.Data.Quotes.Timeframes
{
  [Timeframe("M", "Minutes", 4)]
  public class Timeframe_M : Timeframe
  {
    public Timeframe_M(int id, int width) : base(id, width, TimeSpan.FromMinutes(width))
    {
      // Width 7 is rejected because 60 % 7 is 4; widths such as 15 leave no partial bucket at the
      // end of an hour.
      if (Width < 1 || 60 % Width > 0)
        throw new NotSupportedException("Minute-based timeframes must be a divider of 60, like 3, 10, 15, 20, 30, etc".Translate());
    }

    public override DateTime Reset(Ticker ticker, DateTime dateTime)
    {
      // Example: 10:47 with Width 15 gives 47 / 15 * 15 = 45, so 10:45:00.
      return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute / Width * Width, 0);
    }

    public override IEnumerable<Bar> Generate(Ticker ticker, Func<ProgressEnumerator, ProgressEnumerator> progress)
    {
      if (Width == 1)
      {
        // The M1 file is looked up with a default TimeZoneConverter, and the ticker's shift is
        // then passed to Convert.
        var barFile = ticker.Bars[M1, new TimeZoneConverter()];
        if (barFile.Exists)
          return BarBuilder.Convert(this, (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(barFile)), ticker.TimeZoneConverter.Shift);
        else
          return BarBuilder.Generate(this, (IEnumerable<Tick>)progress(new TickStorage.TickEnumerator(ticker.Ticks)));
      }
      else
      {
        return BarBuilder.Generate(this, (IEnumerable<Bar>)progress(new BarFile.BarEnumerator(ticker.Bars[M1, ticker.TimeZoneConverter])));
      }
    }
  }
}
