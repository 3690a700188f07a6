/*
 * Plots a money flow index line from typical price and volume over Period bars. Each bar's typical
 * price times its volume goes into a positive or a negative simple moving average, depending on
 * whether the price rose from the previous bar. The ratio of the two outputs is then mapped onto a
 * 0 to 100 scale. Missing volumes are filled from the ticker's volume calculator and written back
 * into the bars.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using EvlaLia.Analysis.Calculators;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Money Flow Index")]
    public class Indicator_MoneyFlowIndex : Indicator
    {
        [IntProperty("Period", "Period", true, MinValue = 2)]
        public int Period = 14;

        [ColorProperty("Color", "Color")]
        public Color Color = Color.DodgerBlue;

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 1;

        public override int MinBarCount
        {
            get { return Period; }
        }

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {

            var bars = chart.MultiChart.Bars;
            var allDates = bars.Select(x => x.DateTime).ToArray();
            var allValues = new double[allDates.Length];
            allValues[0] = NA;
            // prevPrice starts at zero, so bar 1 goes to the positive side whenever its typical
            // price is above zero.
            var prevPrice = 0d;
            var positive = new MovingAverage(Period, MovingAverage.Methods.Simple);
            var negative = new MovingAverage(Period, MovingAverage.Methods.Simple);
            var volumeCalculator = chart.MultiChart.Ticker.GetVolumeCalculator(chart.Timeframe);
            for (var barNumber = 1; barNumber < bars.Length; barNumber++)
            {
                var bar = bars[barNumber];
                if (bar.Volume == 0) bar.Volume = volumeCalculator[bar.DateTime];
                var price = GetPriceFromSource(bar, Sources.TypicalPrice);
                var rawMoneyFlow = price * bar.Volume;
                // Only a strict rise goes to the positive average. An unchanged or lower price
                // counts as negative flow.
                if (price > prevPrice) positive.Add(rawMoneyFlow);
                else negative.Add(rawMoneyFlow);
                // A zero negative output gives NA instead of a division, and the index is NA
                // whenever the ratio is. Example: positive 300 and negative 100 give a ratio of 3
                // and an index of 100 − 100 / 4 = 75.
                var moneyFlowRatio = negative.Output != 0 ? positive.Output / negative.Output : NA;
                var moneyFlowIndex = moneyFlowRatio != NA ? 100 - 100 / (1 + moneyFlowRatio) : NA;
                // Values appear only once the bar number exceeds Period. With Period 14, bars 1
                // through 14 stay NA and bar 15 is the first plotted.
                allValues[barNumber] = barNumber > Period ? moneyFlowIndex : NA;
                prevPrice = price;
            }
            yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(allDates, allValues));
        }

        public override string ToString()
        {
            return Format.R("Money Flow Index ({0})", Format.ToInvariantString(Period));
        }
    }
}
