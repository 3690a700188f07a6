using System;

namespace Indicators.SimpleMovingAverage
{
    /// <summary>
    /// Carries the instrument context and price history that a subclass's Calculate reads.
    /// </summary>
    public abstract class Indicator
    {
        /// <summary>
        /// Ticker symbil, for example EURUSD.
        /// </summary>
        public string Ticker;

        /// <summary>
        /// Timeframe, for example H1.
        /// </summary>
        public string Timeframe;

        /// <summary>
        /// Server time.
        /// </summary>
        public DateTime DateTime;

        /// <summary>
        /// Historical bar data.
        /// </summary>
        public Bar[] Bars;

        /// <summary>
        /// Ticks.
        /// </summary>
        public Tick[] Ticks;

        /// <summary>
        /// At most one per member. MinValue and MaxValue default to the ends of the double range,
        /// so an unset bound never limits an input.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class InputAttribute : Attribute
        {
            public string Name;
            public double MinValue = Double.MinValue;
            public double MaxValue = Double.MaxValue;
        }

        /// <summary>
        /// Explicit numbers fix each value, so reordering members does not change what a stored
        /// number means.
        /// </summary>
        public enum OutputTypes
        {
            Line = 0,
            Curve = 1,
            Bars = 2
        }

        /// <summary>
        /// Same names and numbering as the chart LineStyles enum, but a distinct type; converting
        /// needs an explicit cast or mapping.
        /// </summary>
        public enum LineStyles
        {
            Solid = 0,
            Dot = 1,
            Dash = 2,
            DashDot = 3
        }
        
        /// <summary>
        /// Color is a hex string such as "#FF0000". An output that sets nothing gets that color,
        /// thickness 1, and the zero members Line and Solid.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class OutputAttribute : Attribute
        {
            public string Name;
            public OutputTypes Type;
            public LineStyles Style;
            public string Color = "#FF0000";
            public Int32 Thickness = 1;
        }

        /// <summary>
        /// Volume is an Int32. Indicators that add volumes into a double avoid overflowing the
        /// integer range.
        /// </summary>
        public class Bar
        {
            /// <summary>
            /// Bar timestamp.
            /// </summary>
            public DateTime DateTime;

            /// <summary>
            /// Opening price of the bar.
            /// </summary>
            public double Open;

            /// <summary>
            /// Highest price of the bar.
            /// </summary>
            public double High;

            /// <summary>
            /// Lowest price of the bar.
            /// </summary>
            public double Low;

            /// <summary>
            /// Current close price of the bar.
            /// </summary>
            public double Close;

            /// <summary>
            /// Tick volume.
            /// </summary>
            public Int32 Volume;
        }

        /// <summary>
        /// Bid and Ask are kept as separate quotes, so the spread is Ask minus Bid.
        /// </summary>
        public class Tick
        {
            /// <summary>
            /// Tick time.
            /// </summary>
            public DateTime DateTime;

            /// <summary>
            /// Bid price.
            /// </summary>
            public Double Bid;

            /// <summary>
            /// Ask price.
            /// </summary>
            public Double Ask;
        }
    }
}
