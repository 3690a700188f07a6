/*
 * Plots the simulated account balance over the chart's bars as one line. It sorts the account's
 * opened-and-closed orders by close time and looks up each bar time among those close times. On an
 * exact match it takes that order's ClosedBalance; otherwise it falls back to the initial balance.
 * Results are memoised per timeframe and bar time, and each one is written one slot earlier than
 * its bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts.Indicators {
	[Indicator("Account Balance")]
	public class Indicator_Account_Balance : Indicator {
		[Editors.Attributes.ColorProperty("Color", "Color")]
		public Color Color = Color.DodgerBlue;
		[Editors.Attributes.IntProperty("Thickness", "Thickness", true, MinValue = 1)]
		public int Thickness = 1;
		[Editors.Attributes.EnumProperty("Style", "Style")]
		public LineStyles Style;

		/// <summary>
		/// Keyed by timeframe name plus bar time text, so repeated redraws skip the lookup; sized
		/// for 10000 entries.
		/// </summary>
		private readonly Collections.CacheDictionary<string, double> Cache = new Collections.CacheDictionary<string, double>(10000);

		public override int MinBarCount => 0;

		public override IEnumerable<Primitives.Primitive> Primitives(Chart chart, GDI gdi) {
			var dateTimes = chart.MultiChart.Bars.Select(x => x.DateTime).ToArray();
			var values = new double[dateTimes.Length];

			var orders = chart.Simulation.Account.Orders.OpenedClosed.OrderBy(x => x.Closed ?? DateTime.Now).ToList();
			// Built from the same sorted orders, so a position found here is also the matching
			// order's position in orders.
			var ct = new Collections.SortedList<DateTime>(orders.Select(x => x.Closed.Value));

			for (var i = 0; i < dateTimes.Length; i++) {
				if (i == 0) {
					// Holds only while there is one bar; at i == 1 this slot is overwritten.
					values[i] = chart.Simulation.Account.InitialBalance;
				} else {
					var dateTime = dateTimes[i];

					double value;
					var key = chart.Timeframe.Name + dateTime.ToString();
					if (!Cache.TryGetValue(key, out value)) {
						var index = ct.IndexOf(dateTime);
						if (index >= 0) {
							value = orders[index].ClosedBalance;
						} else {
							value = chart.Simulation.Account.InitialBalance;
						}
						Cache[key] = value;
					}

					// Writes one slot back. With three bars, slot 0 gets bar 1's balance and slot
					// 1 gets bar 2's balance; slot 2 is filled below.
					values[i - 1] = value;
				}
			}
			// The last slot has no later bar to fill it, so it repeats the one before.
			if (values.Length > 1) values[values.Length - 1] = values[values.Length - 2];
			yield return new Primitives.Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(dateTimes, values));
		}
		public override string ToString() {
			return "Account Balance";
		}
	}
}
