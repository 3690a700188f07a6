using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using EvlaLia.Collections;
using EvlaLia.Streams.Readers;

namespace EvlaLia.Data.Quotes.Ticks
{
  /// <summary>
  /// The ticks of a ticker folder as the Importer writes them: Ticks.data holds the day blocks one
  /// after another, Ticks.index one (day, offset, length) entry per block and Ticks.precision the
  /// precision as text. Blocks are read on first use and only the most recently read ones are kept.
  /// Times given to and returned by the storage include the ticker's time-zone shift.
  /// </summary>
  public class TickStorage : IEnumerable<Tick>, IDisposable
  {
    /// <summary>
    /// Reports the day blocks read so far as Current out of Total.
    /// </summary>
    public class TickEnumerator : ProgressEnumerator<Tick>
    {
      private readonly TickStorage Storage;

      public TickEnumerator(TickStorage storage)
      {
        Storage = storage;
      }

      public override IEnumerator<Tick> GetEnumerator()
      {
        var blocks = Storage.Blocks;
        Total = blocks.Length;
        foreach (var block in blocks)
        {
          foreach (var tick in block)
            yield return tick;
          Current++;
        }
      }
    }

    /// <summary>
    /// How many parsed day blocks stay in memory.
    /// </summary>
    private const int MaxLoadedBlocks = 16;

    public readonly Ticker Ticker;
    private readonly string DataFilePath;
    private readonly string IndexFilePath;
    private readonly string PrecisionFilePath;
    private readonly Queue<TickDayBlock> Loaded = new Queue<TickDayBlock>();
    private TickDayBlock[] _blocks;
    private byte? _precision;
    private DateTime? _minDate;
    private DateTime? _maxDate;

    public TickStorage(Ticker ticker)
    {
      Ticker = ticker;
      DataFilePath = ticker.Folder.CombinePath("Ticks.data");
      IndexFilePath = ticker.Folder.CombinePath("Ticks.index");
      PrecisionFilePath = ticker.Folder.CombinePath("Ticks.precision");
    }

    /// <summary>
    /// The index entries in file order, which is the order the blocks were appended in.
    /// </summary>
    private TickDayBlock[] Blocks
    {
      get
      {
        lock (Loaded)
        {
          if (_blocks == null)
          {
            var blocks = new List<TickDayBlock>();
            if (IndexFilePath.FileExists())
            {
              using (var reader = new MemoryReader(IndexFilePath.ReadAllBytes()))
              {
                while (!reader.End)
                  blocks.Add(new TickDayBlock(this, reader.ReadDateTime(), reader.ReadInt64(), reader.ReadInt32()) { Index = blocks.Count });
              }
            }
            _blocks = blocks.ToArray();
          }
          return _blocks;
        }
      }
    }

    /// <summary>
    /// Each block's key and packed ticks, read from the file one block at a time.
    /// </summary>
    public IEnumerable<KeyValuePair<DateTime, byte[]>> DailyBlocks
    {
      get { return Blocks.Select(x => new KeyValuePair<DateTime, byte[]>(x.Day, x.Data)); }
    }

    /// <summary>
    /// Read from Ticks.precision; 5 when the file is missing.
    /// </summary>
    public byte Precision
    {
      get { return _precision ?? (_precision = (byte)Format.ToInt32(PrecisionFilePath.ReadAllText(), 5)).Value; }
    }

    private TimeSpan Shift
    {
      get { return Ticker.TimeZoneConverter == null ? TimeSpan.Zero : Ticker.TimeZoneConverter.Shift; }
    }

    /// <summary>
    /// The time of the first tick, or DateTime.MinValue without ticks.
    /// </summary>
    public DateTime MinDate
    {
      get
      {
        if (_minDate == null)
        {
          var tick = Blocks.Select(x => x.First).FirstOrDefault(x => x != null);
          _minDate = tick == null ? DateTime.MinValue : tick.DateTime;
        }
        return _minDate.Value;
      }
    }

    /// <summary>
    /// The time of the last tick, or DateTime.MinValue without ticks.
    /// </summary>
    public DateTime MaxDate
    {
      get
      {
        if (_maxDate == null)
        {
          var tick = Blocks.Reverse().Select(x => x.Last).FirstOrDefault(x => x != null);
          _maxDate = tick == null ? DateTime.MinValue : tick.DateTime;
        }
        return _maxDate.Value;
      }
    }

    /// <summary>
    /// The last tick at or before the time, or null when there is none.
    /// </summary>
    public Tick this[DateTime dateTime]
    {
      get
      {
        var time = dateTime - Shift;
        for (var i = FindBlock(time); i >= 0; i--)
        {
          var tick = Blocks[i].GetTick(time);
          if (tick != null)
            return tick;
        }
        return null;
      }
    }

    /// <summary>
    /// Ticks from startDateTime up to, but not including, endDateTime, oldest first.
    /// </summary>
    public IEnumerable<Tick> GetRange(DateTime startDateTime, DateTime endDateTime)
    {
      var start = startDateTime - Shift;
      var end = endDateTime - Shift;
      var blocks = Blocks;
      for (var i = Math.Max(0, FindBlock(start)); i < blocks.Length; i++)
      {
        foreach (var tick in blocks[i])
        {
          if (tick._dateTime < start)
            continue;
          if (tick._dateTime >= end)
            yield break;
          yield return tick;
        }
      }
    }

    /// <summary>
    /// The last block whose key is at or before the unshifted time, or -1.
    /// </summary>
    private int FindBlock(DateTime time)
    {
      var blocks = Blocks;
      int low = 0, high = blocks.Length - 1, result = -1;
      while (low <= high)
      {
        var middle = (low + high) / 2;
        if (blocks[middle].Day <= time)
        {
          result = middle;
          low = middle + 1;
        }
        else
          high = middle - 1;
      }
      return result;
    }

    internal TickDayBlock GetBlock(int index)
    {
      var blocks = Blocks;
      return index >= 0 && index < blocks.Length ? blocks[index] : null;
    }

    internal byte[] ReadData(long offset, int length)
    {
      var data = new byte[length];
      if (length == 0)
        return data;

      // Shared, because an Importer may hold the file open for appending.
      using (var stream = new FileStream(DataFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
      {
        stream.Position = offset;
        var read = 0;
        while (read < length)
        {
          var count = stream.Read(data, read, length - read);
          if (count == 0)
            throw new EndOfStreamException(DataFilePath);
          read += count;
        }
      }
      return data;
    }

    /// <summary>
    /// Keeps the block among the loaded ones and unloads the oldest beyond MaxLoadedBlocks.
    /// </summary>
    internal void OnLoaded(TickDayBlock block)
    {
      TickDayBlock unloaded = null;
      lock (Loaded)
      {
        Loaded.Enqueue(block);
        if (Loaded.Count > MaxLoadedBlocks)
          unloaded = Loaded.Dequeue();
        // A block read again since is still in the queue and stays loaded.
        if (unloaded == block || Loaded.Contains(unloaded))
          unloaded = null;
      }
      if (unloaded != null)
        unloaded.Unload();
    }

    /// <summary>
    /// Forgets the index, the precision, the date bounds and the loaded blocks, so blocks appended
    /// since are seen.
    /// </summary>
    public void Flush()
    {
      lock (Loaded)
      {
        _blocks = null;
        _precision = null;
        _minDate = null;
        _maxDate = null;
        Loaded.Clear();
      }
    }

    public void Dispose()
    {
      Flush();
    }

    public IEnumerator<Tick> GetEnumerator()
    {
      foreach (var block in Blocks)
        foreach (var tick in block)
          yield return tick;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
