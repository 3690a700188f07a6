using System;

namespace Indicators.SimpleMovingAverage
{
    [Indicator(Name = "Simple Moving Average", SeparateChart = false)]
    public class SimpleMovingAverage : Indicator
    {
        /// <summary>
        /// Selects the price fed into the average. A new member needs a case in GetPrice, otherwise
        /// it throws NotSupportedException.
        /// </summary>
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

        [Input(Name = "Period", MinValue = 1)]
        public Int32 Period = 50;

        [Input(Name = "Source")]
        public Sources Source = Sources.Close;

        [Output(Name = "Moving Average", Type = OutputTypes.Curve, Color = "#FF0000", Thickness = 1, Style = LineStyles.Solid)]
        public Double[] MovingAverage;

        public void Calculate()
        {
            // Starts at Period because Calculate reads the Period bars before i. Entries below
            // Period are not written.
            for (Int32 i = Period; i < Bars.Length; i++)
            {
                MovingAverage[i] = Calculate(i);
            }
        }

        private Double Calculate(Int32 index)
        {
            var price = 0D;

            for (var i = 0; i < Period; i++)
            {
                // Sums bars index-Period to index-1, so the bar at index is not included. For
                // example, Period 2 at index 4 averages bars 2 and 3.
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

                case Sources.MedianPrice:
                    return (bar.High + bar.Low) / 2;

                case Sources.TypicalPrice:
                    return (bar.High + bar.Low + bar.Close) / 3;

                case Sources.WeightedClose:
                    // Close is counted twice. High 1.2, Low 1.0 and Close 1.1 give (1.2 + 1.0 +
                    // 2.2) / 4 = 1.1.
                    return (bar.High + bar.Low + bar.Close + bar.Close) / 4;

                default:
                    throw new NotSupportedException("Unsupported price source type: " + Source);
            }
        }
    }
}
