/*
 * Yields one horizontal level at the bid price of the tick at the chart's DateTime, on the first
 * chart, when ShowBid is set. It yields nothing when there is no ticker or no tick.
 */
using EvlaLia.Windows.Charts.Primitives;
using System.Collections.Generic;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_BidPrice : Helper
    {
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            if (multiChart.Ticker == null) { yield break; }
            EvlaLia.Data.Quotes.Ticks.Tick last = multiChart.Ticker.GetTick(multiChart.DateTime);
            if (last == null) { yield break; }

            if (multiChart.Settings.ShowBid)
            {
                    yield return new Primitive_HorizontalLevel(multiChart.FirstChart, gdi.Pen(multiChart.Settings.Colors.BidPriceIndicatorColor), last.Bid, multiChart.Settings.Colors.BackgroundColor, null);
            }
        }

        /// <summary>
        /// Always false, so Draw never highlights the bid line.
        /// </summary>
        public override bool HitTest(MultiChart multiChart)
        {
            return false;
        }
    }
}
