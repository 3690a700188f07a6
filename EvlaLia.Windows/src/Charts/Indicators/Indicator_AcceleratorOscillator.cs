/*
 * Computes the Accelerator Oscillator and draws it as two bar series, one for bars that rose and
 * one for bars that fell. For each bar, the median price goes into a 5-period and a 34-period
 * simple moving average, and their difference goes into a third 5-period average. That third
 * average is subtracted from the difference, and each result is compared with the previous bar's
 * result. The loop fills two arrays aligned with the bar times, and every bar gets NA in at least
 * one of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis.Calculators;

namespace EvlaLia.Windows.Charts.Indicators {
	//https://admiralmarkets.com/education/articles/forex-indicators/bill-williams-accelerator-oscillator
	[Indicator("Accelerator Oscillator")]
	public class Indicator_AcceleratorOscillator : Indicator {
		[Editors.Attributes.ColorProperty("ValueUpColor", "Value Up Color")]
		public Color ValueUpColor = Color.Green;
		[Editors.Attributes.IntProperty("ValueUpThickness", "Value Up Thickness", true, MinValue = 1)]
		public int ValueUpThickness = 2;

		[Editors.Attributes.ColorProperty("ValueDownColor", "Value Down Color")]
		public Color ValueDownColor = Color.Red;
		[Editors.Attributes.IntProperty("ValueDownThickness", "Value Down Thickness", true, MinValue = 1)]
		public int ValueDownThickness = 2;

		/// <summary>
		/// 34 matches the longest averaging window used below.
		/// </summary>
		public override int MinBarCount => 34;

		public override IEnumerable<Primitives.Primitive> Primitives(Chart chart, GDI gdi) {
			var bars = chart.MultiChart.Bars;
			var dateTimes = bars.Select(x => x.DateTime).ToArray();

			var upValues = new double[dateTimes.Length];
			var downValues = new double[dateTimes.Length];

			var m1 = new MovingAverage(5, MovingAverage.Methods.Simple);
			var m2 = new MovingAverage(34, MovingAverage.Methods.Simple);
			var m3 = new MovingAverage(5, MovingAverage.Methods.Simple);

			// Starts at zero, so the first bar is classed by its sign: a positive first value goes
			// to the rising series.
			var previousValue = 0d;
			for (var i = 0; i < bars.Length; i++) {
				var median = ChartObject.GetPriceFromSource(bars[i], ChartObject.Sources.MedianPrice);
				m1.Add(median);
				m2.Add(median);
				// Fast average minus slow average of the median price, the same quantity the
				// Awesome Oscillator plots.
				var value1 = m1.Output - m2.Output;
				m3.Add(value1);
				// Example: value1 0.8 with m3 at 0.5 gives 0.3; if the previous value2 was 0.1,
				// the bar rises, so upValues gets 0.3 and downValues gets NA.
				var value2 = value1 - m3.Output;
				upValues[i] = value2 > previousValue ? value2 : NA;
				// A value equal to the previous one is NA in both arrays, so that bar is drawn in
				// neither colour.
				downValues[i] = value2 < previousValue ? value2 : NA;
				previousValue = value2;
			}

			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueUpColor, ValueUpThickness, LineStyles.Solid), ToPoints(dateTimes, upValues));
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueDownColor, ValueDownThickness, LineStyles.Solid), ToPoints(dateTimes, downValues));
		}
		public override string ToString() {
			return "Accelerator Oscillator";
		}
	}
}
