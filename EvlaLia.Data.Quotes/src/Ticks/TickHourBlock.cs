using System;

namespace EvlaLia.Data.Quotes.Ticks
{
  /// <summary>
  /// The ticks of one hour inside a day block, oldest first. MinuteStarts[m] is the position of
  /// the first tick of minute m, so a tick is found again from its minute and
  /// IndexWithinMinuteBlock.
  /// </summary>
  internal class TickHourBlock
  {
    public readonly TickDayBlock DayBlock;
    /// <summary>
    /// Position of this block within the day block's hours.
    /// </summary>
    public readonly int Index;
    /// <summary>
    /// The unshifted start of the hour.
    /// </summary>
    public readonly DateTime Start;
    public readonly Tick[] Ticks;
    private readonly int[] MinuteStarts = new int[60];

    public TickHourBlock(TickDayBlock dayBlock, int index, Tick[] ticks)
    {
      DayBlock = dayBlock;
      Index = index;
      Ticks = ticks;
      var first = ticks[0]._dateTime;
      Start = new DateTime(first.Year, first.Month, first.Day, first.Hour, 0, 0, first.Kind);

      // A minute without ticks starts where the next minute starts.
      var minute = -1;
      for (var i = 0; i < ticks.Length; i++)
      {
        var tick = ticks[i];
        while (minute < tick._dateTime.Minute)
          MinuteStarts[++minute] = i;
        tick.HourBlock = this;
        tick.IndexWithinMinuteBlock = (ushort)(i - MinuteStarts[tick._dateTime.Minute]);
      }
      while (minute < 59)
        MinuteStarts[++minute] = ticks.Length;
    }

    public Tick First
    {
      get { return Ticks[0]; }
    }

    public Tick Last
    {
      get { return Ticks[Ticks.Length - 1]; }
    }

    private int IndexOf(Tick tick)
    {
      return MinuteStarts[tick._dateTime.Minute] + tick.IndexWithinMinuteBlock;
    }

    /// <summary>
    /// The tick before this one, from an earlier hour or day when this is the hour's first tick;
    /// null before the first stored tick.
    /// </summary>
    public Tick GetPrevTick(Tick tick)
    {
      var index = IndexOf(tick);
      if (index > 0)
        return Ticks[index - 1];

      var hour = DayBlock.GetPrevHour(this);
      return hour == null ? null : hour.Last;
    }

    /// <summary>
    /// The tick after this one, from a later hour or day when this is the hour's last tick; null
    /// after the last stored tick.
    /// </summary>
    public Tick GetNextTick(Tick tick)
    {
      var index = IndexOf(tick);
      if (index < Ticks.Length - 1)
        return Ticks[index + 1];

      var hour = DayBlock.GetNextHour(this);
      return hour == null ? null : hour.First;
    }

    /// <summary>
    /// The last tick at or before the unshifted time, or null when the hour starts later.
    /// </summary>
    public Tick GetTick(DateTime dateTime)
    {
      int low = 0, high = Ticks.Length - 1, result = -1;
      while (low <= high)
      {
        var middle = (low + high) / 2;
        if (Ticks[middle]._dateTime <= dateTime)
        {
          result = middle;
          low = middle + 1;
        }
        else
          high = middle - 1;
      }
      return result < 0 ? null : Ticks[result];
    }
  }
}
