/*
 * Converts one loosely typed argument, read as the first value from Parameters(p), into a boolean,
 * a color code, an MQL date-time number or a one- or two-dimensional string array. A null or
 * unhandled value falls back to a fixed default such as false, -1, 0 or an empty array. MqlBool
 * and MqlArray values are recognised by their runtime type name, and MqlArray contents are read
 * through MqlArrayWrapper. DynamicComparer orders values either way through CompareTo.
 * DirectionalIndex keeps the previous bar so that each new bar feeds smoothed up-move, down-move
 * and true-range averages, from which +DI and -DI are read.
 */
using System;
using System.Collections;
using System.Linq;

using EvlaLia.Data.Quotes;

using EvlaLia.Data.Wrappers.MQL.Types;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Functions.Files;
using EvlaLia.Data.Simulations;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions : MqlFunctionsDeclarations
    {
        #region Public Methods

        public override bool ConvertToBoolean(params object[] p)
        {
            var e = Parameters(p);
            object o = e.Next<object>(null);

            if (o == null) return false;


            // Matched by type name, so any type named MqlBool is read through a dynamic access to
            // its Value member.
            if (o.GetType().Name == "MqlBool") return (bool)((dynamic)o).Value;

            string s = o as string;
            // Strings are read as integers, so "5" gives true and "0" gives false.
            if (s != null) return Format.ToInt32(s) != 0;

            if (o is byte) return (byte)o != 0;
            // A char counts by its code, so only '\0' is false.
            if (o is char) return (char)o != 0;
            if (o is int) return (int)o != 0;
            if (o is uint) return (uint)o != 0;
            if (o is long) return (long)o != 0;
            if (o is ulong) return (ulong)o != 0;
            // Floating values are truncated toward zero before the test, so 0.7 gives false and
            // -1.2 gives true.
            if (o is float) return (long)(float)o != 0;
            if (o is double) return (long)(double)o != 0;
            // Any other type is tested through its text form parsed as a long.
            return Format.ToInt64(o.ToString()) != 0;
        }

        public override int ConvertToColor(params object[] p)
        {
            var e = Parameters(p);
            object o = e.Next<object>(null);

            if (o == null) return -1;
            if (o is int) return (int)o;

            string s = o as string;
            // A string is treated as a constant name resolved by Wrapper.GetConstant, with -1
            // passed as the fallback.
            if (s != null) return (int)Wrapper.GetConstant(s, -1);

            return Format.ToInt32(o.ToString(), -1);
        }

        public override long ConvertToDateTime(params object[] p)
        {
            var e = Parameters(p);
            object o = e.Next<object>(null);

            if (o == null)
            {
                return DateTime.MinValue.ToMqlDateTime();
            }

            // Integer types are taken as an already encoded MQL date-time and returned unchanged.
            if (o is int) return (int)o;
            if (o is uint) return (uint)o;
            if (o is long) return (long)o;

            string s = o.ToString();

            // Text is split on spaces into a date part and an optional time part; only the first
            // two pieces are used.
            string[] ss = s.SplitWithoutEmptyEntries(' ');
            if (ss.Length == 0) return 0;
            string dateStr = ss[0];
            string timeStr = (ss.Length > 1) ? ss[1] : "";

            string[] dates = dateStr.SplitWithoutEmptyEntries(".");
            if (dates.Length != 3) return 0;

            // The year is the first field when that field has four characters (year.month.day) and
            // the last field otherwise (day.month.year); the month is always the middle field.
            int year = dates[0].Length == 4 ? Format.ToInt32(dates[0]) : Format.ToInt32(dates[2]);
            int month = Format.ToInt32(dates[1]);
            int day = dates[0].Length == 4 ? Format.ToInt32(dates[2]) : Format.ToInt32(dates[0]);

            string[] times = timeStr.SplitWithoutEmptyEntries(":");
            int hour = 0;
            int minute = 0;
            int second = 0;
            // One to three time fields fill hour, minute and second in that order; an empty or
            // longer time part leaves all three at zero.
            switch (times.Length)
            {
                case 1:
                    hour = Format.ToInt32(times[0]);
                    break;
                case 2:
                    hour = Format.ToInt32(times[0]);
                    minute = Format.ToInt32(times[1]);
                    break;
                case 3:
                    hour = Format.ToInt32(times[0]);
                    minute = Format.ToInt32(times[1]);
                    second = Format.ToInt32(times[2]);
                    break;
            }
            // Year, month and day below their range are raised to a minimum, with the year floored
            // at 1970; values above range are not clamped and reach the DateTime constructor as
            // they are.
            if (year < 1970) year = 1970;
            if (month < 1) month = 1;
            if (day < 1) day = 1;

            return new DateTime(year, month, day, hour, minute, second).ToMqlDateTime();
        }

        public override string[] ConvertToStringArray(params object[] p)
        {
            var e = Parameters(p);
            object o = e.Next<object>(null);

            if (o == null) return new string[0];

            // A string array is returned as the same instance, not a copy.
            if (o is string[]) return (string[])o;

            if (o.GetType().Name == "MqlArray")
            {
                var array = new MqlArrayWrapper(o);

                string[] arr = new string[array.Count];

                for (int i = 0; i < array.Count; i++)
                {
                    // Null elements become empty strings, so every slot holds text.
                    object obj = array[i] ?? "";
                    arr[i] = obj.ToString();
                }
                return arr;
            }

            // Any other type yields an empty array rather than a conversion of its text.
            return new string[0];
        }

        public override string[,] ConvertToStringArray2(params object[] p)
        {
            var e = Parameters(p);
            object o = e.Next<object>(null);

            if (o == null) return new string[0,0];

            if (o is string[,]) return (string[,])o;
            
            if (o.GetType().Name == "MqlArray")
            {
                var array = new MqlArrayWrapper(o);

                // The wrapper is read as a flat row-major sequence: element (i, j) sits at index i
                // * Dimensions[1] + j, so in a 2 by 3 array (1, 2) is index 5.
                string[,] arr = new string[array.Dimensions[0],array.Dimensions[1]];

                for (int i = 0; i < array.Dimensions[0]; i++)
                {
                    for (int j = 0; j < array.Dimensions[1]; j++)
                    {
                        object obj = array[i * array.Dimensions[1] + j] ?? "";
                        arr[i, j] = obj.ToString();
                    }
                }
                return arr;
            }

            return new string[0,0];
        }

        #endregion


        #region Inner Comparer

        /// <summary>
        /// With Ascending false the operands are swapped, which reverses the order without negating
        /// the result.
        /// </summary>
        class DynamicComparer : IComparer
        {
            public bool Ascending;
            public int Compare(dynamic x, dynamic y)
            {
                return Ascending ? x.CompareTo(y) : y.CompareTo(x);
            }
        }

        #endregion

        #region Inner Class

        //http://www.fxexplained.de/en/trading-system-parts/indicators/trend-indicators/directional-indicators.html
        class DirectionalIndex
        {
            readonly Analysis.Calculators.MovingAverage PositiveMovingAverage;
            readonly Analysis.Calculators.MovingAverage NegativeMovingAverage;
            readonly Analysis.Calculators.MovingAverage AverageTrueRange;

            /// <summary>
            /// The last bar added, null until the first Add; every later bar is measured against
            /// it.
            /// </summary>
            MqlChartBar PrevBar;

            public DirectionalIndex(int period)
            {
                PositiveMovingAverage = new Analysis.Calculators.MovingAverage(period, Analysis.Calculators.MovingAverage.Methods.Exponential);
                NegativeMovingAverage = new Analysis.Calculators.MovingAverage(period, Analysis.Calculators.MovingAverage.Methods.Exponential);
                AverageTrueRange = new Analysis.Calculators.MovingAverage(period, Analysis.Calculators.MovingAverage.Methods.Simple);
            }

            public void Add(MqlChartBar bar)
            {
                // it needs the previous bar to get the new value
                if (PrevBar != null)
                {
                    // Only the larger of the two moves, and only if positive, counts for its side.
                    // With highs 10 then 12 and lows 8 then 7, UpMove is 2 and DownMove is 1, so 2
                    // goes to the positive average and 0 to the negative.
                    double UpMove = (double)(bar.High - PrevBar.High);
                    double DownMove = (double)(PrevBar.Low - bar.Low);

                    PositiveMovingAverage.Add((UpMove > 0 && UpMove > DownMove) ? UpMove : 0);
                    NegativeMovingAverage.Add((DownMove > 0 && DownMove > UpMove) ? DownMove : 0);

                    // True range is the widest of high minus low and the distances from the
                    // previous close to the current high and low, so a gap from the previous close
                    // is included.
                    double High_Low = bar.High - bar.Low;
                    double High_Close = Math.Abs(PrevBar.Close - bar.High);
                    double Low_Close = Math.Abs(PrevBar.Close - bar.Low);
                    double Max = (double)Math.Max(Math.Max(High_Low, High_Close), Low_Close);

                    AverageTrueRange.Add(Max);
                }
                // The first bar only sets PrevBar, so the averages start from the second bar.
                PrevBar = bar;
            }

            /// <summary>
            /// Each index is its smoothed directional move as a percentage of the average true
            /// range; while that range is zero, Double.MinValue is returned instead of dividing.
            /// </summary>
            public double PositiveDI { get { return AverageTrueRange.Output != 0 ? 100.0 * PositiveMovingAverage.Output / AverageTrueRange.Output : Double.MinValue; } }

            public double NegativeDI { get { return AverageTrueRange.Output != 0 ? 100.0 * NegativeMovingAverage.Output / AverageTrueRange.Output : Double.MinValue; } }
        }
        #endregion
    }
}
