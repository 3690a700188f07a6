/*
 * Draws one moving average curve of a chosen bar price over the chart's bars. MovingAverage
 * computes the values from GetPriceFromSource for each bar. ShiftPoints pairs them with bar dates,
 * offset by Shift. MinBarCount equals Period, so a chart needs at least Period bars.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{

	[Indicator("Moving Average")]
	public class Indicator_MovingAverage : Indicator
	{
		/// <summary>
		/// Editor limits keep Period at least 2 and Thickness at least 1; Shift has no bound.
		/// </summary>
		[IntProperty("Period", "Period", true, MinValue = 2)]
		public int Period = 20;

		[ColorProperty("Color", "Color")]
		public Color Color = Color.Red;

		[IntProperty("Thickness", "Thickness", true, MinValue = 1)]
		public int Thickness = 1;

		[IntProperty("Shift", "Shift", true)]
		public int Shift;

		[EnumProperty("Style", "Style")]
		public LineStyles Style;

		[EnumProperty("Source", "Source")]
		public Sources Source;

		[EnumProperty("Method", "Method")]
		public MovingAverage.Methods Method;

		public override int MinBarCount { get { return Period; } }

		public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
		{
			var dates = chart.MultiChart.Bars.Select(x => x.DateTime).ToArray();
			// Values come out in bar order, so each one lines up with the date at the same index
			// in dates.
			var values = new MovingAverage(Period, Method).Calculate(chart.MultiChart.Bars.Select(bar => GetPriceFromSource(bar, Source))).ToArray();
			var ps = ShiftPoints(chart.MultiChart, dates, values, Shift);
			yield return new Primitive_Curve(chart, gdi.Pen(Color, Thickness, Style), ps);
		}

		public override string ToString()
		{
			// The label combines the method's enum name with the period in invariant format.
			return (Method.ToString("F") + " Moving Average ({0})").R(Period.ToInvariantString());
		}
	}
}
