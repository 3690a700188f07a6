/*
 * Holds one price quote: a bid and ask kept as scaled integers with a byte precision, plus a
 * timestamp. The stored time is unshifted, and the owning Ticker's time-zone shift is added on
 * read and removed on write. When the Ticker has a spread set, the ask is derived from it.
 * Neighbour navigation goes through the HourBlock the tick is placed in. Write and Read form the
 * binary round trip, and ReadAll streams ticks from a file until it ends.
 */
using System;
using System.Collections.Generic;

using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;

namespace EvlaLia.Data.Quotes.Ticks
{
  public class Tick : IComparable<Tick>
  {
    public int Bid32;
    public byte Precision;
    public Ticker Ticker;
    /// <summary>
    /// Raw stored time without the ticker's time-zone shift; Write and Read persist this value,
    /// never the shifted DateTime.
    /// </summary>
    public DateTime _dateTime;
    private int _ask32;

    internal TickHourBlock HourBlock;
    internal ushort IndexWithinMinuteBlock;

    public DateTime DateTime
    {
      // Example: a stored 10:00 with a shift of +2h reads as 12:00, and setting 12:00 stores 10:00
      // again; without a Ticker no shift applies.
      get { return Ticker == null ? _dateTime : _dateTime + Ticker.TimeZoneConverter.Shift; }
      set { _dateTime = Ticker == null ? value : value - Ticker.TimeZoneConverter.Shift; }
    }
    public double Bid { get { return Price.ToDouble(Bid32, Precision); } }
    public int Ask32
    {
      // A Ticker spread other than int.MinValue overrides the stored ask, so assigning Ask32 then
      // has no visible effect.
      get { return Ticker != null && Ticker.Spread != int.MinValue ? Bid32 + Ticker.Spread : _ask32; }
      set { _ask32 = value; }
    }
    public double Ask { get { return Price.ToDouble(Ask32, Precision); } }
    /// <summary>
    /// PrevTick, NextTick and both enumerations dereference HourBlock, so they need a tick that has
    /// been placed in a block; the enumerations stop at the first null neighbour.
    /// </summary>
    public Tick PrevTick { get { return HourBlock.GetPrevTick(this); } }

    public IEnumerable<Tick> PrevTicks
    {
      get
      {
        var tick = PrevTick;
        while (tick != null)
        {
          yield return tick;
          tick = tick.PrevTick;
        }
      }
    }

    public Tick NextTick { get { return HourBlock.GetNextTick(this); } }

    public IEnumerable<Tick> NextTicks
    {
      get
      {
        var tick = NextTick;
        while (tick != null)
        {
          yield return tick;
          tick = tick.NextTick;
        }
      }
    }

    public int CompareTo(Tick other)
    {
      return DateTime.CompareTo(other.DateTime);
    }

    public override string ToString()
    {
      return DateTime.ToString("yyyyMMdd;HHmmssfff") + ";" + Price.ToString(Bid32, Precision) + ";" + Price.ToString(Ask32, Precision);
    }

    public void Write(Writer writer)
    {
      writer.Write(_dateTime);
      writer.WriteByte(Precision);
      writer.Write(Bid32);
      // Writes the Ask32 getter, so a spread-derived ask is what is saved.
      writer.Write(Ask32);
    }

    public static Tick Read(Reader reader)
    {
      // A freshly read tick has no Ticker, so Ask32 lands in _ask32 and DateTime reads back the
      // raw stored time.
      var tick = new Tick
      {
        _dateTime = reader.ReadDateTime(),
        Precision = (byte)reader.ReadByte(),
        Bid32 = reader.ReadInt32(),
        Ask32 = reader.ReadInt32()
      };
      return tick;
    }

    public static IEnumerable<Tick> ReadAll(string filePath)
    {
      using (var stream = filePath.OpenRead())
      {
        while (!stream.End)
          yield return Read(stream);
      }
    }

    public static int CompareBids(Tick tick1, Tick tick2)
    {
      // Orders by bid first and breaks ties by time, so equal bids keep chronological order.
      var result = tick1.Bid32.CompareTo(tick2.Bid32);
      if (result != 0)
        return result;
      return tick1.DateTime.CompareTo(tick2.DateTime);
    }

    public void ToPrecision(byte precision)
    {
      // Precision is assigned last because both conversions need the old precision as their
      // source.
      Bid32 = Price.ToPrecision(Bid32, Precision, precision);
      Ask32 = Price.ToPrecision(Ask32, Precision, precision);
      Precision = precision;
    }
  }
}
