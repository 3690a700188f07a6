/*
 * Stands in for a ticker name that has no folder, and answers every query as empty. It reports no
 * data and not ready, uses a fixed precision of 5, and gives MinDate and MaxDate both equal to the
 * moment the type was first used. QuotesStorage's indexer returns it for unknown names, so callers
 * get an object instead of null.
 */
using System;
using System.Collections.Generic;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;

namespace EvlaLia.Data.Quotes
{
  public class Ticker_NotFound : Ticker
  {
    private static readonly DateTime Now = DateTime.Now;

    public Ticker_NotFound(TimeframeStorage timeframes, string name) : base(timeframes, name, new TimeZoneConverter())
    {
    }

    public override byte Precision
    {
      get { return 5; }
    }

    public override bool HasData
    {
      get { return false; }
    }

    public override DateTime MinDate
    {
      get { return Now; }
    }

    public override DateTime MaxDate
    {
      get { return Now; }
    }

    public override bool IsReady
    {
      get { return false; }
    }

    public override Tick GetTick(DateTime dateTime)
    {
      return null;
    }

    public override IEnumerable<Tick> GetTicks(DateTime startDateTime, DateTime endDateTime)
    {
      // With yield break, these iterator methods return an empty sequence rather than null.
      yield break;

    }

    public override IEnumerable<Bar> GetBarsFrom(Timeframe timeframe, DateTime startDateTime)
    {
      yield break;
    }

    public override IEnumerable<Bar> GetBarsTo(Timeframe timeframe, DateTime startDateTime)
    {
      yield break;
    }

    public override ProgressEnumerator GetImportingProgress(Timeframe timeframe)
    {
      return null;
    }

    public override string ToString()
    {
      // The suffix marks the ticker as having no quotes wherever its name is shown.
      return Name + " (no quotes)";
    }
  }
}
