/*
 * Shows the bars of a point-and-figure timeframe, derived from the base timeframe, and draws each
 * bar as a column of boxes. Timeframe caches one Timeframe_POINTFIGURE per base timeframe, built
 * from BoxSize, ReversalAmount and Source. GetBars fetches and fills its bars the same way as the
 * line-break chart type. DrawBar converts the box size into price and pixel heights, then stacks
 * crosses for rising bars and ellipses for falling ones.
 */
using System.Runtime.CompilerServices;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Windows.Charts.Cache;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using global::System;
using global::System.Collections.Generic;
using global::System.Drawing;
using global::System.Linq;
using global::System.Runtime.CompilerServices;

namespace EvlaLia.Windows.Charts.Types
{
    [ChartType("Bars_PointAndFigure", "Point and Figure", 8)]
    public class ChartType_Bars_PointAndFigure : ChartType_Bars
    {
        [IntProperty("BoxSize", "Box Size, pps", true, MinValue = 1)]
        public int BoxSize = 30;

        [IntProperty("ReversalAmount", "Reversal Amount", true, MinValue = 1)]
        public int ReversalAmount = 3;

        [EnumProperty("Method", "Method")]
        public Timeframe_POINTFIGURE.PointAndFigureMethod Source;

        public override string Name => Format.R(EvlaLia.Extentions.Translate("Point and Figure {0}"), Format.ToInvariantString(BoxSize));

        /// <summary>
        /// Keyed only by the base timeframe, so BoxSize, ReversalAmount and Source are read once,
        /// when an entry is first made for that key.
        /// </summary>
        private readonly Dictionary<Timeframe, Timeframe> TimeframeCache = new Dictionary<Timeframe, Timeframe>();

        public override Timeframe Timeframe => EvlaLia.Extentions.GetValue(TimeframeCache, base.Timeframe, null) ?? (TimeframeCache[base.Timeframe] = Timeframe.Add(new Timeframe_POINTFIGURE(Timeframe.NextID, BoxSize, base.Timeframe, ReversalAmount, Source)));

        protected override IEnumerable<Bar> GetBars()
        {
            var timeframe = Timeframe;
            var cache = MultiChart.GetBarCache(Ticker, timeframe, this);
            var bars = new List<Bar>();

            foreach (var dateTime in cache.GetDateTimesTo(MultiChart.RightBarDateTime, SourceBarCount))
            {
                if (!cache.TryGetBar(dateTime, out var bar))
                {
                    cache.AddBars(Ticker.GetBarsTo(timeframe, dateTime).Take(200));

                    cache.TryGetBar(dateTime, out bar);
                }

                if (bar != null) bars.Add(bar);
            }

            var last = timeframe.GetLastBar(Ticker, MultiChart.DateTime, bars);

            // The first entry is replaced by the timeframe's bar as of MultiChart.DateTime. This
            // happens only when there are bars, that bar has a real date and the chart is not
            // scrolled back.
            if (bars.Count > 0 && last != null && last.DateTime != DateTime.MinValue && MultiChart.HorizontalScroll <= 0)
            {
                bars[0] = last;
            }

            return bars;
        }

        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            // The box height in pixels is the box size converted to price units with the ticker's
            // precision, multiplied by ValueAspectRatio and truncated toward zero.
            var boxHeight = (int)(Price.ToDouble(BoxSize, Chart.MultiChart.Ticker.Precision) * Chart.ValueAspectRatio);

            // A box shorter than one pixel is not drawn. With a finite ValueAspectRatio, a zero
            // price step also gives zero height and lands here, which keeps the loops below from
            // stepping by zero.
            if (boxHeight == 0)
            {
                return;
            }

            if (bar.Open < bar.Close)
            {
                // Boxes start at the lower price and continue while v is below the upper one, so a
                // partial last box is still drawn. For example, open 100, close 125 and a price
                // step of 10 give boxes at 100, 110 and 120.
                for (var v = bar.Open; v < bar.Close; v += Price.ToDouble(BoxSize, Chart.MultiChart.Ticker.Precision))
                {
                    // Each box covers the boxHeight rows that end just before the row of v, and
                    // the two diagonals cross it to form an X.
                    var y = Chart.ValueToY(v) - boxHeight;

                    Chart.DrawLine(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), y, x + (Chart.Settings.BarWidth / 2), (y + boxHeight) - 1);
                    Chart.DrawLine(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), (y + boxHeight) - 1, x + (Chart.Settings.BarWidth / 2), y);
                }
            }
            else
            {
                // Falling bars use the same stepping, from the close up to the open, and draw an
                // ellipse in each box.
                for (var v = bar.Close; v < bar.Open; v += Price.ToDouble(BoxSize, Chart.MultiChart.Ticker.Precision))
                {
                    var y = Chart.ValueToY(v) - boxHeight;

                    Chart.DrawEllipse(gdi, gdi.BearBarPen, x - (Chart.Settings.BarWidth / 2), y, x + (Chart.Settings.BarWidth / 2), (y + boxHeight) - 1);
                }
            }
        }
    }
}
