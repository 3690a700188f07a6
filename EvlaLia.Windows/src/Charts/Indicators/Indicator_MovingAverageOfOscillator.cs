/*
 * Draws a MACD histogram as bars. Each bar's height is the fast exponential moving average of the
 * source price minus the slow one, less a simple moving average of that difference. One pass
 * updates all three averages for each bar. The signal average is fed from the fast and slow
 * outputs of the same bar.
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
    [Indicator("Moving Average of Oscillator")]
    public class Indicator_MovingAverageOfOscillator : Indicator
    {
        [IntProperty("FastEMA", "FastEMA", true, MinValue = 2)]
        public int FastEMA = 12;

        [IntProperty("SlowEMA", "SlowEMA", true, MinValue = 2)]
        public int SlowEMA = 26;

        [IntProperty("MACDSMA", "MACD SMA", true, MinValue = 2)]
        public int MACDSMA = 9;

        [EnumProperty("Source", "Source")]
        public Sources Source;

        [ColorProperty("Color", "Color")]
        public Color Color = Color.Silver;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 2;

        public override int MinBarCount
        {
            // MinBarCount is the largest of the three periods; with the defaults 12, 26 and 9 it
            // is 26.
            get { return Math.Max(FastEMA, Math.Max(SlowEMA, MACDSMA)); }
        }

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var allDates = bars.Select(x => x.DateTime).ToArray();
            var macdHistogram = new double[allDates.Length];
            var fast = new MovingAverage(FastEMA, MovingAverage.Methods.Exponential);
            var slow = new MovingAverage(SlowEMA, MovingAverage.Methods.Exponential);
            var signal = new MovingAverage(MACDSMA, MovingAverage.Methods.Simple);
            for (var barNumber = 0; barNumber < bars.Length; barNumber++)
            {
                var price = GetPriceFromSource(bars[barNumber], Source);
                fast.Add(price);
                slow.Add(price);
                var delta = fast.Output - slow.Output;
                // The signal is fed only after both exponential averages are updated, so it
                // averages this bar's delta and not the previous one.
                signal.Add(delta);
                // Example: fast 10.5 and slow 10.2 give a delta of 0.3. With a signal output of
                // 0.1, the bar height is 0.2.
                macdHistogram[barNumber] = delta - signal.Output;
            }
            yield return new Primitive_Bars(chart, gdi.Pen(Color, Thickness, LineStyles.Solid), ToPoints(allDates, macdHistogram));
        }

        public override string ToString()
        {
            return "Moving Average of Oscillator";
        }
    }
}
