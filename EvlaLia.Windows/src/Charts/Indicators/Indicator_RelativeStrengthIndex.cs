/*
 * Draws the Relative Strength Index as one line from 0 to 100. The change in the chosen source
 * price between consecutive bars is split into gains and losses. Each is averaged over Period with
 * a simple moving average, and the line is 100 - 100 / (1 + gains / losses).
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
	[Indicator("Relative Strength Index")]
	public class Indicator_RelativeStrengthIndex : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 2)]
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

			MovingAverage maUp = new MovingAverage(Period, MovingAverage.Methods.Simple);
			MovingAverage maDn = new MovingAverage(Period, MovingAverage.Methods.Simple);

			// The first bar has no previous price to subtract, so it gets NA.
			values[0] = NA;
			for (int barIndex = 1; barIndex < bars.Length; barIndex++)
			{
				double diff = ChartObject.GetPriceFromSource(bars[barIndex], Source) - ChartObject.GetPriceFromSource(bars[barIndex - 1], Source);

				// Each change goes into one average as a positive amount while the other average
				// receives zero, so both windows advance together.
				maUp.Add(diff > 0 ? diff : 0);
				maDn.Add(diff < 0 ? -diff : 0);

				// A zero average loss gives 100, and so does a flat window where both averages are
				// zero. Example: average gain 0.6 and average loss 0.2 give RS 3 and 100 - 25 =
				// 75.
				double m = (maDn.Output != 0 ? 100d - 100d / (1d + maUp.Output / maDn.Output) : 100);
				values[barIndex] = m;
			}

			yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(times, values));
		}

		public override string ToString()
		{
			return Format.R("Relative Strength Index ({0})", Format.ToInvariantString(Period));
		}
	}
}
