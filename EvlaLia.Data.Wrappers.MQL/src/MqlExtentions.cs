/*
 * Converts values between the program's own types and MQL-style forms: timestamps as seconds
 * counted from MqlConstants.ZeroDateTime, colours packed as 0xRRGGBB with -1 meaning transparent,
 * loosely typed values coerced to a requested type, moving-average method enums, and bars and
 * ticks. The generic CastValue<T> passes its target type to the Type-based CastValue. That method
 * handles a fixed set of target types and returns the input unchanged for anything else. MqlBool
 * and MqlString are recognised by type name and read through dynamic. ToMqlTick reuses
 * ToMqlDateTime for its seconds field.
 */
using System;
using System.Drawing;
using static EvlaLia.Analysis.Calculators.MovingAverage;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Types;
using Microsoft.CSharp.RuntimeBinder;

namespace EvlaLia.Data.Wrappers.MQL
{
    public static class MqlExtentions
    {
        public static Int64 ToMqlDateTime(this DateTime dateTime)
        {
            // DateTime.MinValue maps to 0 rather than to a large negative offset, and the cast
            // truncates fractions, so ZeroDateTime plus 90.7 seconds gives 90.
            return dateTime == DateTime.MinValue
                ? 0
                : (Int64)(dateTime - MqlConstants.ZeroDateTime).TotalSeconds;
        }

        public static DateTime FromMqlDateTime(this Int64 dateTime)
        {
            // 0 is not mapped back to MinValue, so converting MinValue there and back yields
            // ZeroDateTime.
            return MqlConstants.ZeroDateTime + TimeSpan.FromSeconds(dateTime);
        }

        public static Color FromMqlColor(this int color)
        {
            // The int is read as 0xRRGGBB, so 0xFF8000 gives R=255, G=128, B=0. Bits above the low
            // 24 are dropped, and the resulting colour is fully opaque.
            return color == -1
                   ? Color.Transparent
                   : Color.FromArgb((color & 0xFF0000) >> 16, (color & 0xFF00) >> 8, color & 0xFF);
        }

        public static Color FromMqlColor(this string color)
        {
            // The string is resolved through MqlConstants.GetValue with -1 as the fallback, so an
            // unresolved name becomes Transparent.
            return MqlConstants.GetValue<int>(color, -1).FromMqlColor();
        }

        public static int ToMqlColor(this Color color)
        {
            // Alpha is ignored: R=255, G=128, B=0 gives 16711680 + 32768 + 0 = 16744448.
            return color == Color.Transparent
                ? -1
                : (color.R << 16) + (color.G << 8) + color.B;
        }

        public static T CastValue<T>(this object value)
        {
            return (T)CastValue(value, typeof(T));
        }

        /// <summary>
        /// A value whose combination of target type and runtime type is not listed below is
        /// returned as is, leaving the caller's cast to succeed or fail.
        /// </summary>
        public static object CastValue(this object value, Type type)
        {
            if (type == typeof(double))
            {
                if (value == null)
                    return 0d;

                if (value is Int32)
                    return (double)(Int32)value;

                if (value is Int64)
                    return (double)(Int64)value;

                // MqlBool is matched by type name and its Value is read through the runtime
                // binder, giving 1.0 or 0.0.
                if (value.GetType().Name == "MqlBool")
                    return (bool)((dynamic)value).Value ? 1.0 : 0.0;

                if (value is string)
                    return Format.ToDouble((string)value, 0.0);

                return value;
            }

            if (type == typeof(Int64))
            {
                if (value is Int32)
                    return (Int64)(Int32)value;

                if (value is byte)
                    return (Int64)(byte)value;

                // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
                if (value is double)
                    return (Int64)(double)value;

                if (value is bool)
                    return (bool)value ? 1L : 0L;

                if (value.GetType().Name == "MqlBool")
                    return (bool)((dynamic)value).Value ? 1L : 0L;

                return value;
            }

            // For Int32, null gives 0, and any type not listed is converted through its ToString
            // text, with 0 as the fallback.
            if (type == typeof(Int32))
            {
                if (value == null)
                    return 0;

                if (value is Double)
                    return (Int32)(double)value;

                if (value is Int64)
                    return (Int32)(Int64)value;

                if (value is Char)
                    return (int)(char)value;

                if (value is String)
                    return Format.ToInt32((string)value, 0);

                if (value is Boolean)
                    return (bool)value ? 1 : 0;

                return Format.ToInt32(value.ToString(), 0);
            }

            if (type == typeof(UInt16))
            {
                if (value is Int32)
                    return (UInt16)(Int32)value;

                return value;
            }

            if (type == typeof(bool))
            {
                if (value == null)
                    return false;

                if (value.GetType().Name == "MqlBool")
                    return ((dynamic)value).Value;

                return value;
            }

            // MqlString is matched by type name and built through its constructor that takes a
            // string, from the value's text form.
            if (type.Name == "MqlString")
            {
                if (value == null)
                    return null;

                return Activator.CreateInstance(type, value.ToString());
            }

            return value;
        }

        /// <summary>
        /// Unwraps MqlBool to bool and MqlString to string, and passes every other value, including
        /// null, through.
        /// </summary>
        public static object FromMqlType(this object value)
        {
            if (value == null)
                return null;

            if (value.GetType().Name == "MqlBool")
                return (bool)((dynamic)value).Value;

            if (value.GetType().Name == "MqlString")
                return (string)((dynamic)value).Value;

            return value;
        }

        /// <summary>
        /// Only the four listed modes are mapped; any other enum value throws
        /// NotSupportedException.
        /// </summary>
        public static Methods FromMqlMethod(this ENUM_MA_METHOD method)
        {
            switch (method)
            {
                case ENUM_MA_METHOD.MODE_SMA:
                    return Methods.Simple;

                case ENUM_MA_METHOD.MODE_EMA:
                    return Methods.Exponential;

                case ENUM_MA_METHOD.MODE_SMMA:
                    return Methods.Smoothed;

                case ENUM_MA_METHOD.MODE_LWMA:
                    return Methods.Weighted;

                default:
                    throw new NotSupportedException("Unsupported moving average method: " + method);
            }
        }

        /// <summary>
        /// The bar's single volume fills both TickVolume and Volume, and the spread is always 0.
        /// </summary>
        public static MqlChartBar ToMqlBar(this Bar bar)
        {
            return new MqlChartBar
            {
                Time = bar.DateTime,
                Open = bar.Open,
                High = bar.High,
                Low = bar.Low,
                Close = bar.Close,
                TickVolume = bar.Volume,
                Volume = bar.Volume,
                Spread = 0,
            };
        }

        /// <summary>
        /// A MinValue tick time yields 0 in both time and time_msc.
        /// </summary>
        public static MqlTick ToMqlTick(this Tick tick)
        {
            // Tick volume is fixed at 1. time_msc holds milliseconds since MqlConstants.ZeroDateTime,
            // on the same clock as time.
            return new MqlTick
            {
                time = tick.DateTime.ToMqlDateTime(),
                bid = tick.Bid,
                ask = tick.Ask,
                volume = 1,
                volume_real = 1,
                time_msc = tick.DateTime == DateTime.MinValue
                    ? 0
                    : (Int64)(tick.DateTime - MqlConstants.ZeroDateTime).TotalMilliseconds,
            };
        }
    }
}
