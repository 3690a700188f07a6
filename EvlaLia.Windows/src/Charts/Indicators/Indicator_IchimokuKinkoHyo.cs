/*
 * Draws Ichimoku Kinko Hyo. One pass over the bars computes Tenkan-sen, Kijun-sen, both Senkou
 * spans and the closes used for the Chikou span. Before anything is drawn, the Kumo spans and the
 * Chikou closes are shifted and turned into screen points. Fill polygons for the cloud are yielded
 * first, then the line primitives. DrawPrimitives draws in that order, so the lines land on top of
 * the fills. The Hide flags drop whole parts of the output.
 */
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Reflection;
using EvlaLia.Windows.Charts.Data;
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Ichimoko Kinko Hyo")]
    public class Indicator_IchimokuKinkoHyo : Indicator
    {
        [IntProperty("TenkanSen", "Tenkan-sen", true, MinValue = 2)]
        public int TenkanSen = 9;

        [IntProperty("KijunSen", "Kijun-sen", true, MinValue = 2)]
        public int KijunSen = 26;

        [IntProperty("SenkouSpanB", "Senkou Span B", true, MinValue = 2)]
        public int SenkouSpanB = 52;

        [ColorProperty("TenkanSanColor", "Tenkan-sen Color")]
        public Color TenkanSanColor = Color.Red;

        [IntProperty("TenkanSanThickness", "Tenkan-sen Thickness", true, MinValue = 1)]
        public int TenkanSanThickness = 1;

        [ColorProperty("KijunSenColor", "Kijun-sen Color")]
        public Color KijunSenColor = Color.Blue;

        [IntProperty("KijunSenThickness", "Kijun-sen Thickness", true, MinValue = 1)]
        public int KijunSenThickness = 1;

        [ColorProperty("ChikouSpanColor", "Chikou Span Color")]
        public Color ChikouSpanColor = Color.Lime;

        [IntProperty("ChikouSpanThickness", "Chikou Span Thickness", true, MinValue = 1)]
        public int ChikouSpanThickness = 1;

        [ColorProperty("UpKumoColor", "Up Kumo Color")]
        public Color UpKumoColor = Color.SandyBrown;

        [ColorProperty("UpKumoFillColor", "Up Kumo Fill Color")]
        public Color UpKumoFillColor = Color.SandyBrown;

        [IntProperty("UpKumoThickness", "Up Kumo Thickness", true, MinValue = 1)]
        public int UpKumoThickness = 1;

        [ColorProperty("DownKumoColor", "Down Kumo Color")]
        public Color DownKumoColor = Color.Thistle;

        [ColorProperty("DownKumoFillColor", "Down Kumo Fill Color")]
        public Color DownKumoFillColor = Color.Thistle;

        [IntProperty("DownKumoThickness", "Down Kumo Thickness", true, MinValue = 1)]
        public int DownKumoThickness = 1;

        [EnumProperty("TenkanSanStyle", "Tenkan-sen Style")]
        public LineStyles TenkanSanStyle;

        [EnumProperty("KijunSenStyle", "Kijun-sen Style")]
        public LineStyles KijunSenStyle;

        [EnumProperty("ChikouSpanStyle", "Chikou Span Style")]
        public LineStyles ChikouSpanStyle;

        [EnumProperty("UpKumoStyle", "Up Kumo Style")]
        public LineStyles UpKumoStyle;

        [EnumProperty("DownKumoStyle", "Down Kumo Style")]
        public LineStyles DownKumoStyle;

        [IntProperty("TenkanSenShift", "Tenkan-sen Shift", true)]
        public int TenkanSenShift;

        [IntProperty("KijunSenShift", "Kijun-sen Shift", true)]
        public int KijunSenShift;

        [IntProperty("KumoShift", "Kumo Shift", true)]
        public int KumoShift;

        [IntProperty("ChikouSpanShift", "Chikou Span Shift", true)]
        public int ChikouSpanShift;

        [BoolProperty("HideKumo", "Hide Kumo")]
        public bool HideKumo;

        [BoolProperty("HideTenkanSen", "Hide Tenkan-sen")]
        public bool HideTenkanSen;

        [BoolProperty("HideKijunSen", "Hide Kijun-sen")]
        public bool HideKijunSen;

        [BoolProperty("HideChikouSpan", "Hide Chikou-span")]
        public bool HideChikouSpan;

        /// <summary>
        /// The longest window rules. With the defaults 9, 26 and 52, this is 52.
        /// </summary>
        public override int MinBarCount => Math.Max(TenkanSen, Math.Max(KijunSen, SenkouSpanB));

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var bars = chart.MultiChart.Bars;
            var dateTimes = bars.Select(x => x.DateTime).ToArray();
            var tenkanSenValues = new double[dateTimes.Length];
            var kijunSenValues = new double[dateTimes.Length];
            var closeValues = new double[dateTimes.Length];
            var senkouSpanAValues = new double[dateTimes.Length];
            var senkouSpanBValues = new double[dateTimes.Length];
            // A separate low tracker and high tracker for each of the three periods. Each pair is
            // fed the same bars, in the same order.
            var tenkanLow = new MovingMinMax(TenkanSen);
            var tenkanHigh = new MovingMinMax(TenkanSen);
            var kijunLow = new MovingMinMax(KijunSen);
            var kijunHigh = new MovingMinMax(KijunSen);
            var spanBLow = new MovingMinMax(SenkouSpanB);
            var spanBHigh = new MovingMinMax(SenkouSpanB);
            // Each value is the midpoint between the window's highest High and lowest Low.
            // Example: a max of 1.30 and a min of 1.20 give 1.25.
            for (var x = 0; x < bars.Length; x++)
            {
                var bar = bars[x];
                tenkanLow.Add(bar.Low);
                tenkanHigh.Add(bar.High);
                var tenkanSen = (tenkanHigh.Max + tenkanLow.Min) / 2;
                tenkanSenValues[x] = tenkanSen;
                kijunLow.Add(bar.Low);
                kijunHigh.Add(bar.High);
                var kijunSen = (kijunHigh.Max + kijunLow.Min) / 2;
                kijunSenValues[x] = kijunSen;
                var value3 = bar.Close;
                closeValues[x] = value3;
                // Senkou Span A is the mean of this bar's Tenkan-sen and Kijun-sen. It is not
                // windowed itself.
                var value4 = (tenkanSen + kijunSen) / 2;
                senkouSpanAValues[x] = value4;
                spanBLow.Add(bar.Low);
                spanBHigh.Add(bar.High);
                var value5 = (spanBHigh.Max + spanBLow.Min) / 2;
                senkouSpanBValues[x] = value5;
            }
            // Closes are moved back by KijunSen bars, adjusted by ChikouSpanShift. With 26 and 0,
            // the shift is -26.
            var chikouSpanPoints = chart.ToScreenPoints(ShiftPoints(chart.MultiChart, dateTimes, closeValues,
                -KijunSen + ChikouSpanShift)).ToArray();
            // Both cloud spans are moved forward by the same KijunSen + KumoShift bars. They are
            // then converted to screen points, so the fill code below works in pixels.
            var upKumoPoints =
                chart.ToScreenPoints(ShiftPoints(chart.MultiChart, dateTimes, senkouSpanAValues, KijunSen + KumoShift))
                    .ToArray();
            var downKumoPoints =
                chart.ToScreenPoints(ShiftPoints(chart.MultiChart, dateTimes, senkouSpanBValues, KijunSen + KumoShift))
                    .ToArray();
            if (!this.HideKumo)
            {
                // Each step fills the area between consecutive points of the two spans. The code
                // indexes both arrays with the same i, up to upKumoPoints.Length - 1.
                for (var i = 0; i < upKumoPoints.Length - 1; i++)
                {
                    // If span A's screen Y is at or above span B's at both ends, the quadrilateral
                    // gets UpKumoFillColor. Equal Y at both ends also falls here.
                    if (upKumoPoints[i].Y >= downKumoPoints[i].Y && upKumoPoints[i + 1].Y >= downKumoPoints[i + 1].Y)
                    {
                        var polyPoints = new[]
                        {
                            upKumoPoints[i],
                            downKumoPoints[i],
                            downKumoPoints[i + 1],
                            upKumoPoints[i + 1]
                        };
                        yield return new Primitive_Polygon(chart, this.UpKumoFillColor, polyPoints) {Clipped = true};
                    }
                    else if (upKumoPoints[i].Y <= downKumoPoints[i].Y && upKumoPoints[i + 1].Y <= downKumoPoints[i + 1].Y
                    )
                    {
                        var polyPoints = new[]
                        {
                            upKumoPoints[i],
                            downKumoPoints[i],
                            downKumoPoints[i + 1],
                            upKumoPoints[i + 1]
                        };
                        yield return new Primitive_Polygon(chart, this.DownKumoFillColor, polyPoints) {Clipped = true};
                    }
                    else
                    {
                        // The spans cross inside this step. The crossing point comes from
                        // intersecting the lines through the two segments, and the step is split
                        // into two triangles that meet there.
                        var x1 = upKumoPoints[i].X;
                        var y1 = upKumoPoints[i].Y;
                        var x2 = downKumoPoints[i].X;
                        var y2 = downKumoPoints[i].Y;
                        var x3 = upKumoPoints[i + 1].X;
                        var y3 = upKumoPoints[i + 1].Y;
                        var x4 = downKumoPoints[i + 1].X;
                        var y4 = downKumoPoints[i + 1].Y;
                        var line1 = new Line {Point1 = new PointF(x1, y1), Point2 = new PointF(x3, y3)};
                        var line2 = new Line {Point1 = new PointF(x2, y2), Point2 = new PointF(x4, y4)};
                        var intersection = line1.Intersect(line2);
                        if (intersection.X < x1)
                        {
                            intersection = line1.Intersect(line2);
                        }
                        // The left triangle is colored by the ordering at the left end: when span
                        // A's Y is smaller, it gets DownKumoFillColor. The right triangle gets the
                        // other color. The crossing point is truncated to whole pixels.
                        yield return new Primitive_Polygon(chart, y1 < y2 ? this.DownKumoFillColor : this.UpKumoFillColor,
                            new[]
                            {
                                new Point(x1, y1),
                                new Point(x2, y2),
                                new Point((int) intersection.X, (int) intersection.Y)
                            }) {Clipped = true};
                        yield return new Primitive_Polygon(chart, y1 < y2 ? this.UpKumoFillColor : this.DownKumoFillColor,
                            new[]
                            {
                                new Point(x3, y3),
                                new Point(x4, y4),
                                new Point((int) intersection.X, (int) intersection.Y)
                            }) {Clipped = true};
                    }
                }
            }
            // Every line primitive becomes fully transparent (100) when BarWidth is 1, and opaque
            // (0) otherwise.
            if (!this.HideTenkanSen)
            {
                // Tenkan-sen and Kijun-sen are passed as shifted chart-value points. The Chikou
                // span and Kumo outlines reuse the screen-point arrays computed above.
                yield return
                    new Primitive_Lines(chart, gdi.Pen(this.TenkanSanColor, this.TenkanSanThickness, this.TenkanSanStyle),
                        ShiftPoints(chart.MultiChart, dateTimes, tenkanSenValues, TenkanSenShift))
                    {Clipped = true, Transparency = (chart.Settings.BarWidth == 1 ? 100 : 0)};
            }
            if (!this.HideKijunSen)
            {
                yield return
                    new Primitive_Lines(chart, gdi.Pen(this.KijunSenColor, this.KijunSenThickness, this.KijunSenStyle),
                        ShiftPoints(chart.MultiChart, dateTimes, kijunSenValues, KijunSenShift))
                    {Clipped = true, Transparency = (chart.Settings.BarWidth == 1 ? 100 : 0)};
            }

            if (!this.HideChikouSpan)
            {
                yield return
                    new Primitive_Lines(chart,
                        gdi.Pen(this.ChikouSpanColor, this.ChikouSpanThickness, this.ChikouSpanStyle), chikouSpanPoints)
                    {Clipped = true, Transparency = (chart.Settings.BarWidth == 1 ? 100 : 0)};
            }
            // The Kumo outlines are drawn over the fills, because they are yielded after the
            // polygons.
            if (!this.HideKumo)
                yield return
                    new Primitive_Lines(chart, gdi.Pen(this.UpKumoColor, this.UpKumoThickness, this.UpKumoStyle),
                        upKumoPoints)
                    {Clipped = true, Transparency = (chart.Settings.BarWidth == 1 ? 100 : 0)};
            if (!this.HideKumo)
                yield return
                    new Primitive_Lines(chart, gdi.Pen(this.DownKumoColor, this.DownKumoThickness, this.DownKumoStyle),
                        downKumoPoints)
                    {Clipped = true, Transparency = (chart.Settings.BarWidth == 1 ? 100 : 0)};
        }

        public override string ToString()
        {
            return "Ichimoko Kinko Hyo";
        }
    }
}
