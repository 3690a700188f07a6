/*
 * Converts prices between doubles and scaled integers, where precision is the number of decimal
 * places and the integer holds the price times ten to that power. The static constructor builds
 * power-of-ten tables for int, long and double, plus fixed-decimal format strings. Every
 * conversion indexes these tables by precision, so an out-of-range precision throws instead of
 * being clamped; ToInt32Safe returns 0 instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvlaLia.Data.Quotes
{
  public static class Price
  {
    public static readonly int[] IntPrecisionDividers;
    public static readonly long[] LongPrecisionDividers;
    private static readonly double[] DoublePrecisionDividers;
    public static readonly string[] PrecisionFormatters;

    static Price()
    {
      // Entry n formats with exactly n decimals, for n from 0 to 16. Entry 0 is the empty string,
      // which .NET treats as general formatting.
      PrecisionFormatters = new[] { "", "0.0", "0.00", "0.000", "0.0000", "0.00000", "0.000000", "0.0000000", "0.00000000", "0.000000000", "0.0000000000", "0.00000000000", "0.000000000000", "0.0000000000000", "0.00000000000000", "0.000000000000000", "0.0000000000000000" };

      long value = 1;
      var intDividers = new List<int>();
      var longDividers = new List<long>();
      var doubleDividers = new List<double>();
      // Index n holds 10 to the n: indexes 0 to 9 for int, and 0 to 18 for long and double.
      for (int i = 0; i < 100; i++)
      {
        if (value < int.MaxValue)
          intDividers.Add((int)value);
        longDividers.Add(value);
        doubleDividers.Add(value);
        value *= 10;
      }

      IntPrecisionDividers = intDividers.ToArray();
      LongPrecisionDividers = longDividers.ToArray();
      DoublePrecisionDividers = doubleDividers.ToArray();
    }

    public static double ToDouble(this int value32, byte precision)
    {
      // Example: 123456 at precision 5 gives 1.23456.
      return value32 / DoublePrecisionDividers[precision];
    }

    public static double ToDouble(long value64, byte precision)
    {
      return value64 / DoublePrecisionDividers[precision];
    }

    public static int ToInt32(this double value, byte precision)
    {
      // Truncates toward zero after scaling, unlike ToInt32Safe, which rounds.
      return (int)(value * DoublePrecisionDividers[precision]);
    }

    /// <summary>
    /// Rounds to the nearest whole point. Returns 0 instead of throwing, for example when the
    /// precision is beyond the divider table.
    /// </summary>
    public static int ToInt32Safe(double value, byte precision)
    {
      try
      {
        return (int)Math.Round(value * DoublePrecisionDividers[precision]);
      }
      catch
      {
        return 0;
      }
    }

    public static long ToInt64(double value, byte precision)
    {
      return (long)(value * DoublePrecisionDividers[precision]);
    }

    public static byte GetPrecision(double value)
    {
      // Uses the current culture, so either a comma or a point may be the separator. For 1.2500
      // the text is "1.25", the separator is at index 1, and the result is 4 - 1 - 1 = 2. Whole
      // numbers print without a separator and give 0.
      var text = value.ToString();
      var pointer = text.Contains(",") ? text.IndexOf(',') : text.IndexOf('.');
      if (pointer < 0)
        return 0;

      text = text.TrimEnd('0');
      return (byte)(text.Length - pointer - 1);
    }

    public static byte GetPrecision(double value1, double value2)
    {
      return Math.Max(GetPrecision(value1), GetPrecision(value2));
    }

    public static byte GetPrecision(double value1, double value2, double value3, double value4)
    {
      return Math.Max(GetPrecision(value1, value2), GetPrecision(value3, value4));
    }

    public static string ToString(int value, byte precision)
    {
      return ToDouble(value, precision).ToString(PrecisionFormatters[precision], CultureInfo.InvariantCulture);
    }

    public static string ToString(double value, byte precision)
    {
      return value.ToString(PrecisionFormatters[precision], CultureInfo.InvariantCulture);
    }

    public static int ToPrecision(int value, byte oldPrecision, byte newPrecision)
    {
      // Example: 12345 moved from precision 4 to 5 gives 123450. Moved from 5 to 3, it gives 123,
      // because integer division drops the digits.
      if (newPrecision >= oldPrecision)
        return value * IntPrecisionDividers[newPrecision - oldPrecision];
      return value / IntPrecisionDividers[oldPrecision - newPrecision];
    }

    public static long ToPrecision(long value, byte oldPrecision, byte newPrecision)
    {
      if (newPrecision >= oldPrecision)
        return value * LongPrecisionDividers[newPrecision - oldPrecision];
      return value / LongPrecisionDividers[oldPrecision - newPrecision];
    }

    public static double Round(double price, byte precision)
    {
      // Truncates rather than rounds: 1.23789 at precision 3 becomes 1237 and then 1.237.
      var intPrice = ToInt64(price, precision);
      return ToDouble(intPrice, precision);
    }

  }
}
