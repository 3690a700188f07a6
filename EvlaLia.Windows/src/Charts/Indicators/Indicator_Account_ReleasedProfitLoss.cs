/*
 * Plots the account's realized gain per bar. For each bar time it finds an order closed at exactly
 * that time and takes that order's closed balance minus the initial balance, or 0 when none closed
 * then, and returns the series as one line.
 */
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Charts.Types;
using EvlaLia.Windows.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts.Indicators
{
    [Indicator("Released Profit/Loss")]
    public class Indicator_Account_ReleasedProfitLoss : Indicator
    {
        [ColorProperty("Color", "Color")]
        public Color Color = Color.DodgerBlue;

        [IntProperty("Thickness", "Thickness", true, MinValue = 1)]
        public int Thickness = 1;

        [EnumProperty("Style", "Style")]
        public LineStyles Style = LineStyles.Solid;

        public override int MinBarCount => 0;

        /// <summary>
        /// Survives across redraws, and the key holds only the timeframe name and the bar time.
        /// </summary>
        private readonly CacheDictionary<string, double> Cache = new CacheDictionary<string, double>(10000);

        public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
        {
            var dateTimes = chart.MultiChart.Bars.Select(x => x.DateTime).ToArray();
            var res = new double[dateTimes.Length];

            var orders = chart.Simulation.Account.Orders.OpenedClosed
                .OrderBy(x => x.Closed ?? DateTime.Now).ToList();
            // These close times follow the same order as orders, so an index found here addresses
            // the same order in that list.
            var dateTimes2 = new SortedList<DateTime>(orders.Select(x => x.Closed.Value));

            for (var i = 0; i < dateTimes.Length; i++)
            {
                if (i == 0)
                {
                    res[i] = 0;
                    continue;
                }

                var dateTime = dateTimes[i];

                var cacheKey = chart.Timeframe.Name + dateTime;
                if (!Cache.TryGetValue(cacheKey, out var value))
                {
                    var index = dateTimes2.IndexOf(dateTime);

                    // For example, an initial balance of 10000 and an order closed at this bar
                    // time with a closed balance of 10250 give 250.
                    value = index >= 0
                        ? orders[index].ClosedBalance - chart.Simulation.Account.InitialBalance
                        : 0;
                    Cache[cacheKey] = value;
                }

                // Bar i's value is stored at i-1, so the placeholder written when i is 0 is
                // replaced once i reaches 1.
                res[i - 1] = value;
            }

            // The last slot has no later bar to fill it, so it repeats the value before it.
            if (res.Length > 1)
                res[res.Length - 1] = res[res.Length - 2];

            yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(dateTimes, res));
        }

        public override string ToString()
        {
            return "Released Profit/Loss";
        }
    }
}
