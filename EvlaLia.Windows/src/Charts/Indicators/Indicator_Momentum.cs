/*
 * Draws Momentum as one line: each bar's close as a percentage of the close Period bars earlier,
 * so 100 means no change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
	[Indicator("Momentum")]
	public class Indicator_Momentum : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 1)]
		public int Period = 14;
		[ColorProperty("Color", "Color")]
		public Color Color = Color.DodgerBlue;
		[IntProperty("Thickness", "Thickness", true, MinValue = 1)]
		public int Thickness = 1;
		[EnumProperty("Source", "Source")]
		public ChartObject.Sources Source;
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

			for (int barIndex = 0; barIndex < bars.Length; barIndex++)
			{
				// The first Period bars have no bar that far back, so they get NA.
				if (barIndex < Period)
					values[barIndex] = NA;
				else
				{
					// This branch runs only when barIndex >= Period, so the lookback index is
					// never negative. Example: with Period 14, a close of 110 against 100 fourteen
					// bars earlier gives 110.
					values[barIndex] = 100 * bars[barIndex].Close / bars[barIndex - Period].Close;
				}
			}

			yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(times, values));
		}

		public override string ToString()
		{
			return Format.R("Momentum ({0})", Format.ToInvariantString(Period));
		}
	}
}
