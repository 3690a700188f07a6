/*
 * Draws the stochastic oscillator as a main curve and a signal curve. A moving minimum of lows and
 * a moving maximum of highs over KPeriod place each close within its recent range as raw %K. A
 * moving average of length Slowing smooths this into the main line. A second average of length
 * DPeriod, taken over the main line, gives the signal. Both averages use the chosen Method, and
 * the main curve is yielded first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;

namespace EvlaLia.Windows.Charts.Indicators
{
	[Indicator("Stochastic Oscillator")]
	public class Indicator_StochasticOscillator : Indicator
	{
		[IntProperty("KPeriod", "%K period", true, MinValue = 1)]
		public int KPeriod = 5;
		[IntProperty("DPeriod", "%D period", true, MinValue = 1)]
		public int DPeriod = 3;
		[IntProperty("Slowing", "Slowing", true, MinValue = 1)]
		public int Slowing = 3;
		[EnumProperty("Method", "Method")]
		public MovingAverage.Methods Method;
		[ColorProperty("MainColor", "Main Color")]
		public Color MainColor = Color.LightSeaGreen;
		[IntProperty("MainThickness", "Main Thickness", true, MinValue = 1)]
		public int MainThickness = 1;
		[EnumProperty("MainStyle", "Main Style")]
		public LineStyles MainStyle;
		[ColorProperty("SignalColor", "Signal Color")]
		public Color SignalColor = Color.Red;
		[IntProperty("SignalThickness", "Signal Thickness", true, MinValue = 1)]
		public int SignalThickness = 1;
		[EnumProperty("SignalStyle", "Signal Style")]
		public LineStyles SignalStyle = LineStyles.Dash;

		public override int MinBarCount
		{
			get
			{
				// The indicator needs as many bars as its longest window. Example: KPeriod 5,
				// DPeriod 3 and Slowing 3 give 5.
				return Math.Max(KPeriod, Math.Max(DPeriod, Slowing));
			}
		}

		public override IEnumerable<Primitive> Primitives(Chart chart, GDI gdi)
		{
			Bar[] bars = chart.MultiChart.Bars;
			DateTime[] times = bars.Select(x => x.DateTime).ToArray();
			double[] mainValues = new double[times.Length];
			double[] signalValues = new double[times.Length];

			// Two MovingMinMax windows are kept: one is fed lows and read for Min, the other is
			// fed highs and read for Max.
			MovingMinMax movingMinMaxL = new MovingMinMax(KPeriod);
			MovingMinMax movingMinMaxH = new MovingMinMax(KPeriod);

			MovingAverage maK = new MovingAverage(Slowing, Method);
			MovingAverage maD = new MovingAverage(DPeriod, Method);

			for (int barIndex = 0; barIndex < bars.Length; barIndex++)
			{
				Bar bar = bars[barIndex];

				movingMinMaxL.Add(bar.Low);
				movingMinMaxH.Add(bar.High);

				// Raw %K is the close's place in the KPeriod low-high range. Example: low 1.2000,
				// high 1.2100, close 1.2075 gives 75.
				// A flat range gives 100, since the close then sits at the high.
				double range = movingMinMaxH.Max - movingMinMaxL.Min;
				double k = range > 0 ? (bar.Close - movingMinMaxL.Min) / range * 100 : 100;

				// k is overwritten with the smoothed value, so both the main line and the %D
				// average work on slowed %K rather than the raw value.
				maK.Add(k);
				k = maK.Output;

				// Example: main values 60, 70 and 80 with DPeriod 3 and a simple average give a
				// signal of 70.
				maD.Add(k);
				double d = maD.Output;

				mainValues[barIndex] = k;
				signalValues[barIndex] = d;
			}

			yield return new Primitive_Curve(chart, gdi.Pen(MainColor, MainThickness, MainStyle), ToPoints(times, mainValues));
			yield return new Primitive_Curve(chart, gdi.Pen(SignalColor, SignalThickness, SignalStyle), ToPoints(times, signalValues));
		}

		public override string ToString()
		{
			// The label stays fixed and, unlike the other indicators here, shows none of the
			// periods.
			return "Stochastic Oscillator";
		}
	}
}
