/*
 * Draws a running accumulation/distribution total as one line. Each bar adds its close position
 * within its high-low range, weighted by volume, to the sum of all earlier bars. Primitives walks
 * the bars once and fills any missing volume from the ticker's volume calculator. It then yields a
 * single Primitive_Lines built from the bar dates and the running totals.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Accumulation/Distribution")]
    public class Indicator_AccumulationDistribution : Indicator
    {
        [ColorProperty("Color", "Color")]
        public Color Color = Color.LightSeaGreen;

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 1;

        public override int MinBarCount 
        { 
            get { return 0; } 
        }

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var allDates = bars.Select(x => x.DateTime).ToArray();
            var allValues = new double[allDates.Length];
            var value = 0d;
            var volumeCalculator = chart.MultiChart.Ticker.GetVolumeCalculator(chart.Timeframe);
            // The loop starts at bar 1, so allValues[0] keeps its default zero and bar 0 never
            // adds to the total.
            for (var barNumber = 1; barNumber < bars.Length; barNumber++)
            {
                var bar = bars[barNumber];
                // A zero volume is replaced by the calculator's value for the bar's time, and that
                // value is written back into the bar object itself.
                if (bar.Volume == 0) bar.Volume = volumeCalculator[bar.DateTime];
                var chartRange = bar.High - bar.Low;
                // Example: high 12, low 8, close 11 and volume 100 give (3 − 1) × 100 / 4 = 50
                // added to the total. A zero range adds nothing instead of dividing by zero.
                value += chartRange == 0 ? 0 : (bar.Close - bar.Low - (bar.High - bar.Close)) * bar.Volume / chartRange;
                allValues[barNumber] = value;
            }
            yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(allDates, allValues));
        }

        public override string ToString()
        {
            return "Accumulation/Distribution";
        }
    }
}
