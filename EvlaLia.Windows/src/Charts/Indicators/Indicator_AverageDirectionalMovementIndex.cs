/*
 * Computes the average directional movement index together with its +DI and −DI lines and draws
 * all three as curves. Primitives passes each bar to a private DirectionalIndex helper, which
 * smooths up-moves, down-moves and true range. From the helper's +DI and −DI it forms a normalized
 * spread, feeds it into a smoothed average and scales the output by 100 for the ADX line. Bars
 * before Period, and bars where the helper cannot divide, are set to NA on all three lines. The
 * curves are yielded in the order ADX, +DI, −DI.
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
    [Indicator("Average Directional Movement Index")]
    public class Indicator_AverageDirectionalMovementIndex : Indicator
    {
        [IntProperty("Period", "Period", true, MinValue = 2)]
        public int Period = 14;

        [EnumProperty("Source", "Source")]
        public Sources Source;

        [ColorProperty("Color", "Color")]
        public Color Color = Color.LightSeaGreen;

        [EnumProperty("Style", "Style")]
        public LineStyles Style;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 1;

        [ColorProperty("PlusColor", "+DI Color")]
        public Color PlusColor = Color.YellowGreen;

        [EnumProperty("PlusStyle", "+DI Style")]
        public LineStyles PlusStyle = LineStyles.Dash;

        [IntProperty("PlusThickness", "+DI Thickness", true, MinValue = 1)]
        public int PlusThickness = 1;

        [ColorProperty("MinusColor", "-DI Color")]
        public Color MinusColor = Color.Wheat;

        [EnumProperty("MinusStyle", "-DI Style")]
        public LineStyles MinusStyle = LineStyles.Dash;

        [IntProperty("MinusThickness", "-DI Thickness", true, MinValue = 1)]
        public int MinusThickness = 1;

        /// <summary>
        /// MinBarCount equals Period, which matches the number of leading bars forced to NA in
        /// Primitives.
        /// </summary>
        public override int MinBarCount
        {
            get { return Period; }
        }

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            Bar[] bars = chart.MultiChart.Bars;
            DateTime[] allDateTimes = bars.Select(x => x.DateTime).ToArray();
            var adxValues = new double[allDateTimes.Length];
            var plusValues = new double[allDateTimes.Length];
            var minusValues = new double[allDateTimes.Length];
            var di = new DirectionalIndex(Period);
            // The ADX average is fed only on bars that give valid DI values, so skipped bars do
            // not count toward its period.
            var adx = new MovingAverage(Period, MovingAverage.Methods.Smoothed);

            // The helper receives every bar, including the NA ones, so its averages are already
            // filled when output starts. With Period 14, bars 0 through 13 are NA. Bar 0 only
            // seeds the helper's previous bar.
            for (var barNumber = 0; barNumber < bars.Length; barNumber++)
            {
                // get latest value
                di.Add(bars[barNumber]);

                // no data yet or div by 0
                if (barNumber < Period)
                {
                    plusValues[barNumber] = NA;
                    minusValues[barNumber] = NA;
                    adxValues[barNumber] = NA;
                }
                else
                {
                    var p = di.PositiveDI;
                    var m = di.NegativeDI;
                    // A zero sum or a zero average true range gives NA on all three lines and
                    // leaves the ADX average unfed for this bar.
                    if (p != double.MinValue && m != double.MinValue && p + m != 0d)
                    {
                        plusValues[barNumber] = p;
                        minusValues[barNumber] = m;
                        // Example: +DI 30 and −DI 10 give |30 − 10| / 40 = 0.5 fed to the average.
                        // The output is then multiplied by 100, so a steady 0.5 would plot as 50.
                        adx.Add(Math.Abs(p - m) / (p + m));
                        adxValues[barNumber] = 100 * adx.Output;
                    }
                    else
                    {
                        plusValues[barNumber] = NA;
                        minusValues[barNumber] = NA;
                        adxValues[barNumber] = NA;
                    }
                }
            }

            yield return new Primitive_Curve(chart,
                gdi.Pen(Color, Thickness, Style),
                ToPoints(allDateTimes, adxValues));

            yield return new Primitive_Curve(chart,
                gdi.Pen(PlusColor, PlusThickness, PlusStyle),
                ToPoints(allDateTimes, plusValues));

            yield return new Primitive_Curve(chart,
                gdi.Pen(MinusColor, MinusThickness, MinusStyle),
                ToPoints(allDateTimes, minusValues));
        }

        // helper class that calculates the +DI and -DI values in one step to ease the calculation
        // for ADX
        private class DirectionalIndex
        {
            private readonly MovingAverage PositiveMovingAverage;
            private readonly MovingAverage NegativeMovingAverage;
            private readonly MovingAverage AverageTrueRange;
            /// <summary>
            /// PrevBar holds the last bar passed to Add and is null until the first call, which
            /// only stores it and adds nothing to the averages.
            /// </summary>
            private Bar PrevBar;

            public DirectionalIndex(int period)
            {
                // Directional moves use smoothed averages while true range uses a simple average,
                // so the numerator and denominator of each DI are averaged differently.
                this.PositiveMovingAverage = new MovingAverage(period, MovingAverage.Methods.Smoothed);
                this.NegativeMovingAverage = new MovingAverage(period, MovingAverage.Methods.Smoothed);
                this.AverageTrueRange = new MovingAverage(period, MovingAverage.Methods.Simple);
            }

            public void Add(Bar bar)
            {
                if (PrevBar != null)
                {
                    var up = bar.High - PrevBar.High;
                    var dw = PrevBar.Low - bar.Low;
                    // Only the larger of the up-move and the down-move counts, and only if it is
                    // positive; the other side gets zero. Example: high up 2 and low down 1 add 2
                    // to the positive side and 0 to the negative. Equal moves add 0 to both.
                    PositiveMovingAverage.Add(up > 0 && up > dw ? up : 0);
                    NegativeMovingAverage.Add(dw > 0 && dw > up ? dw : 0);
                    var atr1 = bar.High - bar.Low;
                    var atr2 = Math.Abs(PrevBar.Close - bar.High);
                    var atr3 = Math.Abs(PrevBar.Close - bar.Low);
                    // True range is the widest of the bar's own range and the gaps from the
                    // previous close to this high and to this low. Example: previous close 10,
                    // high 12, low 11 give 1, 2 and 1, so 2.
                    var atr = Math.Max(Math.Max(atr1, atr2), atr3);
                    AverageTrueRange.Add(atr);
                }
                PrevBar = bar;
            }

            public double PositiveDI
            {
                get
                {
                    // double.MinValue marks a zero average true range; the caller checks for it
                    // before using either DI.
                    if (AverageTrueRange.Output == 0)
                        return double.MinValue;

                    return 100d * PositiveMovingAverage.Output / AverageTrueRange.Output;
                }
            }

            public double NegativeDI
            {
                get
                {
                    if (AverageTrueRange.Output == 0)
                        return double.MinValue;

                    return 100d * NegativeMovingAverage.Output / AverageTrueRange.Output;
                }
            }
        }

        public override string ToString()
        {
            return Format.R("Average Directional Movement Index ({0})", Format.ToInvariantString(Period));
        }
    }
}
