/*
 * Marks a moment with a vertical line across the whole multi-chart and a date legend in a filled
 * box just below it. Draw and both hit tests recompute x from DateTime each time, and all of them
 * skip when DateTime is unset (MinValue) or DateTimeToX returns -1. Draw swallows any exception.
 */
using System;
using System.Drawing;
using EvlaLia.Windows.Charts.Data;

namespace EvlaLia.Windows.Charts.Primitives
{
	public class Primitive_VerticalLine : Primitive
	{
		public readonly Pen Pen;
		public readonly int X;
		public readonly DateTime DateTime;
		public bool DrawLine = true;
		public bool DrawLegend = true;

		Primitive_VerticalLine(Chart chart, Pen pen, int x)
			: base(chart)
		{
			Pen = pen;
			// Stored in screen coordinates; Draw and the hit tests do not read it.
			X = chart.MultiChart.XToScreen(x);
		}

		public Primitive_VerticalLine(Chart chart, Pen pen, DateTime dateTime)
			: this(chart, pen, chart.MultiChart.DateTimeToX(dateTime))
		{
			DateTime = dateTime;
		}

		public override void Draw(GDI gdi)
		{
			try
			{
				if (DateTime == System.DateTime.MinValue)
					return;
				var x = MultiChart.DateTimeToX(DateTime);
				if (x == -1)
					return;
				using (gdi.Surface.BeginLayer())
				{
					if (DrawLine)
						MultiChart.DrawLine(gdi, this.Pen, x, 1, x, MultiChart.ClientRect.Height + 3);
					if (DrawLegend)
					{
						var text = MultiChart.DateTimeToString(this.DateTime);
						var size = gdi.MeasureString(text, MultiChart.Settings.ChartFont, false);
						var sizeInterior = gdi.MeasureString(text, MultiChart.Settings.ChartFont, true);
						// The box width comes from the interior measurement, while the text is
						// centred by the full measurement, both around x.
						MultiChart.FillRectangle(gdi, gdi.SolidBrush(Pen.Color), x - sizeInterior.Width / 2, MultiChart.ClientRect.Height + 3, x + sizeInterior.Width / 2, MultiChart.ClientRect.Height + 3 + size.Height);
						MultiChart.DrawText(gdi, MultiChart.Settings.ChartFont, HighlightText(gdi, MultiChart.Settings.Colors.DrawingToolTextColor), x - size.Width / 2, MultiChart.ClientRect.Height + 3, text);
					}
				}
			}
			catch { }
		}

		public override bool HitTest(Point point)
		{
			if (this.DateTime == System.DateTime.MinValue)
				return false;
			var x = MultiChart.DateTimeToX(this.DateTime);
			if (x == -1)
				return false;
			// True when MultiChart.MousePoint.X lies strictly within ScaledMouseSensitivity of x.
			return MultiChart.MousePoint.X > x - Chart.MultiChart.ScaledMouseSensitivity && MultiChart.MousePoint.X < x + Chart.MultiChart.ScaledMouseSensitivity;
		}

		public override bool HitTest(Rectangle rectangle)
		{
			if (DateTime == System.DateTime.MinValue)
				return false;
			var x = Chart.MultiChart.DateTimeToX(this.DateTime);
			if (x == -1)
				return false;
			// Tests the same vertical segment Draw paints, from y 1 down to the client height plus
			// 3.
			return new Line { Point1 = new Point(x, 1), Point2 = new Point(x, MultiChart.ClientRect.Height + 3) }.IntersectsWith(rectangle);
		}
	}


}
