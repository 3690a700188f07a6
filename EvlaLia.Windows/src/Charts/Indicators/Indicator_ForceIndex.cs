/*
 * Draws the Force Index as one line. The chosen source price feeds a moving average of the chosen
 * Method. Each bar's value is its volume times the change in that average since the previous bar.
 * A bar with zero volume first takes its volume from the ticker's volume calculator for the
 * chart's timeframe, looked up by the bar's time.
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
	[Indicator("Force Index")]
	public class Indicator_ForceIndex : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 2)]
		public int Period = 13;
		[ColorProperty("Color", "Color")]
		public Color Color = Color.LightSeaGreen;
		[IntProperty("Thickness", "Thickness", true, MinValue = 1)]
		public int Thickness = 1;
		[EnumProperty("Method", "Method")]
		public MovingAverage.Methods Method;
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

			MovingAverage ma = new MovingAverage(Period, Method);
			// prevMa starts at 0, so the earliest differences are measured against zero; the
			// Period guard below hides them.
			double prevMa = 0;
			var vc = chart.MultiChart.Ticker.GetVolumeCalculator(chart.Timeframe);
			for (int barIndex = 0; barIndex < bars.Length; barIndex++)
			{
				Bar bar = bars[barIndex];
				if (bar.Volume == 0)
					bar.Volume = vc[bar.DateTime];

				double p = ChartObject.GetPriceFromSource(bar, Source);
				ma.Add(p);

				// Example: volume 1000 and an average moving from 1.2000 to 1.2010 give 1000 ×
				// 0.0010 = 1.0.
				double value = bar.Volume * (ma.Output - prevMa);
				// Values are NA up to and including bar Period, so the first plotted bar is index
				// Period + 1.
				values[barIndex] = (barIndex > Period ? value : NA);

				// prevMa is updated only after the value is computed, so the next bar measures its
				// change from this bar's average.
				prevMa = ma.Output;
			}

			yield return new Primitive_Lines(chart, gdi.Pen(Color, Thickness, Style), ToPoints(times, values));
		}

		public override string ToString()
		{
			return Format.R("Force Index ({0})", Format.ToInvariantString(Period));
		}
	}
}
