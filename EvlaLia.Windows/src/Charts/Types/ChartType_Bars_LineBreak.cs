/*
 * Shows the bars of a line-break timeframe, derived from the chart's base timeframe, as candles.
 * On first use for each base timeframe, the Timeframe property builds and registers a
 * Timeframe_LINEBREAK from LineCount, then returns the cached one afterwards. GetBars reads that
 * timeframe's bars through the multi-chart's bar cache and loads missing ones from the ticker in
 * batches. It may then swap the first entry for a live bar. DrawBar renders each result with bull
 * pens for flat and rising bars and bear pens for falling ones.
 */
using System.Runtime.CompilerServices;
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
    [ChartType("Bars_LineBreak", "Line Break", 7)]
    public class ChartType_Bars_LineBreak : ChartType_Bars
    {
        /// <summary>
        /// Passed to each new line-break timeframe and shown in Name. With the default, the name is
        /// "3 Line Break" before translation.
        /// </summary>
        [IntProperty("LineCount", "Line Count", true, MinValue = 1)]
        public int LineCount = 3;

        public override string Name => Format.R(EvlaLia.Extentions.Translate("{0} Line Break"), Format.ToInvariantString(LineCount));

        /// <summary>
        /// Maps a base timeframe to the derived timeframe made from it. The key is the base
        /// timeframe alone, so the LineCount in effect when an entry is first made stays with that
        /// entry.
        /// </summary>
        private readonly Dictionary<Timeframe, Timeframe> TimeframeCache = new Dictionary<Timeframe, Timeframe>();

        /// <summary>
        /// GetValue returns the null default on a miss. A miss builds a Timeframe_LINEBREAK with a
        /// fresh Timeframe.NextID, registers it through Timeframe.Add and stores what Add returns.
        /// Later reads for the same base timeframe reuse it and take no new ID.
        /// </summary>
        public override Timeframe Timeframe => EvlaLia.Extentions.GetValue(TimeframeCache, base.Timeframe, null) ?? (TimeframeCache[base.Timeframe] = Timeframe.Add(new Timeframe_LINEBREAK(Timeframe.NextID, LineCount, base.Timeframe)));

        protected override IEnumerable<Bar> GetBars()
        {
            // Timeframe is read once so that the cache lookup, the ticker loads and GetLastBar all
            // use the same derived timeframe.
            var timeframe = Timeframe;
            var cache = MultiChart.GetBarCache(Ticker, timeframe, this);
            var bars = new List<Bar>();

            // Up to SourceBarCount dates ending at MultiChart.RightBarDateTime are requested, in
            // the order the cache yields them.
            foreach (var dateTime in cache.GetDateTimesTo(MultiChart.RightBarDateTime, SourceBarCount))
            {
                if (!cache.TryGetBar(dateTime, out var bar))
                {
                    // On a miss, at most 200 bars ending at the missing date are pulled from the
                    // ticker into the cache, followed by one retry. Later dates in the loop may
                    // then be found without another load.
                    cache.AddBars(Ticker.GetBarsTo(timeframe, dateTime).Take(200));

                    cache.TryGetBar(dateTime, out bar);
                }

                // A date that still has no bar is skipped, so the list can hold fewer entries than
                // dates requested, down to none.
                if (bar != null) bars.Add(bar);
            }

            var last = timeframe.GetLastBar(Ticker, MultiChart.DateTime, bars);

            // The first entry is replaced by the timeframe's bar as of MultiChart.DateTime. This
            // happens only when the list is non-empty, that bar carries a real date, not
            // DateTime.MinValue, and the chart is not scrolled back.
            if (bars.Count > 0 && last != null && last.DateTime != DateTime.MinValue && MultiChart.HorizontalScroll <= 0)
            {
                bars[0] = last;
            }

            return bars;
        }

        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            // Comparing pixel rows rather than prices means a body shorter than one pixel is drawn
            // as a flat tick with bull pens.
            if (Chart.ValueToY(bar.Close) == Chart.ValueToY(bar.Open))
            {
                Chart.DrawLine(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close), x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close));
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.High), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Close) - 1, x + 1, Chart.ValueToY(bar.High) + 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Open) + 1, x + 1, Chart.ValueToY(bar.Low) + 1);
            }
            else if (bar.Open < bar.Close)
            {
                Chart.DrawRectangle(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close), x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Open));
                Chart.FillRectangle(gdi, gdi.BullCandleBrush, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2) - 1, Chart.ValueToY(bar.Open) - 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1, x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.Close), x, Chart.ValueToY(bar.High));
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.Open), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Close) - 1, x + 1, Chart.ValueToY(bar.High) + 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Open) + 1, x + 1, Chart.ValueToY(bar.Low) + 1);
            }
            else
            {
                Chart.DrawRectangle(gdi, gdi.BearBarPen, x - (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Open), x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close));
                Chart.FillRectangle(gdi, gdi.BearCandleBrush, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1, x + (Chart.Settings.BarWidth / 2) - 1, Chart.ValueToY(bar.Close) - 1);
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close) + 1);
                Chart.DrawLine(gdi, gdi.BearBarPen, x, Chart.ValueToY(bar.Close), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BearBarPen, x, Chart.ValueToY(bar.Open), x, Chart.ValueToY(bar.High));
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + 1, Chart.ValueToY(bar.Open), x + 1, Chart.ValueToY(bar.High) + 1);
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + 1, Chart.ValueToY(bar.Close) + 1, x + 1, Chart.ValueToY(bar.Low) + 1);
            }
        }
    }
}
