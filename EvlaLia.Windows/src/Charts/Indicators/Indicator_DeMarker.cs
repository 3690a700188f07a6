/*
 * Draws the DeMarker oscillator as one line between 0 and 1. For each bar after the first, the
 * rise in the high and the fall in the low against the previous bar are averaged separately over
 * Period with simple moving averages. The line is the share of the averaged rises in the sum of
 * both averages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
	[Indicator("DeMarker")]
	public class Indicator_DeMarker : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 2)]
		public int Period = 14;
		[ColorProperty("Color", "Color")]
		public Color Color = Color.LightSeaGreen;
		[IntProperty("Thickness", "Thickness", true, MinValue = 1)]
		public int Thickness = 1;
		[EnumProperty("Style", "Style")]
		public LineStyles Style;

		public override int MinBarCount
		{
			get
			{
				return Period;
			}
		}

		public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
		{
			Bar[] bars = chart.MultiChart.Bars;
			DateTime[] times = bars.Select(x => x.DateTime).ToArray();
			double[] values = new double[times.Length];

			var maDeMax = new MovingAverage(Period, MovingAverage.Methods.Simple);
			var maDeMin = new MovingAverage(Period, MovingAverage.Methods.Simple);

			// The first bar has no previous bar to compare against, so it gets NA and the loop
			// starts at index 1.
			values[0] = NA;
			for (int barIndex = 1; barIndex < bars.Length; barIndex++)
			{
				// Only an upward move in the high counts, and only a downward move in the low, so
				// neither input is ever negative.
				double deMax = (bars[barIndex].High > bars[barIndex - 1].High ? bars[barIndex].High - bars[barIndex - 1].High : 0);
				double deMin = (bars[barIndex].Low < bars[barIndex - 1].Low ? bars[barIndex - 1].Low - bars[barIndex].Low : 0);

				maDeMax.Add(deMax);
				maDeMin.Add(deMin);

				// When both averages are zero, as with no new highs or lows in the window, the
				// value is set to 1. Example: averages 0.3 and 0.1 give 0.3 / 0.4 = 0.75.
				double deMarker = (maDeMax.Output + maDeMin.Output != 0 ? maDeMax.Output / (maDeMax.Output + maDeMin.Output) : 1);
				values[barIndex] = deMarker;
			}

			yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(times, values));
		}

		public override string ToString()
		{
			return Format.R("DeMarker ({0})", Format.ToInvariantString(Period));
		}
	}
}
