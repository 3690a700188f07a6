/*
 * Plots each bar's high minus an exponential moving average of the chosen price source, drawn as a
 * bar series with a solid pen. One pass feeds the source price into the average and subtracts the
 * average's current output from the same bar's high. A positive value means the high sits above
 * the average.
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
    [Indicator("Bulls Power")]
    public class Indicator_BullsPower : Indicator
    {
        [IntProperty("Period", "Period", true, MinValue = 2)]
        public int Period = 13;

        [EnumProperty("Source", "Source")]
        public Sources Source;

        [ColorProperty("Color", "Color")]
        public Color Color = Color.Silver;

        /// <summary>
        /// The default thickness is 2. There is no style setting, because Primitives always uses a
        /// solid pen.
        /// </summary>
        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 2;

        public override int MinBarCount
        {
            get { return Period; }
        }

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var allDates = bars.Select(x => x.DateTime).ToArray();
            var allValues = new double[allDates.Length];
            var movingAverage = new MovingAverage(Period, MovingAverage.Methods.Exponential);
            for (var barNumber = 0; barNumber < bars.Length; barNumber++)
            {
                var v = bars[barNumber].High;
                // The bar's own price enters the average before the subtraction, so each value
                // compares the high with an average that already includes that bar. Example: a
                // high of 105 and an average of 100 give 5.
                movingAverage.Add(GetPriceFromSource(bars[barNumber], Source));
                allValues[barNumber] = v - movingAverage.Output;
            }
            yield return new Primitive_Bars(chart, gdi.Pen(Color, Thickness, LineStyles.Solid), ToPoints(allDates, allValues));
        }

        public override string ToString()
        {
            return Format.R("Bulls Power ({0})", Format.ToInvariantString(Period));
        }
    }
}
