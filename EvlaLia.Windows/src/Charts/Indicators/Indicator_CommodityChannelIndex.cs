/*
 * Draws the Commodity Channel Index as one line. Each bar's price, taken from the chosen Source,
 * feeds a simple moving average and a mean deviation over the same Period. The gap between the
 * price and the average is then scaled by 0.015 and by the mean deviation. The calculators are
 * built inside the iterator body, so each enumeration recomputes the whole series from the first
 * bar.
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
	[Indicator("Commodity Channel Index")]
	public class Indicator_CommodityChannelIndex : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 2)]
		public int Period = 14;

		[EnumProperty("Source", "Source")]
		public ChartObject.Sources Source = ChartObject.Sources.TypicalPrice;
		[ColorProperty("Color", "Color")]
		public Color Color = Color.LightSeaGreen;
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
			double[] values = new double[times.Length];

			MovingAverage ma = new MovingAverage(Period, MovingAverage.Methods.Simple);
			MeanDeviation md = new MeanDeviation(Period);
			for (int barIndex = 0; barIndex < bars.Length; barIndex++)
			{
				double price = ChartObject.GetPriceFromSource(bars[barIndex], Source);

				// Both calculators take the price before their outputs are read, so the current
				// bar lies inside its own window.
				ma.Add(price);
				md.Add(price);

				double m = md.Output;
				double cci = (price - ma.Output) / 0.015;
				// A zero mean deviation, as on a run of equal prices, yields NA instead of a
				// division by zero. Example: price 105, average 100 and mean deviation 2 give 5 /
				// 0.015 / 2, about 166.7.
				double value = (m != 0 ? cci / m : NA);

				values[barIndex] = value;
			}

			yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(times, values));
		}

		public override string ToString()
		{
			return Format.R("Commodity Channel Index ({0})", Format.ToInvariantString(Period));
		}
	}
}
