/*
 * Draws a standard deviation curve. The chosen source price of every bar is passed in one batch to
 * a StandardDeviation calculator built from Period and Method. The results are plotted against the
 * bar times through ShiftPoints, using the Shift setting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
	[Indicator("Standard Deviation")]
	public class Indicator_StandardDeviation : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 2)]
		public int Period = 20;
		[EnumProperty("Source", "Source")]
		public ChartObject.Sources Source;
		[EnumProperty("Method", "Method")]
		public MovingAverage.Methods Method;
		[ColorProperty("Color", "Color")]
		public Color Color = Color.MediumSeaGreen;
		[IntProperty("Thickness", "Thickness", true, MinValue = 1)]
		public int Thickness = 1;
		[EnumProperty("Style", "Style")]
		public LineStyles Style;
		/// <summary>
		/// Shift sets no MinValue, unlike the other integer settings here, and it defaults to 0.
		/// </summary>
		[IntProperty("Shift", "Shift", true)]
		public int Shift = 0;

		public override int MinBarCount
		{
			get
			{
				return Period;
			}
		}

		public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
		{
			DateTime[] times = chart.MultiChart.Bars.Select(x => x.DateTime).ToArray();
			// Select builds the price sequence lazily, and ToArray forces the calculator's output
			// into an array before it is paired with times. A new calculator is built on each
			// enumeration.
			double[] values = new StandardDeviation(Period, Method).Calculate(chart.MultiChart.Bars.Select(bar => ChartObject.GetPriceFromSource(bar, Source))).ToArray();

			yield return new Primitive_Curve(chart, gdi.Pen(Color, Thickness, Style), ShiftPoints(chart.MultiChart, times, values, Shift));
		}

		public override string ToString()
		{
			return Format.R("Standard Deviation ({0})", Format.ToInvariantString(Period));
		}
	}
}
