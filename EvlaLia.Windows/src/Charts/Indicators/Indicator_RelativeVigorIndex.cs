/*
 * Draws the Relative Vigor Index and its signal line as two curves. Each bar's close minus open
 * and its high minus low are smoothed by symmetrical moving averages over Period, and their ratio
 * is the RVI. A 4-bar symmetrical average of the RVI gives the signal line. The RVI curve is
 * yielded before the signal curve.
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
	[Indicator("Relative Vigor Index")]
	public class Indicator_RelativeVigorIndex : Indicator
	{
		[IntProperty("Period", "Period", true, MinValue = 2)]
		public int Period = 10;
		[ColorProperty("RVIColor", "RVI Color")]
		public Color RVIColor = Color.Green;
		[IntProperty("RVIThickness", "RVI Thickness", true, MinValue = 1)]
		public int RVIThickness = 1;
		[EnumProperty("RVIStyle", "RVI Style")]
		public LineStyles RVIStyle;
		[ColorProperty("SignalLineColor", "Signal Line Color")]
		public Color SignalLineColor = Color.Red;
		[IntProperty("SignalLineThickness", "Signal Line Thickness", true, MinValue = 1)]
		public int SignalLineThickness = 1;
		[EnumProperty("SignalLineStyle", "Signal Line Style")]
		public LineStyles SignalLineStyle;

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
			double[] rvis = new double[times.Length];
			double[] signalValues = new double[times.Length];

			MovingAverage maNum = new MovingAverage(Period, MovingAverage.Methods.Symmetrical);
			MovingAverage maDen = new MovingAverage(Period, MovingAverage.Methods.Symmetrical);
			// The signal window length is fixed at 4 and does not follow Period.
			MovingAverage ma4 = new MovingAverage(4, MovingAverage.Methods.Symmetrical);

			for (int barIndex = 0; barIndex < bars.Length; barIndex++)
			{
				Bar bar = bars[barIndex];

				maNum.Add(bar.Close - bar.Open);
				maDen.Add(bar.High - bar.Low);

				// A zero averaged range gives NA instead of dividing by zero. Example: an averaged
				// body of 0.002 over an averaged range of 0.008 gives 0.25.
				double rvi = (maDen.Output != 0 ? maNum.Output / maDen.Output : NA);
				// Only values that compare unequal to NA are added to the signal average.
				if (rvi != NA)
					ma4.Add(rvi);

				// The signal is read on every bar, including bars whose RVI was not added to it.
				double signalLine = ma4.Output;

				rvis[barIndex] = rvi;
				signalValues[barIndex] = signalLine;
			}

			yield return new Primitive_Curve(chart, gdi.Pen(RVIColor, RVIThickness, RVIStyle), ToPoints(times, rvis));
			yield return new Primitive_Curve(chart, gdi.Pen(SignalLineColor, SignalLineThickness, SignalLineStyle), ToPoints(times, signalValues));
		}

		public override string ToString()
		{
			return Format.R("Relative Vigor Index ({0})", Format.ToInvariantString(Period));
		}
	}
}
