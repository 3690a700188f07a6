using System;
using System.Collections;
using System.Collections.Generic;

using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;

namespace EvlaLia.Data.Quotes.Ticks
{
  /// <summary>
  /// One block of Ticks.data: the ticks of one day written one after another with Tick.Write.
  /// Data is read from the file at Offset on first use unless it was set; the ticks are split into
  /// hour blocks, which link ticks across hours and days.
  /// </summary>
  public class TickDayBlock : IEnumerable<Tick>
  {
    public readonly TickStorage Storage;
    /// <summary>
    /// The key of the block in Ticks.index, unshifted.
    /// </summary>
    public readonly DateTime Day;
    public readonly long Offset;
    public readonly int Length;
    /// <summary>
    /// Position of this block within the storage; -1 for a block outside it.
    /// </summary>
    internal int Index = -1;
    private byte[] _data;
    private TickHourBlock[] _hours;

    public TickDayBlock(TickStorage storage, DateTime day, long offset, int length)
    {
      Storage = storage;
      Day = day;
      Offset = offset;
      Length = length;
    }

    public byte[] Data
    {
      get { return _data ?? Storage.ReadData(Offset, Length); }
      set
      {
        _data = value;
        _hours = null;
      }
    }

    internal TickHourBlock[] Hours
    {
      get
      {
        TickHourBlock[] hours;
        var loaded = false;
        lock (this)
        {
          if (_hours == null)
          {
            _hours = Load(Data);
            loaded = true;
          }
          hours = _hours;
        }
        // Reported outside the lock, because the storage may unload another block in turn.
        if (loaded && Index >= 0)
          Storage.OnLoaded(this);
        return hours;
      }
    }

    /// <summary>
    /// Packs the ticks with Tick.Write, so each keeps its unshifted time, precision, bid and ask.
    /// </summary>
    public static byte[] Generate(IEnumerable<Tick> ticks)
    {
      using (var writer = new MemoryWriter(65536))
      {
        foreach (var tick in ticks)
          tick.Write(writer);
        return writer.ToArray();
      }
    }

    /// <summary>
    /// Consecutive ticks of the same hour form one hour block.
    /// </summary>
    private TickHourBlock[] Load(byte[] data)
    {
      var hours = new List<TickHourBlock>();
      var ticks = new List<Tick>();
      using (var reader = new MemoryReader(data))
      {
        while (!reader.End)
        {
          var tick = Tick.Read(reader);
          tick.Ticker = Storage.Ticker;
          if (ticks.Count > 0 && !IsSameHour(ticks[0]._dateTime, tick._dateTime))
          {
            hours.Add(new TickHourBlock(this, hours.Count, ticks.ToArray()));
            ticks.Clear();
          }
          ticks.Add(tick);
        }
      }
      if (ticks.Count > 0)
        hours.Add(new TickHourBlock(this, hours.Count, ticks.ToArray()));
      return hours.ToArray();
    }

    private static bool IsSameHour(DateTime d1, DateTime d2)
    {
      return d1.Hour == d2.Hour && d1.Date == d2.Date;
    }

    /// <summary>
    /// Drops the parsed ticks of a block read from the file; ticks still held elsewhere keep their
    /// hour blocks.
    /// </summary>
    internal void Unload()
    {
      lock (this)
      {
        if (Length > 0)
        {
          _hours = null;
          _data = null;
        }
      }
    }

    internal Tick First
    {
      get { return Hours.Length == 0 ? null : Hours[0].First; }
    }

    internal Tick Last
    {
      get { return Hours.Length == 0 ? null : Hours[Hours.Length - 1].Last; }
    }

    internal TickHourBlock GetPrevHour(TickHourBlock hour)
    {
      if (hour.Index > 0)
        return Hours[hour.Index - 1];

      // Earlier days are searched until one has ticks.
      for (var day = Storage.GetBlock(Index - 1); day != null; day = Storage.GetBlock(day.Index - 1))
        if (day.Hours.Length > 0)
          return day.Hours[day.Hours.Length - 1];
      return null;
    }

    internal TickHourBlock GetNextHour(TickHourBlock hour)
    {
      if (hour.Index < Hours.Length - 1)
        return Hours[hour.Index + 1];

      for (var day = Storage.GetBlock(Index + 1); day != null; day = Storage.GetBlock(day.Index + 1))
        if (day.Hours.Length > 0)
          return day.Hours[0];
      return null;
    }

    /// <summary>
    /// The last tick of this block at or before the unshifted time, or null when the block starts
    /// later.
    /// </summary>
    internal Tick GetTick(DateTime dateTime)
    {
      var hours = Hours;
      for (var i = hours.Length - 1; i >= 0; i--)
      {
        if (hours[i].Start > dateTime)
          continue;
        return hours[i].GetTick(dateTime) ?? (i > 0 ? hours[i - 1].Last : null);
      }
      return null;
    }

    public IEnumerator<Tick> GetEnumerator()
    {
      foreach (var hour in Hours)
        foreach (var tick in hour.Ticks)
          yield return tick;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
