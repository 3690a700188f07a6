/*
 * Fills a polygon with a semi-transparent version of its colour, anti-aliased and clipped when
 * Clipped is set. Points given as chart X/Y are converted to screen coordinates once, at
 * construction, and the date/price overload first maps each pair to chart X/Y. Rectangle hit tests
 * check each edge, including the closing edge back to the first point, and point hit tests report
 * the vertices.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using EvlaLia.Windows.Charts.Data;

namespace EvlaLia.Windows.Charts.Primitives
{
	/// <summary>Class used to draw polygons on charts</summary>
	public class Primitive_Polygon : Primitive
	{
		public readonly Color Color;
		public readonly Point[] Points;

		public Primitive_Polygon(Chart chart, Color color, IEnumerable<Point> points)
			: base(chart)
		{
			Color = color;
			Points = points.Select(point => new Point(chart.MultiChart.XToScreen(point.X), chart.YToScreen(point.Y))).ToArray();
		}

		public Primitive_Polygon(Chart chart, Color color, IEnumerable<KeyValuePair<System.DateTime, double>> points)
			: this(chart, color, points.Select(x => new Point(chart.MultiChart.DateTimeToX(x.Key), chart.ValueToY(x.Value))).ToArray())
		{ }

		public override void Draw(GDI gdi)
		{
			// A Y below -100000 or an empty list skips drawing, and an OverflowException from
			// FillPolygon is swallowed so the rest of the frame still draws.
			if (Points.Any(point => point.Y < -100000))
				return;
			if (Points.Length == 0)
				return;
			var brush = Highlight(gdi, gdi.SolidBrush(SemiTransparentFill(Color)));

			using (AntiAliasing(gdi, true))
			using (Clipping(gdi))
				try { gdi.Surface.FillPolygon(brush, Points); }
				catch (System.OverflowException) { return; }
		}
		public enum HitTestResults { None, Point, Middle }
		public HitTestResults DetailedHitTest(Point point)
		{
			foreach (var p in Points)
				if (PointHitTest(p, point))
					return HitTestResults.Point;
			if (IsInPolygon(Points, point))
				return HitTestResults.Middle;
			return HitTestResults.None;
		}
		protected static bool IsInPolygon(Point[] poly, Point point)
		{
			return false;
		}
		public override bool HitTest(Point point)
		{
			return DetailedHitTest(point) != HitTestResults.None;
		}

		/// <summary>
		/// Yields consecutive edges plus a closing edge from the first point to the last; a single
		/// point yields one zero-length edge.
		/// </summary>
		IEnumerable<Line> Lines
		{
			get
			{
				if (Points.Length == 0)
					yield break;
				for (int i = 0; i < Points.Length - 1; i++)
					yield return new Line { Point1 = Points[i], Point2 = Points[i + 1] };
				yield return new Line { Point1 = Points[0], Point2 = Points[Points.Length - 1] };
			}
		}
		public override bool HitTest(Rectangle rectangle)
		{
			foreach (var line in Lines)
				if (line.IntersectsWith(rectangle))
					return true;
			return false;
		}
	}
}
