/*
 * Represents one quotes folder whose subfolders are tickers. The ticker list, a name lookup and a
 * set of market hours are loaded lazily and cached until OnUpdated clears every cache. Market
 * hours come from a MarketHours file or, when it is absent, from each ticker's hourly bars, which
 * are then written to that file; either way they are shifted by the folder's time-zone offset.
 * MinDate, MaxDate and IsInMarketHours all read that set, and Dispose and Flush forward to every
 * ticker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvlaLia.Data.Quotes.Timeframes;

namespace EvlaLia.Data.Quotes
{
  public class QuotesStorage : IDisposable
  {
    public readonly string Folder;
    public readonly string Name;
    public readonly TimeframeStorage Timeframes;
    public readonly TimeZoneConverter TimeZoneConverter;
    private HashSet<DateTime> _marketHours;
    private DateTime? _maxDate;
    private DateTime? _minDate;
    private Dictionary<string, Ticker> _tickerDict;
    private Ticker[] _tickers;
    /// <summary>
    /// Captured once, when the type is first used. MinDate and MaxDate return it when no market
    /// hours are known.
    /// </summary>
    private static readonly DateTime Now = DateTime.Now;

    public QuotesStorage(string folder)
    {
      Folder = folder;
      Name = folder.GetFileName();

      if (!folder.DirectoryExists())
        folder.CreateDirectory();

      // The converter reads its time-zone setting from this folder, and every ticker created below
      // shares it.
      TimeZoneConverter = new TimeZoneConverter(folder);

      Timeframes = new TimeframeStorage(Folder.CombinePath("Timeframes"));
    }

    private Dictionary<string, Ticker> TickerDict
    {
      get { return _tickerDict ?? (_tickerDict = Tickers.Select(x => new KeyValuePair<string, Ticker>(x.Name, x)).ToDictionary()); }
    }

    public Ticker[] Tickers
    {
      get
      {
        int id = 0;
        // IDs follow the order in which the directories are listed, starting at 0. Only folders
        // that pass Ticker.IsValidFolder become tickers.
        return _tickers ?? (_tickers = Directory.GetDirectories(Folder)
          .Where(Ticker.IsValidFolder)
          .Select(x => new Ticker(Timeframes, x, id++, TimeZoneConverter))
          .ToArray());
      }
    }

    public int Count
    {
      get { return Tickers.Length; }
    }

    public Ticker this[string name]
    {
      get
      {
        if (!name.HasValue())
          return null;

        // An unknown name yields a fresh placeholder with no data instead of null; only an empty
        // name gives null.
        return TickerDict.GetValue(name, null) ?? new Ticker_NotFound(Timeframes, name);
      }
    }

    public DateTime MinDate
    {
      get { return _minDate ?? (_minDate = MarketHours.Count > 0 ? MarketHours.Min() : Now).Value; }
    }

    public DateTime MaxDate
    {
      get { return _maxDate ?? (_maxDate = MarketHours.Count > 0 ? MarketHours.Max() : Now).Value; }
    }

    private HashSet<DateTime> MarketHours
    {
      get
      {
        lock (this)
        {
          if (_marketHours == null)
          {
            _marketHours = new HashSet<DateTime>();
            if (!Folder.DirectoryExists())
              return _marketHours;

            var file = Folder.CombinePath("MarketHours");
            if (file.FileExists())
            {
              foreach (var line in file.ReadAllLines())
              {
                DateTime date;
                if (DateTime.TryParse(line, out date))
                  _marketHours.Add(date);
              }
            }
            else
            {
              // Scans once; if the scan or the file write fails, the set is left empty. A failed attempt discards
              // the partial set and the file, so a half-built list is never read later.
              while (true)
              {
                try
                {
                  foreach (var ticker in Tickers)
                  {
                    // Bars are read with a default converter, so the cached file holds unshifted
                    // hours. The shift is applied once below, after either load path.
                    foreach (var bar in ticker.Bars[Timeframe.H1, new TimeZoneConverter()].From(ticker.MinDate))
                      _marketHours.Add(bar.DateTime);
                  }

                  file.WriteAllText(_marketHours.OrderBy(x => x).Select(x => Format.ToDateTimeString(x)).Join("\n"));
                  break;
                }
                catch
                {
                  _marketHours.Clear();
                  file.DeleteFile(false);
                  break;
                }
              }
            }

            // Example: with a Shift of +6 hours, a stored 09:00 entry becomes 15:00 in the set.
            _marketHours = _marketHours.Select(x => x + this.TimeZoneConverter.Shift).ToSet();
          }
          return _marketHours;
        }
      }
    }

    public void Dispose()
    {
      foreach (var ticker in Tickers)
        ticker.Dispose();
    }

    public void OnUpdated()
    {
      lock (this)
      {
        // Deleting the cached file makes the next MarketHours access rescan the tickers rather
        // than reuse old hours.
        Folder.CombinePath("MarketHours").DeleteFile(false);

        foreach (var toDispose in Tickers)
          toDispose.Dispose();

        _tickers = null;
        _tickerDict = null;
        _marketHours = null;
        _minDate = null;
        _maxDate = null;
      }
    }

    public bool IsInMarketHours(DateTime startDateTime, DateTime endDateTime)
    {
      // With no known hours, every range counts as open.
      if (MarketHours.Count == 0)
        return true;

      // Both ends are truncated to the hour. For 10:30 to 12:15 the checks are 10:00 and 11:00;
      // the end hour 12:00 is not checked, because the loop stops before it.
      startDateTime = new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, startDateTime.Hour, 0, 0);
      endDateTime = new DateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, endDateTime.Hour, 0, 0);
      if (MarketHours.Contains(startDateTime))
        return true;

      var date = startDateTime + Timeframe.H1.BarWidth;
      while (date < endDateTime)
      {
        if (MarketHours.Contains(date))
          return true;

        date += Timeframe.H1.BarWidth;
      }
      return false;
    }

    public bool Contains(string ticker)
    {
      return TickerDict.ContainsKey(ticker);
    }

    public void Flush()
    {
      foreach (var ticker in Tickers)
        ticker.Flush();
    }
  }

}
