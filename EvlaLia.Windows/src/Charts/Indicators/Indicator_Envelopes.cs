/*
 * Draws Envelopes: a simple moving average of the chosen price source, multiplied up and down by a
 * percentage. The result is two independently styled curves shifted by Shift bars.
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
    [Indicator("Envelopes")]
    public class Indicator_Envelopes : Indicator
    {
        [IntProperty("Period", "Period", true, MinValue = 2)]
        public int Period = 20;

        [DoubleProperty("Deviation", "Deviation, %")]
        public double Deviation = 0.1;

        [ColorProperty("UpperBandColor", "Upper Band Color")]
        public Color UpperBandColor = Color.Blue;
        
        [ColorProperty("LowerBandColor", "Lower Band Color")]
        public Color LowerBandColor = Color.Red;

        [IntProperty("UpperBandThickness", "Upper Band Thickness", true, MinValue = 1)]
        public int UpperBandThickness = 1;
        
        [IntProperty("LowerBandThickness", "Lower Band Thickness", true, MinValue = 1)]
        public int LowerBandThickness = 1;

        [IntProperty("Shift", "Shift", true)]
        public int Shift;

        [EnumProperty("UpperBandStyle", "Upper Band Style")]
        public LineStyles UpperBandStyle;

        [EnumProperty("LowerBandStyle", "Lower Band Style")]
        public LineStyles LowerBandStyle;

        [EnumProperty("Source", "Source")]
        public ChartObject.Sources Source;

        public override int MinBarCount => Period;

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var calculator = new MovingAverage(Period, MovingAverage.Methods.Simple);
            // Dates and prices are both read from this one array, so indexes match.
            var bars = chart.MultiChart.Bars.ToArray();
            var dateTimes = bars.Select(x => x.DateTime).ToArray();
            var upperValues = new double[bars.Length];
            var lowerValues = new double[bars.Length];
            // No bars are masked as NA. Early bars get whatever the calculator outputs before its
            // Period window fills.
            for (var i = 0; i < bars.Length; i++)
            {
                var bar = bars[i];
                calculator.Add(GetPriceFromSource(bar, Source));
                var value = calculator.Output;
                // Example: an average of 1.2500 with Deviation 0.1 gives a factor of 1.001, so the
                // upper band is 1.25125 and the lower band is 1.24875.
                upperValues[i] = value * (1 + Deviation / 100.0);
                lowerValues[i] = value * (1 - Deviation / 100.0);
            }
            // Each band has its own pen. Both use the same Shift.
            yield return new Primitive_Curve(chart, gdi.Pen(this.UpperBandColor, this.UpperBandThickness, this.UpperBandStyle),
                ShiftPoints(chart.MultiChart, dateTimes, upperValues, Shift));
            yield return new Primitive_Curve(chart, gdi.Pen(this.LowerBandColor, this.LowerBandThickness, this.LowerBandStyle),
                ShiftPoints(chart.MultiChart, dateTimes, lowerValues, Shift));
        }

        public override string ToString()
        {
            return Format.R("Envelopes ({0})", Format.ToInvariantString(Period));
        }
    }
}
