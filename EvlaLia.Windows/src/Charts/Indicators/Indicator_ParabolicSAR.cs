/*
 * Draws Parabolic SAR as a series of points. One forward pass over the bars tracks the trend
 * direction, the extreme price since the last reversal, and a step that grows with each bar in the
 * trend up to Maximum. Each SAR value depends on the previous one, so the whole series is
 * recomputed from the first bar on every call.
 */
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Parabolic SAR")]
    public class Indicator_ParabolicSAR : Indicator
    {
        [ColorProperty("Color", "Color")]
        public Color Color = Color.Lime;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 2;

        [DoubleProperty("Step", "Step")]
        public double Step = 0.02;

        [DoubleProperty("Maximum", "Maximum")]
        public double Maximum = 0.2;

        public override int MinBarCount => 0;

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var dateTimes = bars.Select(x => x.DateTime).ToArray();
            var sarPoints = new double[dateTimes.Length];
            // Bars since the last reversal. It scales Step, so the SAR speeds up the longer a
            // trend runs.
            int counter = 1;
            // The first bar has no SAR. The pass starts in an uptrend, seeded from bar 0's Low and
            // High. This needs at least one bar, which Draw ensures by returning early on an empty
            // series.
            sarPoints[0] = NA;
            bool trendUp = true;
            double previousPoint = bars[0].Low;
            // Not read before the first switch to a downtrend, which overwrites it with that bar's
            // Low.
            double min = 0;
            double max = bars[0].High;
            for (var i = 1; i < bars.Length; i++)
            {
                if (trendUp)
                {
                    // A Low below the current SAR flips the trend down. The SAR jumps to the
                    // highest High of the finished uptrend, and the step resets.
                    if (bars[i].Low < previousPoint)
                    {
                        trendUp = false;
                        counter = 1;
                        min = bars[i].Low;
                        sarPoints[i] = max;
                        previousPoint = sarPoints[i];
                        continue;
                    }
                    counter++;
                    max = Math.Max(max, bars[i].High);
                }
                else
                {
                    // Mirror case: a High above the SAR flips the trend up. The SAR jumps to the
                    // lowest Low of the finished downtrend.
                    if (bars[i].High > previousPoint)
                    {
                        trendUp = true;
                        counter = 1;
                        max = bars[i].High;
                        sarPoints[i] = min;
                        previousPoint = sarPoints[i];
                        continue;
                    }
                    counter++;
                    min = Math.Min(min, bars[i].Low);
                }
                // Example: with Step 0.02, a counter of 5 gives 0.10. A counter of 11 would give
                // 0.22, which is capped at the 0.2 Maximum.
                var step = Math.Min(counter * this.Step, this.Maximum);

                // The SAR moves a step fraction of the way toward this bar's High (or Low), not
                // toward the tracked max or min. Example in an uptrend: previous 1.00, High 1.10,
                // step 0.1 gives 1.01.
                var sar = trendUp ? previousPoint + step * (bars[i].High - previousPoint) : previousPoint - step*(previousPoint - bars[i].Low);
                sarPoints[i] = sar;
                previousPoint = sar;
            }
            // Each point uses the fixed Thickness and a solid style. The NA first value is passed
            // through with the others.
            yield
                return
                    new Primitive_Points(chart, gdi.Pen(this.Color, this.Thickness, LineStyles.Solid),
                        ToPoints(dateTimes, sarPoints));
        }

        public override string ToString()
        {
            return "Parabolic SAR";
        }
    }
}
