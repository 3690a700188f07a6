/*
 * Draws Williams %R as one line. Each close is placed within the highest high and lowest low of
 * the last Period bars. The result is scaled from 0 at the high down to -100 at the low.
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
	[Indicator("William's Percent Range")]
	public class Indicator_WilliamsPercentRange : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 2)]
		public int Period = 14;
		[ColorProperty("Color", "Color")]
		public Color Color = Color.Aqua;
		[IntProperty("Thickness", "Thickness", true, MinValue = 1)]
		public int Thickness = 1;
		[EnumProperty("Style", "Style")]
		public LineStyles Style;

		/// <summary>
		/// Reports Period as the number of bars the indicator needs.
		/// </summary>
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
			double[] percents = new double[times.Length];

			// The lows window is read for its minimum and the highs window for its maximum, and
			// both take the current bar before they are read.
			MovingMinMax movingMinMaxL = new MovingMinMax(Period);
			MovingMinMax movingMinMaxH = new MovingMinMax(Period);
			for (int barIndex = 0; barIndex < bars.Length; barIndex++)
			{
				Bar bar = bars[barIndex];

				movingMinMaxL.Add(bar.Low);
				movingMinMaxH.Add(bar.High);

				// A range of zero, where the highest high equals the lowest low, yields NA.
				// Example: high 1.2100, low 1.2000 and close 1.2075 give -100 × 0.0025 / 0.0100 =
				// -25.
				double percent = (movingMinMaxH.Max - movingMinMaxL.Min) != 0 ? -100 * (movingMinMaxH.Max - bar.Close) / (movingMinMaxH.Max - movingMinMaxL.Min) : NA;
				percents[barIndex] = percent;
			}

			yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(times, percents));
		}

		public override string ToString()
		{
			return Format.R("William's Percent Range ({0})", Format.ToInvariantString(Period));
		}
	}
}
