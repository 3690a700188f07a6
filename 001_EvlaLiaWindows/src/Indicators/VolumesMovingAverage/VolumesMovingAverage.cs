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
}
