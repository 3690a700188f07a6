/*
 * Implements the script-side time, chart-window and type-conversion functions for the MqlFunctions
 * class. Every function takes a params object[] and reads its arguments in order through the
 * cursor that Parameters(p) returns. The time functions mostly read the simulation clock in
 * Wrapper.Simulation, while TimeYear and StructToTime work on the values passed in; they move
 * between DateTime and the encoded long through ToMqlDateTime and FromMqlDateTime. The window
 * functions read the wrapper's current chart, and several are marked NotImplemented and throw.
 * Each Convert function tests its dynamic argument for null, then the MqlBool type name, then
 * string, then each numeric type, and otherwise parses its ToString() text.
 */
using EvlaLia.Data.Simulations;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;

using System;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions : MqlFunctionsDeclarations
    {
        #region Time

        /// <summary>
        /// Returns the simulated clock, not the real one. When a struct argument is passed, it is
        /// also filled with that same time before returning.
        /// </summary>
        public override long TimeTradeServer(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // The struct argument is optional. With no arguments, only the encoded time is
            // returned.
            if (parameters.Count > 0)
            {
                dynamic struct1 = parameters.Next<dynamic>();
                // The struct is held as dynamic, so this call is bound at run time against
                // whatever object the script supplied.
                SetMqlDateTimeStruct(struct1, Wrapper.Simulation.DateTime);
            }
            return Wrapper.Simulation.DateTime.ToMqlDateTime();
        }

        public override int TimeYear(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Decodes the datetime passed as the argument. Unlike Year(), this does not read the
            // simulation clock.
            long value = parameters.Next<long>();
            // FromMqlDateTime turns the encoded long back into a DateTime, and only its year is
            // kept.
            return value.FromMqlDateTime().Year;
        }

        public override int Day(params object[] p)
        {
            // Day of month, 1 to 31, taken from the simulation clock like the other parameterless
            // getters below; any arguments passed are ignored.
            return Wrapper.Simulation.DateTime.Day;
        }

        public override int DayOfWeek(params object[] p)
        {
            // Maps to 0=Sunday through 6=Saturday. Each case is written out so the script-side
            // numbering stays fixed whatever the enum values are.
            switch (Wrapper.Simulation.DateTime.DayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    return 0;
                case System.DayOfWeek.Monday:
                    return 1;
                case System.DayOfWeek.Tuesday:
                    return 2;
                case System.DayOfWeek.Wednesday:
                    return 3;
                case System.DayOfWeek.Thursday:
                    return 4;
                case System.DayOfWeek.Friday:
                    return 5;
                case System.DayOfWeek.Saturday:
                    return 6;
                // The seven named days never reach this branch; only a DayOfWeek value cast from
                // outside 0 to 6 would.
                default:
                    throw new NotSupportedException("Invalid day of week");
            }
        }

        public override int DayOfYear(params object[] p)
        {
            // Ranges from 1 to 366; day 366 exists only in leap years.
            return Wrapper.Simulation.DateTime.DayOfYear;
        }

        public override int Hour(params object[] p)
        {
            // Hour of day in 24-hour form, 0 to 23.
            return Wrapper.Simulation.DateTime.Hour;
        }

        public override int Minute(params object[] p)
        {
            return Wrapper.Simulation.DateTime.Minute;
        }

        public override int Month(params object[] p)
        {
            return Wrapper.Simulation.DateTime.Month;
        }

        public override int Seconds(params object[] p)
        {
            // Whole seconds, 0 to 59; any sub-second part of the clock is dropped.
            return Wrapper.Simulation.DateTime.Second;
        }

        public override long StructToTime(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Only the year, mon, day, hour, min and sec members are read, and any other members
            // of the struct are ignored. The DateTime built here has zero milliseconds.
            dynamic dateTimeStruct = parameters.Next<dynamic>();

            // The DateTime constructor throws ArgumentOutOfRangeException for impossible fields,
            // such as mon 0 or day 30 in February. Each dynamic field must bind to an int
            // argument.
            return new DateTime(
                dateTimeStruct.year,
                dateTimeStruct.mon,
                dateTimeStruct.day,
                dateTimeStruct.hour,
                dateTimeStruct.min,
                dateTimeStruct.sec
                ).ToMqlDateTime();
        }

        public override int Year(params object[] p)
        {
            return Wrapper.Simulation.DateTime.Year;
        }

        #endregion Time

        #region Window

        public override int WindowBarsPerChart(params object[] p)
        {
            // Read from Wrapper.Chart, the current chart, not from a chart chosen by an argument.
            return Wrapper.Chart.BarsPerChart;
        }

        public override string WindowExpertName(params object[] p)
        {
            return Wrapper.Name;
        }

        public override int WindowFind(params object[] p)
        {
            // Returns 0 for any name, so every lookup reports the main window.
            return 0;
        }

        public override int WindowFirstVisibleBar(params object[] p)
        {
            return Wrapper.Chart.FirstVisibleBarIndex;
        }

        /// <summary>
        /// This method and the others marked NotImplemented throw on every call, so a script that
        /// calls them stops with NotImplementedException.
        /// </summary>
        [NotImplementedAttribute]
        public override int WindowHandle(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplementedAttribute]
        public override int WindowIsVisible(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplementedAttribute]
        public override int WindowOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override double WindowPriceMax(params object[] p)
        {
            var parameters = Parameters(p);
            // The window index is the only argument read; 0 selects the first entry in the current
            // chart's window list.
            var window = parameters.Next<int>();
            // An unknown window index yields null here, and the method then reports 0 instead of
            // throwing.
            var chartWindow = Wrapper.Chart.Windows.GetAtOrDefault(window, null);

            if (chartWindow == null)
                return 0;

            return chartWindow.PriceMax;
        }

        public override double WindowPriceMin(params object[] p)
        {
            var parameters = Parameters(p);
            var window = parameters.Next<int>();
            // Uses the same lookup as WindowPriceMax, so a missing window also gives 0, which a
            // caller cannot tell apart from a real minimum of 0.
            var chartWindow = Wrapper.Chart.Windows.GetAtOrDefault(window, null);

            if (chartWindow == null)
                return 0;

            return chartWindow.PriceMin;
        }

        [NotImplementedAttribute]
        public override double WindowPriceOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        public override int WindowRedraw(params object[] p)
        {
            // Reports 0 without redrawing anything.
            return 0;
        }

        [NotImplementedAttribute]
        public override bool WindowScreenShot(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplementedAttribute]
        public override int WindowsTotal(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplementedAttribute]
        public override long WindowTimeOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplementedAttribute]
        public override int WindowXOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplementedAttribute]
        public override int WindowYOnDropped(params object[] p)
        {
            throw new NotImplementedException();
        }

        #endregion Window

        public override object GetMqlArray(params object[] p)
        {
            var parameters = Parameters(p);
            // Arguments are read positionally. Omitted ones default to int elements, an empty
            // name, one dimension of size 0 (new int[1] holds {0}) and no initial values.
            var type = parameters.Next<Type>(typeof(int));
            var name = parameters.Next<string>("");
            var dimentions = parameters.Next<int[]>(new int[1]);
            var initialize = parameters.Next<object[]>(new object[0] { });

            // The element type, name, dimension sizes and initial values go to the wrapper
            // unchanged, and the wrapper builds the array.
            return Wrapper.GetMqlArray(type, name, dimentions, initialize);
        }

        public override string ConvertToString(params object[] p)
        {
            var parameters = Parameters(p);
            // The argument is held as dynamic so that the MqlBool branch below can read its Value
            // member through late binding.
            var value = parameters.Next<dynamic>();

            if (value == null)
                return null;

            // MqlBool is matched by type name, so any type with that name and a bool Value member
            // qualifies. It is written as "1"/"0", not "True"/"False". A null argument returns
            // null, not an empty string.
            if (value.GetType().Name == "MqlBool")
                return value.Value ? "1" : "0";
            else
                return value.ToString();
        }

        #region Convert

        public override int ConvertToInt(params object[] p)
        {
            var parameters = Parameters(p);
            // Numeric types are narrowed by casts, which in an unchecked context keep the low 32
            // bits, so a uint of 3000000000 becomes -1294967296. Float and double truncate toward
            // zero, so 2.9 gives 2 and -2.9 gives -2.
            var value = parameters.Next<dynamic>();

            // The null test must come first, because the GetType() calls below would fail on null.
            if (value == null)
                return 0;
            else if (value.GetType().Name == "MqlBool")
                return value.Value ? 1 : 0;
            else if (value is string)
                return Format.ToInt32((string)value, 0);
            else if (value is byte)
                return (byte)value;
            else if (value is char)
                return (char)value;
            else if (value is int)
                return (int)value;
            else if (value is uint)
                return (int)(uint)value;
            else if (value is long)
                return (int)(long)value;
            else if (value is ulong)
                return (int)(ulong)value;
            else if (value is float)
                return (int)(float)value;
            else if (value is double)
                return (int)(double)value;
            else
                return Format.ToInt32(value.ToString(), 0);
        }

        public override uint ConvertToUInt(params object[] p)
        {
            var parameters = Parameters(p);
            // Works like ConvertToInt but returns an unsigned result. A negative int wraps around,
            // so -1 becomes 4294967295, and long or ulong values keep only their low 32 bits.
            var value = parameters.Next<dynamic>();

            if (value == null)
                return 0;
            else if (value.GetType().Name == "MqlBool")
                return (uint)(value.Value ? 1 : 0);
            else if (value is string)
                return Format.ToUInt32(value, 0);
            else if (value is byte)
                return (byte)value;
            else if (value is char)
                return (char)value;
            else if (value is int)
                return (uint)(int)value;
            else if (value is uint)
                return (uint)value;
            else if (value is long)
                return (uint)(long)value;
            else if (value is ulong)
                return (uint)(ulong)value;
            else if (value is float)
                return (uint)(float)value;
            else if (value is double)
                return (uint)(double)value;
            else
                return Format.ToUInt32(value.ToString(), 0);
        }

        public override double ConvertToDouble(params object[] p)
        {
            var parameters = Parameters(p);
            // Every branch widens to double. Integers above 2^53 in magnitude may not be exact, so
            // a long of 2^53 + 1 comes back as 2^53.
            var value = parameters.Next<dynamic>();

            if (value == null)
                return 0;
            else if (value.GetType().Name == "MqlBool")
                return value.Value ? 1 : 0;
            else if (value is string)
                return Format.ToDouble(value, 0);
            else if (value is byte)
                return (byte)value;
            else if (value is char)
                return (char)value;
            else if (value is int)
                return (int)value;
            else if (value is uint)
                return (uint)value;
            else if (value is long)
                return (long)value;
            else if (value is ulong)
                return (ulong)value;
            else if (value is float)
                return (float)value;
            else if (value is double)
                return (double)value;
            else
                return Format.ToDouble(value.ToString(), 0);
        }

        public override long ConvertToLong(params object[] p)
        {
            var parameters = Parameters(p);
            // A ulong above long.MaxValue wraps to a negative value in an unchecked context, so
            // ulong.MaxValue gives -1. Float and double truncate toward zero.
            var value = parameters.Next<dynamic>();

            if (value == null)
                return 0;
            else if (value.GetType().Name == "MqlBool")
                return value.Value ? 1 : 0;
            else if (value is string)
                return Format.ToInt64(value, 0);
            else if (value is byte)
                return (byte)value;
            else if (value is char)
                return (char)value;
            else if (value is int)
                return (int)value;
            else if (value is uint)
                return (uint)value;
            else if (value is long)
                return (long)value;
            else if (value is ulong)
                return (long)(ulong)value;
            else if (value is float)
                return (long)(float)value;
            else if (value is double)
                return (long)(double)value;
            else
                return Format.ToInt64(value.ToString(), 0);
        }

        public override char ConvertToChar(params object[] p)
        {
            var parameters = Parameters(p);
            // Integer values keep their low 16 bits, so an int of 65601 gives 'A', because 65601 -
            // 65536 = 65. Floating-point values are truncated to ushort first. A string yields its
            // first character, and both an empty string and null yield '\0'.
            var value = parameters.Next<dynamic>();

            if (value == null)
                return '\0';
            else if (value.GetType().Name == "MqlBool")
                return value.Value ? '\x0001' : '\0'; // '\0'=false, '\x0001'=true
            else if (value is string)
                return ((string)value).Length > 0 ? ((string)value)[0] : '\0';
            else if (value is byte)
                return (char)(byte)value;
            else if (value is char)
                return (char)value;
            else if (value is int)
                return (char)(int)value;
            else if (value is uint)
                return (char)(uint)value;
            else if (value is long)
                return (char)(long)value;
            else if (value is ulong)
                return (char)(ulong)value;
            else if (value is float)
                return (char)(ushort)(float)value;
            else if (value is double)
                return (char)(ushort)(double)value;
            else
                return value.ToString()[0];
        }

        #endregion Convert
    }
}
