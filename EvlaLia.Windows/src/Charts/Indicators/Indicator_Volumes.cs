/*
 * Draws bar volume as a histogram, coloured by whether each bar's volume beats the previous bar's
 * volume. Zero volumes are replaced with values from the ticker's volume calculator for the chart
 * timeframe, and the result is written back into the shared bar array. The calculator is kept in a
 * field, so State can report its progress until it reaches 100.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Data.Quotes.Volume;

namespace EvlaLia.Windows.Charts.Indicators {
	[Indicator("Volumes")]
	public class Indicator_Volumes : Indicator {
		[Editors.Attributes.ColorProperty("ValueUpColor", "Value Up Color")]
		public Color ValueUpColor = Color.Green;
		[Editors.Attributes.IntProperty("ValueUpThickness", "Value Up Thickness", true, MinValue = 1)]
		public int ValueUpThickness = 2;

		[Editors.Attributes.ColorProperty("ValueDownColor", "Value Down Color")]
		public Color ValueDownColor = Color.Red;
		[Editors.Attributes.IntProperty("ValueDownThickness", "Value Down Thickness", true, MinValue = 1)]
		public int ValueDownThickness = 2;

		public override int MinBarCount => 0;

		/// <summary>
		/// Returns null once calculation is complete; before that it returns a progress note. It
		/// reads the field assigned in Primitives, so Primitives must have run first.
		/// </summary>
		public override string State {
			get {
				if (VolumeCalculator.CalculationProgress >= 100) return null;
				return Format.R(" (calculating {0}%...)", VolumeCalculator.CalculationProgress.ToString());
			}
		}

		/// <summary>
		/// Replaced on each Primitives call with the calculator for the current chart timeframe.
		/// </summary>
		private VolumeCalculator VolumeCalculator;

		public override IEnumerable<Primitives.Primitive> Primitives(Chart chart, GDI gdi) {
			var bars = chart.MultiChart.Bars;
			var dateTimes = bars.Select(x => x.DateTime).ToArray();

			var upPoints = new List<KeyValuePair<DateTime, double>>();
			var downPoints = new List<KeyValuePair<DateTime, double>>();

			// Starting from zero, a first bar with any positive volume counts as rising.
			var previousValue = 0L;

			VolumeCalculator = chart.MultiChart.Ticker.GetVolumeCalculator(chart.Timeframe);

			for (var i = 0; i < bars.Length; i++) {
				// Writes the looked-up volume into the chart's bar array, so later readers of
				// those bars see the filled value.
				if (bars[i].Volume == 0) bars[i].Volume = VolumeCalculator[bars[i].DateTime];

				var value = bars[i].Volume;

				// Strictly greater means rising. An equal volume, such as 500 after 500, is drawn
				// in the falling colour.
				if (value > previousValue) {
					upPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[i], value));
				} else {
					downPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[i], value));
				}

				previousValue = value;
			}

			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueUpColor, ValueUpThickness, LineStyles.Solid), upPoints);
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueDownColor, ValueDownThickness, LineStyles.Solid), downPoints);
		}
		public override string ToString() {
			return "Volumes";
		}
	}
}
