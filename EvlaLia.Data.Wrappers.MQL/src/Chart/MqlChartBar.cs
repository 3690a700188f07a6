/*
 * Stores one price bar, including its times, prices, volumes and spread. A field can be read by
 * series identifier or by applied price. Bars can be ordered by one field through
 * GetComparisonFunction, or by all fields through CompareTo.
 */
using EvlaLia.Data.Wrappers.MQL.Chart;
using System;

namespace EvlaLia.Data.Wrappers.MQL.Chart
{
    public class MqlChartBar : IComparable<MqlChartBar>
    {
        public DateTime Time;
        public double Open;
        public double High;
        public double Low;
        public double Close;
        public long Volume;
        public long TickVolume;
        public int Spread;

        /// <summary>
        /// Returns a boxed value because the time is a DateTime and the volume is a long.
        /// TickVolume and Spread cannot be chosen here, and any other identifier throws
        /// NotSupportedException.
        /// </summary>
        public object GetValue(ENUM_SERIES_ARRAY_IDENTIFIERS type)
        {
            switch (type)
            {
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_TIME: return Time;
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_OPEN: return Open;
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_HIGH: return High;
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_LOW: return Low;
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_CLOSE: return Close;
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_VOLUME: return Volume;
                default: throw new NotSupportedException("Invalid array type: " + type.ToString());
            }
        }

        public double GetValue(ENUM_APPLIED_PRICE type)
        {
            switch (type)
            {
                case ENUM_APPLIED_PRICE.PRICE_CLOSE: return Close;
                case ENUM_APPLIED_PRICE.PRICE_OPEN: return Open;
                case ENUM_APPLIED_PRICE.PRICE_HIGH: return High;
                case ENUM_APPLIED_PRICE.PRICE_LOW: return Low;
                // With High 12, Low 6 and Close 6, the median is 9, the typical price is
                // (12+6+6)/3 = 8, and the weighted price counts Close twice, giving (12+6+6+6)/4 =
                // 7.5.
                case ENUM_APPLIED_PRICE.PRICE_MEDIAN: return (High + Low) / 2.0;
                case ENUM_APPLIED_PRICE.PRICE_TYPICAL: return (High + Low + Close) / 3.0;
                case ENUM_APPLIED_PRICE.PRICE_WEIGHTED: return (High + Low + Close + Close) / 4.0;
                default: throw new NotSupportedException("Invalid price type: " + type.ToString());
            }
        }

        /// <summary>
        /// Builds a comparer that looks only at the chosen field, so bars that are equal in that
        /// field compare as 0 even when their other fields differ.
        /// </summary>
        public static Func<MqlChartBar, MqlChartBar, int> GetComparisonFunction(ENUM_SERIES_ARRAY_IDENTIFIERS type)
        {
            switch (type)
            {
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_TIME: return (bar1, bar2) => bar1.Time.CompareTo(bar2.Time);
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_OPEN: return (bar1, bar2) => bar1.Open.CompareTo(bar2.Open);
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_HIGH: return (bar1, bar2) => bar1.High.CompareTo(bar2.High);
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_LOW: return (bar1, bar2) => bar1.Low.CompareTo(bar2.Low);
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_CLOSE: return (bar1, bar2) => bar1.Close.CompareTo(bar2.Close);
                case ENUM_SERIES_ARRAY_IDENTIFIERS.MODE_VOLUME: return (bar1, bar2) => bar1.Volume.CompareTo(bar2.Volume);
                default: throw new NotSupportedException("Invalid array type: " + type.ToString());
            }
        }

        /// <summary>
        /// Compares bars lexicographically: Time first, and each later field only breaks a tie left
        /// by the fields before it. For example, two bars with the same Time and Open are ordered
        /// by High. The argument must not be null.
        /// </summary>
        public int CompareTo(MqlChartBar other)
        {
            var r = Time.CompareTo(other.Time);
            if (r != 0) return r;

            r = Open.CompareTo(other.Open);
            if (r != 0) return r;

            r = High.CompareTo(other.High);
            if (r != 0) return r;

            r = Low.CompareTo(other.Low);
            if (r != 0) return r;

            r = Close.CompareTo(other.Close);
            if (r != 0) return r;

            r = Volume.CompareTo(other.Volume);
            if (r != 0) return r;

            r = TickVolume.CompareTo(other.TickVolume);
            if (r != 0) return r;

            return Spread.CompareTo(other.Spread);
        }
    }
}
