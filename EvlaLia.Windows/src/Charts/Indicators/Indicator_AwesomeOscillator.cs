/*
 * Computes the Awesome Oscillator and splits it into a rising and a falling bar series. For each
 * bar, the median price is fed to a 5-period and a 34-period simple moving average, and the
 * plotted value is their difference. Each value goes into exactly one of two point lists, decided
 * by comparison with the previous bar's value. Both lists keep only the bars they hold, so neither
 * series has NA gaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis.Calculators;

namespace EvlaLia.Windows.Charts.Indicators {
	//https://admiralmarkets.com/education/articles/forex-indicators/bill-williams-awesome-oscillator
	[Indicator("Awesome Oscillator")]
	public class Indicator_AwesomeOscillator : Indicator {
		[Editors.Attributes.ColorProperty("ValueUpColor", "Value Up Color")]
		public Color ValueUpColor = Color.Green;
		[Editors.Attributes.IntProperty("ValueUpThickness", "Value Up Thickness", true, MinValue = 1)]
		public int ValueUpThickness = 2;

		[Editors.Attributes.ColorProperty("ValueDownColor", "Value Down Color")]
		public Color ValueDownColor = Color.Red;
		[Editors.Attributes.IntProperty("ValueDownThickness", "Value Down Thickness", true, MinValue = 1)]
		public int ValueDownThickness = 2;

		/// <summary>
		/// Equals the 34-bar slow average's window.
		/// </summary>
		public override int MinBarCount => 34;

		public override IEnumerable<Primitives.Primitive> Primitives(Chart chart, GDI gdi) {
			var bars = chart.MultiChart.Bars;
			var dateTimes = bars.Select(x => x.DateTime).ToArray();

			var upPoints = new List<KeyValuePair<DateTime, double>>();
			var downPoints = new List<KeyValuePair<DateTime, double>>();

			var m1 = new MovingAverage(5, MovingAverage.Methods.Simple);
			var m2 = new MovingAverage(34, MovingAverage.Methods.Simple);

			// The first bar is compared with zero, so a negative first value counts as falling.
			var previousValue = 0d;
			for (var i = 0; i < bars.Length; i++) {
				var median = ChartObject.GetPriceFromSource(bars[i], ChartObject.Sources.MedianPrice);
				m1.Add(median);
				m2.Add(median);
				var value = m1.Output - m2.Output;

				// Only a strict drop is falling. Example: previous 0.4 and current 0.4 goes to
				// upPoints; 0.4 then 0.35 goes to downPoints.
				if (value < previousValue) {
					downPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[i], value));
				} else {
					upPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[i], value));
				}

				previousValue = value;
			}

			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueUpColor, ValueUpThickness, LineStyles.Solid), upPoints);
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueDownColor, ValueDownThickness, LineStyles.Solid), downPoints);
		}
		public override string ToString() {
			return "Awesome Oscillator";
		}
	}
}
