using System;

namespace Indicators.VolumesMovingAverage
{
    [Indicator(Name = "Volumes Moving Average", SeparateChart = true, Volumes = true, FixedMinimum = 0)]
    public class VolumesMovingAverage : Indicator
    {
        [Input(Name = "Period", MinValue = 1)]
        public Int32 Period = 20;

        [Output(Name = "Volumes", Type = OutputTypes.Bars, Color = "#AAAAAA", Thickness = 2, Style = LineStyles.Solid)]
        public Double[] Volumes;

        [Output(Name = "Moving Average", Type = OutputTypes.Curve, Color = "#FF0000", Thickness = 1, Style = LineStyles.Dot)]
        public Double[] MovingAverage;

        /// <summary>
        /// Volumes and MovingAverage are written at indexes of Bars, so both need at least
        /// Bars.Length entries.
        /// </summary>
        public void Calculate()
        {
            for (Int32 i = 0; i < Bars.Length; i++)
            {
                Volumes[i] = Bars[i].Volume;

                // The average starts at index Period because CalculateSMA reads the Period bars
                // before i. MovingAverage entries below Period are not written.
                if (i >= Period)
                {
                    MovingAverage[i] = CalculateSMA(i);
                }
            }
        }

        /// <summary>
        /// Calculates a simple moving average.
        /// </summary>
        /// <param name="index">Bar index to calculate on.</param>
        /// <returns>SMA.</returns>
        private Double CalculateSMA(Int32 index)
        {
            var price = 0D;

            for (var i = 0; i < Period; i++)
            {
                // Sums bars index-Period to index-1, leaving out the bar at index. With Period 3
                // and index 5 it averages bars 2, 3 and 4.
                price += Bars[index + i - Period].Volume;
            }

            return price / Period;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class IndicatorAttribute : Attribute
    {
        public Int32 Version = 1;
        public string Name;
        public Boolean SeparateChart;
        public string Levels;
        /// <summary>
        /// Both fixed bounds default to the ends of the double range, which leaves the scale
        /// unbounded unless they are set.
        /// </summary>
        public Double FixedMinimum = Double.MinValue;
        public Double FixedMaximum = Double.MaxValue;
        public string Timeframes;
        public Boolean Volumes;
    }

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
        /// between them needs an explicit cast or mapping.
        /// </summary>
        public enum LineStyles
        {
            Solid = 0,
            Dot = 1,
            Dash = 2,
            DashDot = 3
        }
        
        /// <summary>
        /// Color is a hex string such as "#AAAAAA". An output that sets nothing gets "#FF0000",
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
        /// Volume is an Int32. The indicators add volumes into a double, so a long sum does not
        /// overflow the integer range.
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
