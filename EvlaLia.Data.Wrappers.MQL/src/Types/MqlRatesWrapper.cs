using System;

namespace EvlaLia.Data.Wrappers.MQL.Types
{
    /// <summary>
    /// Timeseries rates packed by MQL5 compatible robots.
    /// Rates can refer to time-series data or custom data
    /// </summary>
    public class MqlRatesWrapper
    {
        /// <summary>
        /// Contains the actual packed MqlRates object
        /// </summary>
        private readonly dynamic Obj;
        /// <summary>
        /// Nothing is checked here. A null object, or one lacking a member, fails only when that
        /// property is read or written, with a run-time binder error.
        /// </summary>
        public MqlRatesWrapper(dynamic obj)
        {
            // Each property reaches this object's member by name at run time and converts the
            // value to its declared type, so an incompatible member type also fails there.
            Obj = obj;
        }

        /// <summary>
        /// Period start time
        /// </summary>
        public Int64 time { get { return Obj.time; } set { Obj.time = value; } }

        /// <summary>
        /// Open price
        /// </summary>
        public double open { get { return Obj.open; } set { Obj.open = value; } }
        /// <summary>
        /// The highest price of the period
        /// </summary>
        public double high { get { return Obj.high; } set { Obj.high = value; } }
        /// <summary>
        /// Lowest price of the period
        /// </summary>
        public double low { get { return Obj.low; } set { Obj.low = value; } }
        /// <summary>
        /// Close price
        /// </summary>
        public double close { get { return Obj.close; } set { Obj.close = value; } }
        /// <summary>
        /// Tick volume
        /// </summary>
        public Int64 tick_volume { get { return Obj.tick_volume; } set { Obj.tick_volume = value; } }

        /// <summary>
        /// Spread
        /// </summary>
        public int spread { get { return Obj.spread; } set { Obj.spread = value; } }
        /// <summary>
        /// Trade volume
        /// </summary>
        public Int64 real_volume { get { return Obj.real_volume; } set { Obj.real_volume = value; } }
    }
}
