/*
 * Plots the simple moving average of true range as one line. For each bar after the first,
 * Primitives measures distances against the previous bar's close and takes the largest of the
 * three. It feeds that value into a MovingAverage of Period length and stores the average's output
 * for the bar.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Average True Range")]
    public class Indicator_AverageTrueRange : Indicator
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
            Bar[] bars = chart.MultiChart.Bars;
            DateTime[] allDateTimes = bars.Select(x => x.DateTime).ToArray();
            var allValues = new double[allDateTimes.Length];
            var ma = new MovingAverage(Period, MovingAverage.Methods.Simple);
            // Bar 0 has no previous close, so it gets NA and the loop starts at bar 1.
            allValues[0] = NA;
            for (var barNumber = 1; barNumber < bars.Length; barNumber++)
            {
                var atr1 = bars[barNumber].High - bars[barNumber].Low;
                var atr2 = Math.Abs(bars[barNumber - 1].Close - bars[barNumber].High);
                var atr3 = Math.Abs(bars[barNumber - 1].Close - bars[barNumber].Low);
                // Example: previous close 10, high 12, low 11 give 1, 2 and 1, so 2 goes into the
                // average. The two gap terms catch a move past the previous close that the bar's
                // own range would miss.
                var atr = Math.Max(Math.Max(atr1, atr2), atr3);
                ma.Add(atr);
                allValues[barNumber] = ma.Output;
            }

            yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(allDateTimes, allValues));
        }

        public override string ToString()
        {
            return Format.R("Average True Range ({0})", Format.ToInvariantString(Period));
        }
    }
}
