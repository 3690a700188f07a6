/*
 * Computes MACD from the chosen price source and draws it as a histogram with a signal curve on
 * top. Each bar's price feeds a fast and a slow exponential moving average. Their difference is
 * both stored as the main value and fed to a simple moving average, whose output becomes the
 * signal. Both arrays are aligned with the bar times and are filled in a single pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvlaLia.Analysis.Calculators;

namespace EvlaLia.Windows.Charts.Indicators {
	//https://admiralmarkets.com/education/articles/forex-indicators/macd-indicator
	[Indicator("MACD")]
	public class Indicator_MACD : Indicator {
		[Editors.Attributes.IntProperty("FastEMA", "FastEMA", true, MinValue = 2)]
		public int FastEMA = 12;
		[Editors.Attributes.IntProperty("SlowEMA", "SlowEMA", true, MinValue = 2)]
		public int SlowEMA = 26;
		[Editors.Attributes.IntProperty("MACDSMA", "MACD SMA", true, MinValue = 2)]
		public int MACDSMA = 9;

		/// <summary>
		/// Not initialised, so it starts as the enum's default member.
		/// </summary>
		[Editors.Attributes.EnumProperty("Source", "Source")]
		public Sources Source;

		[Editors.Attributes.ColorProperty("MainColor", "Main Color")]
		public Color MainColor = Color.Silver;
		[Editors.Attributes.IntProperty("MainThickness", "Main Thickness", true, MinValue = 1)]
		public int MainThickness = 2;

		[Editors.Attributes.ColorProperty("SignalColor", "Signal Color")]
		public Color SignalColor = Color.Red;
		[Editors.Attributes.IntProperty("SignalThickness", "Signal Thickness", true, MinValue = 1)]
		public int SignalThickness = 1;
		[Editors.Attributes.EnumProperty("SignalStyle", "Signal Style")]
		public LineStyles SignalStyle = LineStyles.Dash;
		/// <summary>
		/// Also left at the enum's default, unlike SignalStyle.
		/// </summary>
		[Editors.Attributes.EnumProperty("MainStyle", "Main Style")]
		public LineStyles MainStyle;

		/// <summary>
		/// Takes the largest period, even though the signal average only starts receiving values
		/// once the EMAs run.
		/// </summary>
		public override int MinBarCount => Math.Max(FastEMA, Math.Max(SlowEMA, MACDSMA));

		public override IEnumerable<Primitives.Primitive> Primitives(Chart chart, GDI gdi) {
			var bars = chart.MultiChart.Bars;
			var dateTimes = bars.Select(x => x.DateTime).ToArray();

			var lineDatas = new double[dateTimes.Length];
			var signalValues = new double[dateTimes.Length];

			var mFast = new MovingAverage(FastEMA, MovingAverage.Methods.Exponential);
			var mSlow = new MovingAverage(SlowEMA, MovingAverage.Methods.Exponential);
			var macdSMA = new MovingAverage(MACDSMA, MovingAverage.Methods.Simple);

			for (var i = 0; i < bars.Length; i++) {
				var value = ChartObject.GetPriceFromSource(bars[i], Source);
				mFast.Add(value);
				mSlow.Add(value);
				// Main line: fast EMA minus slow EMA at this bar. With the defaults, 12-period
				// minus 26-period.
				var macd = mFast.Output - mSlow.Output;
				// Must be added before Output is read, so the signal includes the current bar.
				macdSMA.Add(macd);
				lineDatas[i] = macd;
				signalValues[i] = macdSMA.Output;
			}

			// The main line is drawn as bars and the signal as a curve, each with its own pen and
			// style.
			yield return new Primitives.Primitive_Bars(chart, gdi.Pen(MainColor, MainThickness, MainStyle), ToPoints(dateTimes, lineDatas));
			yield return new Primitives.Primitive_Curve(chart, gdi.Pen(SignalColor, SignalThickness, SignalStyle), ToPoints(dateTimes, signalValues));
		}
		public override string ToString() {
			return "MACD";
		}
	}
}
