/*
 * Draws the Gator Oscillator as histogram bars above and below zero. Three moving averages of the
 * chosen price source, each with its own period and the shared method, are stored per bar and then
 * moved by their configured shifts, with NA as the fill. A second pass turns the gap between the
 * first and second lines into a positive bar and the gap between the second and third lines into a
 * negative bar. Each bar is coloured by whether its gap widened or narrowed against the previous
 * bar. Both bars for a time can land in the same list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis.Calculators;

namespace EvlaLia.Windows.Charts.Indicators {
	//https://admiralmarkets.com/education/articles/forex-indicators/bill-williams-gator-oscillator
	[Indicator("Gator Oscillator")]
	public class Indicator_GatorOscillator : Indicator {
		[Editors.Attributes.IntProperty("JawsPeriod", "Jaws Period", true, MinValue = 2)]
		public int JawsPeriod = 13;
		[Editors.Attributes.IntProperty("TeethPeriod", "Teeth Period", true, MinValue = 2)]
		public int TeethPeriod = 8;
		[Editors.Attributes.IntProperty("LipsPeriod", "Lips Period", true, MinValue = 2)]
		public int LipsPeriod = 5;

		/// <summary>
		/// Shifts have no minimum in the editor, unlike the periods.
		/// </summary>
		[Editors.Attributes.IntProperty("JawsShift", "Jaws Shift", true)]
		public int JawsShift = 8;
		[Editors.Attributes.IntProperty("TeethShift", "Teeth Shift", true)]
		public int TeethShift = 5;
		[Editors.Attributes.IntProperty("LipsShift", "Lips Shift", true)]
		public int LipsShift = 3;

		[Editors.Attributes.EnumProperty("Method", "Method")]
		public MovingAverage.Methods Method = MovingAverage.Methods.Smoothed;
		[Editors.Attributes.EnumProperty("Source", "Source")]
		public Sources Source = Sources.MedianPrice;

		[Editors.Attributes.ColorProperty("ValueUpColor", "Value Up Color")]
		public Color ValueUpColor = Color.Green;
		[Editors.Attributes.IntProperty("ValueUpThickness", "Value Up Thickness", true, MinValue = 1)]
		public int ValueUpThickness = 2;

		[Editors.Attributes.ColorProperty("ValueDownColor", "Value Down Color")]
		public Color ValueDownColor = Color.Red;
		[Editors.Attributes.IntProperty("ValueDownThickness", "Value Down Thickness", true, MinValue = 1)]
		public int ValueDownThickness = 2;

		/// <summary>
		/// Counts only the periods; the shifts are not added.
		/// </summary>
		public override int MinBarCount => Math.Max(JawsPeriod, Math.Max(TeethPeriod, LipsPeriod));

		public override IEnumerable<Primitives.Primitive> Primitives(Chart chart, GDI gdi) {
			var bars = chart.MultiChart.Bars;
			var dateTimes = bars.Select(x => x.DateTime).ToArray();

			var jawsLine = new double[dateTimes.Length];
			var teethLine = new double[dateTimes.Length];
			var lipsLine = new double[dateTimes.Length];

			var mJaws = new MovingAverage(JawsPeriod, Method);
			var mTeeth = new MovingAverage(TeethPeriod, Method);
			var mLips = new MovingAverage(LipsPeriod, Method);

			for (var i = 0; i < bars.Length; i++) {
				var value = GetPriceFromSource(bars[i], Source);
				mJaws.Add(value);
				mTeeth.Add(value);
				mLips.Add(value);
				jawsLine[i] = mJaws.Output;
				teethLine[i] = mTeeth.Output;
				lipsLine[i] = mLips.Output;
			}

			// Shifting must happen after all three lines are filled, because the gap pass compares
			// values at the same index after shifting.
			jawsLine.Shift(JawsShift, NA);
			teethLine.Shift(TeethShift, NA);
			lipsLine.Shift(LipsShift, NA);

			//points
			var upPoints = new List<KeyValuePair<DateTime, double>>();
			var downPoints = new List<KeyValuePair<DateTime, double>>();

			var p1 = 0d;
			var p2 = 0d;
			for (var j = 0; j < bars.Length; j++) {
				// The upper value is the absolute gap between the first two lines, and NA if
				// either is NA at this index.
				var value1 = jawsLine[j] != NA && teethLine[j] != NA ? Math.Abs(jawsLine[j] - teethLine[j]) : NA;
				// Negated so the lower value plots below zero; NA if either line is NA.
				var value2 = teethLine[j] != NA && lipsLine[j] != NA ? -Math.Abs(teethLine[j] - lipsLine[j]) : NA;
				
				// The first bar has no real previous value, so it is never drawn.
				if (j > 0) {
					if (value1 != NA) {
						if (value1 > p1) {
							upPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[j], value1));
						} else if (value1 < p1) {
							downPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[j], value1));
						}
					}
					if (value2 != NA) {
						// The lower value is negative, so being smaller means a wider gap.
						// Example: teeth 1.20 and lips 1.15 give -0.05; after a previous -0.03 it
						// is smaller, so it goes to the rising colour.
						if (value2 < p2) {
							upPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[j], value2));
						} else if (value2 > p2) {
							downPoints.Add(new KeyValuePair<DateTime, double>(dateTimes[j], value2));
						}
					}
				}

				// Saved even when NA, so the next bar is compared against NA.
				p1 = value1;
				p2 = value2;
			}

			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueUpColor, ValueUpThickness, LineStyles.Solid), upPoints);
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(ValueDownColor, ValueDownThickness, LineStyles.Solid), downPoints);
		}
		public override string ToString() {
			return "Gator Oscillator";
		}
	}
}
