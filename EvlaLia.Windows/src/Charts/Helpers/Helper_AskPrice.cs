/*
 * Yields one horizontal level at the ask price of the tick at the chart's DateTime, on the first
 * chart, when ShowAsk is set. It yields nothing when there is no ticker or no tick.
 */
using EvlaLia.Windows.Charts.Primitives;
using System.Collections.Generic;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_AskPrice : Helper
    {
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            EvlaLia.Data.Quotes.Ticker ticker = multiChart.Ticker;
            if (ticker == null) { yield break; }
            EvlaLia.Data.Quotes.Ticks.Tick last = ticker.GetTick(multiChart.DateTime);
            if (last == null) { yield break; }

            if (multiChart.Settings.ShowAsk)
            {
                    yield return new Primitive_HorizontalLevel(multiChart.FirstChart, gdi.Pen(multiChart.Settings.Colors.AskPriceIndicatorColor), last.Ask, multiChart.Settings.Colors.BackgroundColor, null);
            }
        }

        /// <summary>
        /// Always false, so Draw never highlights the ask line.
        /// </summary>
        public override bool HitTest(MultiChart multiChart)
        {
            return false;
        }
    }
}
