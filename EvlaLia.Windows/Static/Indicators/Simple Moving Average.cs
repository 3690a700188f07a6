/*
 * Computes a simple moving average of one chosen bar price and writes it into the MovingAverage
 * output. The public Calculate walks the bars from index Period to the end, the private Calculate
 * sums Period prices fetched through GetPrice and divides by Period, and GetPrice picks the price
 * by the Source input. The attribute classes and the abstract Indicator base, with its Bar and
 * Tick types, carry the settings and data the indicator reads.
 */
using System;

namespace Indicators.SimpleMovingAverage
{
    [Indicator(Name = "Simple Moving Average", SeparateChart = false)]
    public class SimpleMovingAverage : Indicator
    {
        public enum Sources
        {
            Close,
            Open,
            High,
            Low,
            MedianPrice,
            TypicalPrice,
            WeightedClose
        }

        /// <summary>
        /// Nothing in this class enforces MinValue = 1: with Period 0 the loop starts at bar 0 and
        /// every entry becomes 0 / 0, which is NaN.
        /// </summary>
        [Input(Name = "Period", MinValue = 1)]
        public Int32 Period = 50;

        [Input(Name = "Source")]
        public Sources Source = Sources.Close;

        /// <summary>
        /// Calculate writes into this array without allocating it, so it must hold at least
        /// Bars.Length entries before the call; entries below index Period are never written.
        /// </summary>
        [Output(Name = "Moving Average", Type = OutputTypes.Curve, Color = "#FF0000", Thickness = 1, Style = LineStyles.Solid)]
        public Double[] MovingAverage;

        public void Calculate()
        {
            // Starting at Period keeps the lowest index read, i - Period, at 0 or above.
            for (Int32 i = Period; i < Bars.Length; i++)
            {
                MovingAverage[i] = Calculate(i);
            }
        }

        private Double Calculate(Int32 index)
        {
            var price = 0D;

            // The window is the Period bars before index, not including index itself: with Period
            // 3 and index 5 the loop reads bars 2, 3 and 4 and divides their sum by 3.
            for (var i = 0; i < Period; i++)
            {
                price += GetPrice(index + i - Period);
            }

            return price / Period;
        }

        private double GetPrice(Int32 index)
        {
            var bar = Bars[index];

            switch (Source)
            {
                case Sources.Close:
                    return bar.Close;

                case Sources.Open:
                    return bar.Open;

                case Sources.High:
                    return bar.High;

                case Sources.Low:
                    return bar.Low;

                // For High 12, Low 8, Close 11 the derived prices are median 10, typical 31 / 3 ≈
                // 10.33, and weighted close 42 / 4 = 10.5, where Close counts twice.
                case Sources.MedianPrice:
                    return (bar.High + bar.Low) / 2;

                case Sources.TypicalPrice:
                    return (bar.High + bar.Low + bar.Close) / 3;

                case Sources.WeightedClose:
                    return (bar.High + bar.Low + bar.Close + bar.Close) / 4;

                // Reached only when an int outside the seven Sources members has been cast to
                // Sources.
                default:
                    throw new NotSupportedException("Unsupported price source type: " + Source);
            }
        }
    }

    /// <summary>
    /// Inherited = true means a class derived from SimpleMovingAverage carries the same indicator
    /// settings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class IndicatorAttribute : Attribute
    {
        public Int32 Version = 1;
        public string Name;
        public Boolean SeparateChart;
        public string Levels;
        /// <summary>
        /// Double.MinValue and Double.MaxValue are what the two bounds hold when an indicator sets
        /// neither.
        /// </summary>
        public Double FixedMinimum = Double.MinValue;
        public Double FixedMaximum = Double.MaxValue;
        public string Timeframes;
        public Boolean Volumes;
    }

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
        /// Nested in Indicator, so derived indicators can write [Input] without qualifying it;
        /// MinValue and MaxValue default to the full double range.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class InputAttribute : Attribute
        {
            public string Name;
            public double MinValue = Double.MinValue;
            public double MaxValue = Double.MaxValue;
        }

        public enum OutputTypes
        {
            Line = 0,
            Curve = 1,
            Bars = 2
        }

        public enum LineStyles
        {
            Solid = 0,
            Dot = 1,
            Dash = 2,
            DashDot = 3
        }
        
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
        public class OutputAttribute : Attribute
        {
            public string Name;
            public OutputTypes Type;
            public LineStyles Style;
            /// <summary>
            /// Color is a hex string such as "#FF0000"; it and Thickness 1 apply when an Output
            /// attribute leaves them unset.
            /// </summary>
            public string Color = "#FF0000";
            public Int32 Thickness = 1;
        }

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
