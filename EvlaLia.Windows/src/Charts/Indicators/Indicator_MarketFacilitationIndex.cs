/*
 * Computes the Market Facilitation Index, the bar's high-low range divided by its volume. Each bar
 * is sorted into one of four bar series by two tests against the previous bar: whether the index
 * went up and whether the volume went up. A bar whose volume is zero is first given a volume from
 * the ticker's volume calculator for the chart timeframe. Bars that still have zero volume produce
 * no point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace EvlaLia.Windows.Charts.Indicators {
	//https://admiralmarkets.com/education/articles/forex-indicators/bill-williams-market-facilitation-index
	[Indicator("Market Facilitation Index")]
	public class Indicator_MarketFacilitationIndex : Indicator {
		[Editors.Attributes.ColorProperty("UpUpColor", "MFI Up Volume Up Color")]
		public Color UpUpColor = Color.Lime;
		[Editors.Attributes.IntProperty("UpUpThickness", "MFI Up Volume Up Thickness", true, MinValue = 1)]
		public int UpUpThickness = 2;

		[Editors.Attributes.ColorProperty("UpDownColor", "MFI Up Volume Down Color")]
		public Color UpDownColor = Color.Blue;
		[Editors.Attributes.IntProperty("UpDownThickness", "MFI Up Volume Down Thickness", true, MinValue = 1)]
		public int UpDownThickness = 2;

		[Editors.Attributes.ColorProperty("DownUpColor", "MFI Down Volume Up Color")]
		public Color DownUpColor = Color.Pink;
		[Editors.Attributes.IntProperty("DownUpThickness", "MFI Down Volume Up Thickness", true, MinValue = 1)]
		public int DownUpThickness = 2;

		[Editors.Attributes.ColorProperty("DownDownColor", "MFI Down Volume Down Color")]
		public Color DownDownColor = Color.SaddleBrown;
		[Editors.Attributes.IntProperty("DownDownThickness", "MFI Down Volume Down Thickness", true, MinValue = 1)]
		public int DownDownThickness = 2;

		/// <summary>
		/// No averaging window, so any number of bars can be drawn.
		/// </summary>
		public override int MinBarCount => 0;

		public override IEnumerable<Primitives.Primitive> Primitives(Chart chart, GDI gdi) {
			var bars = chart.MultiChart.Bars;
			var dateTimes = bars.Select(x => x.DateTime).ToArray();

			var upUpPoints = new List<KeyValuePair<DateTime, double>>();
			var upDownPoints = new List<KeyValuePair<DateTime, double>>();
			var downUpPoints = new List<KeyValuePair<DateTime, double>>();
			var downDownPoints = new List<KeyValuePair<DateTime, double>>();

			// Previous index value; starts at zero, so the first bar with a positive range counts
			// as the index going up.
			var previousValue1 = 0d;
			// Previous volume; also starts at zero, so any positive first volume counts as the
			// volume going up.
			var previousValue2 = 0L;

			var volumeCalculator = chart.MultiChart.Ticker.GetVolumeCalculator(chart.Timeframe);

			for (var i = 0; i < bars.Length; i++) {
				var bar = bars[i];
				// Zero is taken to mean the volume is missing, so it is looked up by bar time.
				if (bar.Volume == 0) bar.Volume = volumeCalculator[bar.DateTime];

				// Guards the division; NA marks bars that cannot be classed.
				var value1 = bar.Volume == 0 ? NA : (bar.High - bar.Low) / bar.Volume;

				if (value1 != NA) {
					var point = new KeyValuePair<DateTime, double>(dateTimes[i], value1);
					// Both tests are strict, so a tie goes to the down branch. Example: previous
					// 0.002 with volume 1000, now range 3 with volume 1200, gives 0.0025, so both
					// rose and the point goes to upUpPoints.
					if (value1 > previousValue1) {
						if (bar.Volume > previousValue2) {
							upUpPoints.Add(point);
						} else {
							upDownPoints.Add(point);
						}
					} else if (bar.Volume > previousValue2) {
						downUpPoints.Add(point);
					} else {
						downDownPoints.Add(point);
					}
				}

				// Saved even when NA, so the next bar's index is compared against NA.
				previousValue1 = value1;
				previousValue2 = bar.Volume;
			}

			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(UpUpColor, UpUpThickness, LineStyles.Solid), upUpPoints);
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(UpDownColor, UpDownThickness, LineStyles.Solid), upDownPoints);
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(DownUpColor, DownUpThickness, LineStyles.Solid), downUpPoints);
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(DownDownColor, DownDownThickness, LineStyles.Solid), downDownPoints);
		}
		public override string ToString() {
			return "Market Facilitation Index";
		}
	}
}
