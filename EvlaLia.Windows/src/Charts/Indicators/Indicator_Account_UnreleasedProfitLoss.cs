/*
 * Plots the unrealized profit of open orders per bar. For each bar time it sums GetProfitAt over
 * the orders active then, caches that sum by timeframe name and bar time, and returns the series
 * as one line.
 */
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Unreleased Profit/Loss")]
    public class Indicator_Account_UnreleasedProfitLoss : Indicator
    {
        [ColorProperty("Color", "Color")]
        public Color Color = Color.DodgerBlue;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 1;

        [EnumProperty("Style", "Style")]
        public LineStyles Style = LineStyles.Solid;

        public override int MinBarCount => 0;

        /// <summary>
        /// Keyed only by timeframe name and bar time, so a cached sum is reused on later redraws.
        /// </summary>
        private readonly CacheDictionary<string, double> Cache = new CacheDictionary<string, double>(10000);

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var dateTimes = chart.MultiChart.Bars.Select(x => x.DateTime).ToArray();
            var res = new double[dateTimes.Length];
            var openOrders = chart.Simulation.Account.Orders.Open;

            for (var i = 0; i < dateTimes.Length; i++)
            {
                if (i == 0)
                {
                    res[i] = NA;
                    continue;
                }

                var dateTime = dateTimes[i];

                var cacheKey = chart.Timeframe.Name + dateTime;
                if (!Cache.TryGetValue(cacheKey, out var value))
                {
                    // An order counts when the bar time lies between its open and close times
                    // inclusive, or is at or after its open time when it has no close time.
                    value = openOrders
                        .Where(x => dateTime >= x.Opened && (dateTime <= x.Closed || x.Closed == null))
                        .Sum(x => x.GetProfitAt(dateTime, true));
                    Cache[cacheKey] = value;
                }

                // Stored at i-1, so the NA in slot 0 is overwritten once i reaches 1.
                res[i - 1] = value;
            }

            if (res.Length > 0)
            {
                // The newest slot shows the account's live UnreleasedProfit only when the view is
                // scrolled to the latest bar, and NA when it is scrolled back.
                if (chart.MultiChart.HorizontalScroll == 0)
                    res[res.Length - 1] = chart.Simulation.Account.UnreleasedProfit;
                else
                    res[res.Length - 1] = NA;
            }

            yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(dateTimes, res));
        }

        public override string ToString()
        {
            return "Unreleased Profit/Loss";
        }
    }
}
