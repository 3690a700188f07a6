/*
 * Marks fractals: a bar whose High is strictly above the two bars on each side gets a "Buy" icon
 * above it. A bar whose Low is strictly below its two neighbours on each side gets a "Sell" icon
 * below it. All icons are returned as a single image primitive.
 */
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Primitives;
using System.Collections.Generic;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Fractals")]
    public class Indicator_Fractals : Indicator
    {
        /// <summary>
        /// No warm-up is needed. Too few bars simply give no markers.
        /// </summary>
        public override int MinBarCount => 0;

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var images = new List<Primitive_Image>();
            // Each test needs two bars on each side, so the first two and last two bars are never
            // marked. With fewer than five bars, the single primitive is still returned, holding
            // an empty list.
            for (var barIndex = 2; barIndex < (bars.Length - 2); barIndex++)
            {
                // Strict comparisons: a High equal to any neighbour's gets no marker. One bar can
                // get both a high and a low marker.
                if (bars[barIndex].High > bars[barIndex - 2].High && bars[barIndex].High > bars[barIndex - 1].High &&
                    bars[barIndex].High > bars[barIndex + 1].High && bars[barIndex].High > bars[barIndex + 2].High)
                    images.Add(new Primitive_Image(chart, bars[barIndex].DateTime,
                        bars[barIndex].High + 20.0/chart.ValueAspectRatio, Program.Icons["Buy"]));
                if (bars[barIndex].Low < bars[barIndex - 2].Low && bars[barIndex].Low < bars[barIndex - 1].Low &&
                    bars[barIndex].Low < bars[barIndex + 1].Low && bars[barIndex].Low < bars[barIndex + 2].Low)
                    images.Add(new Primitive_Image(chart, bars[barIndex].DateTime,
                        bars[barIndex].Low - 20.0/chart.ValueAspectRatio, Program.Icons["Sell"]));
            }
            yield return new Primitive_Images(chart, images);
        }

        public override string ToString()
        {
            return "Fractals";
        }
    }
}
