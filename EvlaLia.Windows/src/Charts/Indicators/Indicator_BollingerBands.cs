/*
 * Draws Bollinger Bands as three curves: a simple moving average of the chosen price source, plus
 * upper and lower bands at Deviations standard deviations from it. All three curves are shifted by
 * Shift bars.
 */
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Primitives;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Bollinger Bands")]
    public class Indicator_BollingerBands : Indicator
    {
        [IntProperty("Period", "Period", true, MinValue = 2)]
        public int Period = 20;

        [DoubleProperty("Deviations", "Deviations")]
        public double Deviations = 2;

        [ColorProperty("Color", "Color")]
        public Color Color = Color.Red;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 1;

        [IntProperty("Shift", "Shift", true)]
        public int Shift;

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        [EnumProperty("Source", "Source")]
        public ChartObject.Sources Source;

        /// <summary>
        /// A band needs a full Period window of prices before it means anything.
        /// </summary>
        public override int MinBarCount => Period;

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var dateTimes = bars.Select(x => x.DateTime).ToArray();
            var average = new MovingAverage(Period, MovingAverage.Methods.Simple);
            var upperValues = new double[bars.Length];
            var middleValues = new double[bars.Length];
            var lowerValues = new double[bars.Length];
            var deviation = new StandardDeviation(Period, MovingAverage.Methods.Simple);
            // Each bar's price goes into both calculators, so their windows stay aligned bar for
            // bar.
            for (int i = 0; i < bars.Length; i++)
            {
                var bar = bars[i];
                average.Add(GetPriceFromSource(bar, Source));
                deviation.Add(GetPriceFromSource(bar, Source));
                var middleB = average.Output;
                var valueD = deviation.Output;
                // Strictly greater: indexes 0 through Period are NA. With Period 20, the first
                // plotted bar is index 21.
                if (i > Period)
                {
                    // Example: average 1.2000, deviation 0.0050 and Deviations 2 give an upper
                    // band of 1.2100 and a lower band of 1.1900.
                    upperValues[i] = middleB + valueD * Deviations;
                    middleValues[i] = middleB;
                    lowerValues[i] = middleB - valueD * Deviations;
                }
                else
                {
                    upperValues[i] = NA;
                    middleValues[i] = NA;
                    lowerValues[i] = NA;
                }
            }
            // All three curves use the same color, thickness and style. Shift moves them together.
            yield return
                new Primitive_Curve(chart, gdi.Pen(Color, Thickness, Style),
                    ShiftPoints(chart.MultiChart, dateTimes, upperValues, Shift));
            yield return
                new Primitive_Curve(chart, gdi.Pen(Color, Thickness, Style),
                    ShiftPoints(chart.MultiChart, dateTimes, middleValues, Shift));
            yield return
                new Primitive_Curve(chart, gdi.Pen(Color, Thickness, Style),
                    ShiftPoints(chart.MultiChart, dateTimes, lowerValues, Shift));
        }

        public override string ToString()
        {
            // The label shows only Period, not Deviations or Source.
            return Format.R("Bollinger Bands ({0})", Format.ToInvariantString(Period));
        }
    }
}
