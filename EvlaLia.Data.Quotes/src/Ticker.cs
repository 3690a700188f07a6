/*
 * Represents one instrument folder, opening its tick and bar storages lazily and guarding them
 * with a lock shared by every Ticker of the same name. An import runs inside a Transaction
 * obtained from BeginTransaction. The Transaction takes the per-ticker transaction lock and the
 * shared update lock, and it closes the open storages so they reopen with fresh data. While it is
 * active, the read methods return empty results. Other members derive pair names, pip size, price
 * formatting and a spread setting stored in the folder, and copy or update data through Importer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Import;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Quotes.Volume;

namespace EvlaLia.Data.Quotes
{

  public class Ticker : IDisposable
  {
    /// <summary>
    /// Must be disposed on the thread that created it, because Dispose releases monitors with
    /// Monitor.Exit, which only the owning thread may call.
    /// </summary>
    public class Transaction : IDisposable
    {
      private readonly Ticker Ticker;

      public Transaction(Ticker ticker)
      {
        Ticker = ticker;
        // The lock is held for the whole life of the transaction, so Ticks and Bars calls on other
        // threads block until Dispose.
        Monitor.Enter(Ticker.UpdateLock);

        if (ticker._ticks != null)
        {
          ticker._ticks.Dispose();
          ticker._ticks = null;
        }

        if (ticker._bars != null)
        {
          ticker._bars.Dispose();
          ticker._bars = null;
        }
      }

      public void Dispose()
      {
        // Handlers run before the update lock is released. BeginTransaction's handler clears
        // ActiveTransaction and releases the transaction lock at this point.
        if (Disposed != null)
          Disposed(this, new EventArgs());
        Monitor.Exit(Ticker.UpdateLock);
      }

      public event EventHandler Disposed;
    }

    /// <summary>
    /// Keyed by ticker name, so separate Ticker objects with the same name share one update lock.
    /// </summary>
    private static readonly CacheDictionary<string, object> UpdateLocks = new CacheDictionary<string, object>(10000);
    /// <summary>
    /// Sentinel meaning no fixed spread; setting Spread to it removes the Spread file.
    /// </summary>
    public const int DynamicSpread = int.MinValue;
    public readonly string Folder;
    public readonly int ID;
    public readonly string Name;
    public readonly TimeframeStorage Timeframes;
    public readonly TimeZoneConverter TimeZoneConverter;
    private BarStorages _bars;
    private string _crossName;
    private string _directName;
    private double? _pipSize;
    private int? _spread;
    private TickStorage _ticks;
    private Transaction ActiveTransaction;
    private readonly object TransactionLock = new object();
    private readonly CacheDictionary<string, VolumeCalculator> VolumeCache = new CacheDictionary<string, VolumeCalculator>(10000);

    public Ticker(TimeframeStorage timeframes, string folder, int id, TimeZoneConverter converter)
    {
      Timeframes = timeframes;
      ID = id;
      Folder = folder.CreateDirectory();
      Name = folder.GetFileName();
      TimeZoneConverter = converter;
    }

    /// <summary>
    /// Used for placeholders without a folder, so Folder stays null.
    /// </summary>
    protected Ticker(TimeframeStorage timeframes, string name, TimeZoneConverter converter)
    {
      Timeframes = timeframes;
      ID = 0;
      Name = name;
      TimeZoneConverter = converter;
    }

    public string DirectName
    {
      get
      {
        // For "EURUSD", with EUR in Currency.Descriptions, this gives "EUR"; any other name is
        // returned unchanged.
        if (_directName == null)
        {
          _directName = Name;
          if (Name.Length == 6)
          {
            var name = Name.Substring(0, 3);
            if (Currency.IsCurrency(name))
              _directName = name;
          }
        }
        return _directName;
      }
    }

    public string CrossName
    {
      get
      {
        if (_crossName == null)
        {
          // Defaults to USD. For "EURJPY", with JPY known, it becomes "JPY".
          _crossName = "USD";
          if (Name.Length == 6)
          {
            var name = Name.Substring(3, 3);
            if (Currency.IsCurrency(name))
              _crossName = name;
          }
        }
        return _crossName;
      }
    }

    public virtual string Description
    {
      get { return Currency.GetDescription(Name) ?? Name; }
    }

    private object UpdateLock
    {
      get { return UpdateLocks[Name] ?? (UpdateLocks[Name] = new object()); }
    }

    internal TickStorage Ticks
    {
      get
      {
        lock (UpdateLock)
          return _ticks ?? (_ticks = new TickStorage(this));
      }
    }

    public IEnumerable<KeyValuePair<DateTime, byte[]>> DailyBlocks
    {
      get { return Ticks.DailyBlocks; }
    }

    public virtual byte Precision
    {
      get { return Ticks.Precision; }
    }

    internal BarStorages Bars
    {
      get
      {
        lock (UpdateLock)
        {
          if (_bars == null)
          {
            _bars = new BarStorages(this);
            // Subscribed once per storage instance, so updates from bars surface as this ticker's
            // Updated event.
            _bars.Updated += OnUpdated;
          }
          return _bars;
        }
      }
    }

    public string ZeroPriceFormat
    {
      // Example: precision 2 gives "0.00".
      get { return 0.0.ToString(Price.PrecisionFormatters[Precision], CultureInfo.InvariantCulture); }
    }

    public double PipSize
    {
      get
      {
        if (_pipSize == null)
        {
          // Divides by ten once per decimal place, so precision 5 gives 0.00001. The result is
          // cached after the first call.
          _pipSize = 1;
          for (int i = 0; i < Precision; i++)
            _pipSize = _pipSize / 10;
        }
        return _pipSize ?? 1;
      }
    }

    public virtual DateTime MinDate
    {
      get { return Ticks.MinDate; }
    }

    public virtual DateTime MaxDate
    {
      get { return Ticks.MaxDate; }
    }

    public bool IsImporting
    {
      get { return ActiveTransaction != null; }
    }

    public virtual bool IsReady
    {
      get { return !IsImporting; }
    }

    public virtual bool HasData
    {
      get { return true; }
    }

    public int Spread
    {
      get
      {
        // Read from the Spread file once and cached. DynamicSpread is passed to Format.ToInt32 as
        // the fallback.
        return _spread ?? (_spread = Format.ToInt32(Folder.CombinePath("Spread").ReadAllText(), DynamicSpread)) ?? DynamicSpread;
      }
      set
      {
        // Setting DynamicSpread removes the file instead of writing the sentinel value.
        if (value == DynamicSpread)
          Folder.CombinePath("Spread").DeleteFile(false);
        else
          Folder.CombinePath("Spread").WriteAllText(value.ToString());
        _spread = value;
        Flush();
      }
    }

    public void Dispose()
    {
      if (_ticks != null)
        _ticks.Dispose();

      if (_bars != null)
      {
        // Unsubscribing first stops the disposed storage from raising Updated on this ticker.
        _bars.Updated -= OnUpdated;
        _bars.Dispose();
      }
    }

    public virtual Tick GetTick(DateTime dateTime)
    {
      // A transaction closes the storages, so while it is open the reads return null or empty
      // sequences instead of reopening them mid-import.
      if (IsImporting)
        return null;

      return Ticks[dateTime];
    }

    public virtual IEnumerable<Tick> GetTicks(DateTime startDateTime, DateTime endDateTime)
    {
      if (IsImporting)
        return new Tick[0];

      return Ticks.GetRange(startDateTime, endDateTime);
    }

    public virtual IEnumerable<Tick> GetTicks()
    {
      return Ticks;
    }

    public event EventHandler Updated;

    private void OnUpdated(object sender, EventArgs eventArgs)
    {
      if (Updated != null)
        Updated(this, new EventArgs());
    }

    public virtual ProgressEnumerator GetImportingProgress(Timeframe timeframe)
    {
      if (Bars[timeframe, TimeZoneConverter] == null)
        return null;

      var result = Bars[timeframe, TimeZoneConverter].IsImporting ? Bars.GetProgress(timeframe, TimeZoneConverter) : null;

      // When this timeframe reports 0%, the first timeframe in Timeframes with progress above 0%
      // is returned instead. If there is none, the 0% result is returned.
      if (result != null && result.Percents == 0)
      {
        var progress = Timeframes.Select(x => Bars.GetProgress(x, TimeZoneConverter)).FirstOrDefault(x => x != null && x.Percents > 0);
        if (progress != null)
          return progress;
      }

      return result;
    }

    public virtual IEnumerable<Bar> GetBarsFrom(Timeframe timeframe, DateTime startDateTime)
    {
      if (IsImporting)
        return new Bar[0];

      return Bars[timeframe, TimeZoneConverter].From(startDateTime);
    }

    public virtual IEnumerable<Bar> GetBarsTo(Timeframe timeframe, DateTime endDateTime)
    {
      if (IsImporting)
        return new Bar[0];

      return Bars[timeframe, TimeZoneConverter].To(endDateTime);
    }

    public virtual IEnumerable<Bar> GetBarsFrom(Timeframe timeframe)
    {
      if (IsImporting)
        return new Bar[0];

      return Bars[timeframe, TimeZoneConverter];
    }

    public void Flush()
    {
      Ticks.Flush();
      Bars.Flush();
    }

    public override string ToString()
    {
      return Name;
    }

    public string FormatPrice(double price)
    {
      if (price == 0)
        return "";

      return price.ToString(Price.PrecisionFormatters[Precision], CultureInfo.InvariantCulture);
    }

    public static bool IsValidFolder(string folder)
    {
      if (!folder.HasValue())
        return false;

      // Names starting with a dot are skipped. The three tick files must be present, and their
      // names are compared case-insensitively.
      if (folder.FileName().StartsWith("."))
        return false;

      if (!folder.DirectoryExists())
        return false;

      var list = new HashSet<string>(Directory.GetFiles(folder).Select(x => x.FileName().ToLower()));
      if (!list.Contains("ticks.precision"))
        return false;
      if (!list.Contains("ticks.data"))
        return false;
      if (!list.Contains("ticks.index"))
        return false;

      return true;
    }

    public void CopyTo(string outputFolder, DateTime startDate, DateTime endDate)
    {
      // Every file except Ticks.data and Ticks.index is copied. The tick files are instead rebuilt
      // below, by importing only the ticks from startDate to endDate into a ticker opened on the
      // output folder.
      foreach (var fileName in Directory.GetFiles(Folder))
      {
        if (fileName.FileName() == "Ticks.data")
          continue;
        if (fileName.FileName() == "Ticks.index")
          continue;

        fileName.CopyFile(outputFolder.CombinePath(fileName.FileName()), true);
      }

      using (var ticker = new Ticker(Timeframes, outputFolder, 0, TimeZoneConverter))
      {
        var importer = new Importer(ticker, Timeframes);
        importer.ImportTicks(Ticks.GetRange(startDate, endDate));
      }
    }

    public VolumeCalculator GetVolumeCalculator(Timeframe timeframe)
    {
      VolumeCalculator result;
      // Calculators are cached per timeframe name, so repeated calls return the same instance
      // while it stays in the cache.
      if (!VolumeCache.TryGetValue(timeframe.Name, out result))
        result = VolumeCache[timeframe.Name] = new VolumeCalculator(this, timeframe);

      return result;
    }

    public Transaction BeginTransaction()
    {
      // Monitor is re-entrant, so a second call on the same thread passes this line and fails the
      // ActiveTransaction check. Other threads wait here until the current transaction is
      // disposed.
      Monitor.Enter(TransactionLock);
      try
      {
        if (ActiveTransaction != null)
          throw new NotSupportedException("Parallel transactions detected");
        ActiveTransaction = new Transaction(this);
      }
      catch
      {
        Monitor.Exit(TransactionLock);
        throw;
      }
      ActiveTransaction.Disposed += (sender, args) =>
      {
        ActiveTransaction = null;
        Monitor.Exit(TransactionLock);
      };
      return ActiveTransaction;
    }

    public void Update(IEnumerable<KeyValuePair<string, string>> files, TimeZoneConverter converter)
    {
      using (var importer = new Importer(this, Timeframes))
      {
        string[] importedFiles = importer.Update(files.ToDictionary(), converter).ToArray();
        // Imported file names are appended one per line with duplicates removed, so the .imported
        // file grows with each update.
        Folder.CombinePath(".imported").AppendAllText(importedFiles.Unique().Join("\n") + "\n");
      }

    }
  }

}
