/*
 * Works out an hour offset for a quotes folder by comparing a TimeZone file in that folder with a
 * default chosen from the folder name. The parameterless constructor gives a zero shift.
 */
using System;

namespace EvlaLia.Data.Quotes
{
  public class TimeZoneConverter
  {
    private readonly string Folder;
    private readonly string Name;

    public readonly TimeSpan Shift;

    public TimeZoneConverter()
    {
      Folder = "";
      Name = "";
    }

    public TimeZoneConverter(string folder)
    {
      Folder = folder;
      Name = folder.FileName();

      // Fixed at construction. With a default of -4 and a stored TimeZone of 2, the shift is 6
      // hours; later writes to TimeZone do not change it.
      Shift = TimeSpan.FromHours(TimeZone - DefaultTimeZone);
    }

    public int ShiftHours
    {
      get { return (int)Shift.TotalHours; }
    }

    public bool IsShifted
    {
      get { return Shift.TotalHours != 0; }
    }

    public int DefaultTimeZone
    {
      get
      {
        if (!Name.HasValue())
          return 0;

        if (Name.Contains("ForexCom"))
          return -4;

        if (Name.Contains("HistData"))
          return -4;

        return 3;
      }
    }

    public int TimeZone
    {
      get { return Format.ToInt32(Folder.CombinePath("TimeZone").ReadAllText(), DefaultTimeZone); }
      set { Folder.CombinePath("TimeZone").WriteAllText(value.ToString()); }
    }

    public DateTime ToGMT(DateTime value)
    {
      // Example: with TimeZone 3, 15:00 becomes 12:00.
      return value - TimeSpan.FromHours(TimeZone);
    }
  }
}
