/*
 * Plots three moving averages of one price source, each with its own period, shift, color, style
 * and thickness, all using the same averaging method. Primitives feeds every bar's price into the
 * jaws, teeth and lips averages in one pass and records each average's output per bar. It then
 * yields three Primitive_Curve objects whose points ShiftPoints offsets using the chart's
 * MultiChart. The curves are yielded in the order jaws, teeth, lips.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes.Bars;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Alligator")]
    public class Indicator_Alligator : Indicator
    {
        [IntProperty("JawsPeriod", "Jaws Period", true, MinValue = 2)]
        public int JawsPeriod = 13;

        [IntProperty("TeethPeriod", "Teeth Period", true, MinValue = 2)]
        public int TeethPeriod = 8;

        [IntProperty("LipsPeriod", "Lips Period", true, MinValue = 2)]
        public int LipsPeriod = 5;

        [EnumProperty("Method", "Method")]
        public MovingAverage.Methods Method = MovingAverage.Methods.Smoothed;

        /// <summary>
        /// Shift values go unchanged to ShiftPoints. Their attributes set no MinValue, unlike the
        /// periods.
        /// </summary>
        [IntProperty("JawsShift", "Jaws Shift", true)]
        public int JawsShift = 8;

        [IntProperty("TeethShift", "Teeth Shift", true)]
        public int TeethShift = 5;

        [IntProperty("LipsShift", "Lips Shift", true)]
        public int LipsShift = 3;

        [EnumProperty("Source", "Source")]
        public Sources Source = Sources.MedianPrice;

        [ColorProperty("JawsColor", "Jaws Color")]
        public Color JawsColor = Color.Blue;

        [ColorProperty("TeethColor", "Teeth Color")]
        public Color TeethColor = Color.Red;

        [ColorProperty("LipsColor", "Lips Color")]
        public Color LipsColor = Color.Lime;

        [EnumProperty("JawsStyle", "Jaws Style")]
        public LineStyles JawsStyle;

        [EnumProperty("TeethStyle", "Teeth Style")]
        public LineStyles TeethStyle;

        [EnumProperty("LipsStyle", "Lips Style")]
        public LineStyles LipsStyle;

        [IntProperty("JawsThickness", "Jaws Thickness", true, MinValue = 1)]
        public int JawsThickness = 1;

        [IntProperty("TeethThickness", "Teeth Thickness", true, MinValue = 1)]
        public int TeethThickness = 1;

        [IntProperty("LipsThickness", "Lips Thickness", true, MinValue = 1)]
        public int LipsThickness = 1;

        /// <summary>
        /// MinBarCount is the widest of the three periods; with the defaults 13, 8 and 5 it is 13.
        /// </summary>
        public override int MinBarCount
        {
            get
            {
                return Math.Max(JawsPeriod, Math.Max(TeethPeriod, LipsPeriod));
            }
        }

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            Bar[] bars = chart.MultiChart.Bars;
            DateTime[] allDateTimes = bars.Select(x => x.DateTime).ToArray();
            var jawsValues = new double[allDateTimes.Length];
            var teethValues = new double[allDateTimes.Length];
            var lipsValues = new double[allDateTimes.Length];

            var jaws = new MovingAverage(JawsPeriod, Method);
            var teeth = new MovingAverage(TeethPeriod, Method);
            var lips = new MovingAverage(LipsPeriod, Method);
            // All three averages receive the same price on each bar, so their outputs at a given
            // index differ only by period.
            for (var barNumber = 0; barNumber < bars.Length; barNumber++)
            {
                var price = GetPriceFromSource(bars[barNumber], Source);

                jaws.Add(price);
                teeth.Add(price);
                lips.Add(price);

                // Outputs are stored from bar 0 onward, including bars before an average has seen
                // a full period; what those early outputs hold depends on MovingAverage.
                jawsValues[barNumber] = jaws.Output;
                teethValues[barNumber] = teeth.Output;
                lipsValues[barNumber] = lips.Output;
            }

            // Shifting is applied only when points are built, so the stored arrays stay
            // index-aligned with allDateTimes.
            yield return new Primitive_Curve(chart,
                   gdi.Pen(JawsColor, JawsThickness, JawsStyle),
                   ShiftPoints(chart.MultiChart, allDateTimes, jawsValues, JawsShift));

            yield return new Primitive_Curve(chart,
                   gdi.Pen(TeethColor, TeethThickness, TeethStyle),
                   ShiftPoints(chart.MultiChart, allDateTimes, teethValues, TeethShift));

            yield return new Primitive_Curve(chart,
                   gdi.Pen(LipsColor, LipsThickness, LipsStyle),
                   ShiftPoints(chart.MultiChart, allDateTimes, lipsValues, LipsShift));
        }

        public override string ToString()
        {
            return "Alligator";
        }
    }
}
