/*
 * Draws a horizontal line at a price that starts at an anchor point and runs to the pane's right
 * edge, left edge or both, as RightRay and LeftRay say, and when it runs right it labels the price
 * in a filled box just past the pane's right edge. Point1 and Point2 compute the visible ends and
 * return null when the anchor is off the pane on the side the ray does not extend toward; Draw and
 * the hit tests stop in that case. Hit tests tell the anchor apart from the line body.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace EvlaLia.Windows.Charts.Primitives
{
	/// <summary>Class for drawing a horizontal ray</summary>
	public class Primitive_HorizontalRay : Primitive
	{
		public readonly Pen Pen;
		public readonly Point Point;
		/// <summary>
		/// The right-hand label shows it. A ray built from a point takes the price at the point's Y.
		/// </summary>
		public readonly double Price;
		public bool LeftRay;
		public bool RightRay = true;
		public string RightComment;
		public Font RightCommentFont;
		public Color RightCommentColor;

		public Primitive_HorizontalRay(Chart chart, Pen pen, Point point)
			: base(chart)
		{
			AntiAlias = true;
			Clipped = true;
			Point = point;
			Pen = pen;
			Price = chart.YToValue(point.Y);
		}

		/// <summary>Creates a new horizontal ray primitive</summary>
		/// <param name="chart">Chart grid pane</param>
		/// <param name="pen">Ray pen</param>
		/// <param name="dateTime">Time where the ray starts</param>
		/// <param name="price">Price level of the ray</param>
		public Primitive_HorizontalRay(Chart chart, Pen pen, DateTime dateTime, double price)
			: this(chart, pen, new Point(chart.MultiChart.DateTimeToX(dateTime), chart.ValueToY(price)))
		{
			// Keeps the exact price rather than the value the chained constructor reads back from
			// the rounded pixel Y.
			Price = price;
		}

		Point? Point1
		{
			get
			{
				// For example, an anchor left of the pane with RightRay false leaves nothing
				// visible, so both ends are null.
				if (Point.X < Chart.Rect.Left && !RightRay)
					return null;
				if (Point.X > Chart.Rect.Right && !LeftRay)
					return null;
				return new Point(LeftRay ? Chart.Rect.Left : Point.X, Point.Y);
			}
		}
		Point? Point2
		{
			get
			{
				if (Point.X < Chart.Rect.Left && !RightRay)
					return null;
				if (Point.X > Chart.Rect.Right && !LeftRay)
					return null;
				return new Point(RightRay ? Chart.Rect.Right : Point.X, Point.Y);
			}
		}
		public override void Draw(GDI gdi)
		{
			if (!Point1.HasValue)
				return;
			if (!Point2.HasValue)
				return;
			using (Clipping(gdi))
				Chart.DrawLine(gdi, Highlight(gdi, Pen), Point1.Value.X, Point1.Value.Y, Point2.Value.X, Point2.Value.Y);
			if (RightRay)
			{
				var text = Chart.ValueToString(Price);
				var size = gdi.MeasureString(text, MultiChart.Settings.ChartFont, false);
				var point = new Point(MultiChart.XToScreen(Point.X), Chart.YToScreen(Point.Y));

				var brush = Highlight(gdi, gdi.SolidBrush(Pen.Color));
				// The label box runs from Chart.Rect.Width + 5 to that plus the text width and is
				// centred vertically on the anchor's screen Y.
				MultiChart.FillRectangle(gdi, brush, Chart.Rect.Width + 5, MultiChart.ScreenToY(point.Y - size.Height / 2), Chart.Rect.Width + 5 + size.Width, MultiChart.ScreenToY(point.Y + size.Height / 2));
				MultiChart.DrawText(gdi, Chart.Settings.ChartFont, HighlightText(gdi, MultiChart.Settings.Colors.DrawingToolTextColor), Chart.Rect.Width + 5, MultiChart.ScreenToY(point.Y - size.Height / 2), text);
			}
		}

		public override bool HitTest(Point point)
		{
			return DetailedHitTest(point) != HitTestResults.None;
		}

		public enum HitTestResults { None, Point, Middle }
		public HitTestResults DetailedHitTest(Point point)
		{
			// The incoming point is converted to client coordinates and tested against the anchor
			// before the segment test, so a press on the anchor reports Point rather than Middle.
			if (PointHitTest(Point, Chart.ScreenToClient(point)))
				return HitTestResults.Point;
			if (!Point1.HasValue || !Point2.HasValue)
				return HitTestResults.None;
			// A temporary Primitive_Line over the visible ends does the segment test.
			if (new Primitive_Line(Chart, Pen, Point1.Value, Point2.Value).HitTest(point))
				return HitTestResults.Middle;
			return HitTestResults.None;
		}

		public override bool HitTest(Rectangle rectangle)
		{
			return DetailedHitTest(rectangle) != HitTestResults.None;
		}

		/// <summary>
		/// Rectangle tests have no anchor case; only the segment counts.
		/// </summary>
		public HitTestResults DetailedHitTest(Rectangle rectangle)
		{
			if (!Point1.HasValue || !Point2.HasValue)
				return HitTestResults.None;
			if (new Primitive_Line(Chart, Pen, Point1.Value, Point2.Value).HitTest(rectangle))
				return HitTestResults.Middle;
			return HitTestResults.None;
		}
	}
}
