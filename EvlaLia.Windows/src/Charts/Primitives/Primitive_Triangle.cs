using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvlaLia.Windows.Charts.Data;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// Represents a solid triangle with a hit test for chart drawings using the mouse
    /// </summary>
    public class Primitive_Triangle : Primitive
    {
        /// <summary>
        /// The primitive's triangle color
        /// </summary>
        public readonly Color Color;

        /// <summary>
        /// The point number 1 to create a simple triangle primitive
        ///   - You also can see available chart features for primitives
        ///     of this type in the Drawing Tools form
        /// </summary>
        public readonly Point Point1;

        /// <summary>
        /// The point number 2 to create a simple triangle primitive
        ///   - You also can see available chart features for primitives
        ///     of this type in the Drawing Tools form
        /// </summary>
        public readonly Point Point2;

        /// <summary>
        /// The point number 3 to create a simple triangle primitive
        ///   - You also can see available chart features for primitives
        ///     of this type in the Drawing Tools form
        /// </summary>
        public readonly Point Point3;

        /// <summary>
        /// Shows or hides solid form of the triangle
        /// </summary>
        public bool Filled = true;

        /// <summary>
        /// It creates new triangle, the chart feature that represents
        /// Forex chart technical indicator
        /// </summary>
        /// <param name="chart">Related chart</param>
        /// <param name="color">Related color of the indicator</param>
        /// <param name="point1">Point number 1</param>
        /// <param name="point2">Point number 2</param>
        /// <param name="point3">Point number 3</param>
        public Primitive_Triangle(Chart chart, Color color, Point point1, Point point2, Point point3)
            : base(chart)
        {
            Color = color;
            // The constructor takes chart coordinates and stores screen coordinates, so Point1 to
            // Point3 are used directly by Draw and by the hit tests.
            Point1 = new Point(chart.MultiChart.XToScreen(point1.X), chart.YToScreen(point1.Y));
            Point2 = new Point(chart.MultiChart.XToScreen(point2.X), chart.YToScreen(point2.Y));
            Point3 = new Point(chart.MultiChart.XToScreen(point3.X), chart.YToScreen(point3.Y));
        }

        /// <summary>
        /// It also creates new triangle, but using points in time and number terms
        /// </summary>
        /// <param name="chart">Related chart</param>
        /// <param name="color">Related color of the primitive</param>
        /// <param name="dateTime1">Point number 1 in time term</param>
        /// <param name="price1">Point number 1 in price term</param>
        /// <param name="dateTime2">Point number 2 in time term</param>
        /// <param name="price2">Point number 2 in price term</param>
        /// <param name="dateTime3">Point number 3 in time term</param>
        /// <param name="price3">Point number 3 in price term</param>
        public Primitive_Triangle(Chart chart, Color color, DateTime dateTime1, double price1, DateTime dateTime2, double price2, DateTime dateTime3, double price3)
            : this(chart, color, new Point(chart.MultiChart.DateTimeToX(dateTime1), chart.ValueToY(price1)), new Point(chart.MultiChart.DateTimeToX(dateTime2), chart.ValueToY(price2)), new Point(chart.MultiChart.DateTimeToX(dateTime3), chart.ValueToY(price3)))
        {
            // Only the time and price constructor passes its prices to MinMax; the point
            // constructor does not.
            MinMax(price1);
            MinMax(price2);
            MinMax(price3);
        }

        /// <summary>
        /// It is used to access a primitive's array
        /// </summary>
        private Point[] Points
        {
            get
            {
                // A new array is built on each read, in the vertex order given to FillPolygon and
                // DrawPolygon.
                return new Point[3] { Point1, Point2, Point3 };
            }
        }

        /// <summary>
        /// The primitive's drawing procedure.
        /// It draws the primitive's body
        /// </summary>
        /// <param name="gdi"></param>
        public override void Draw(GDI gdi)
        {
            // The fill uses a semi-transparent form of Color and the outline uses the plain Color.
            // Filled picks one of them, never both.
            SolidBrush brush = gdi.SolidBrush(SemiTransparentFill(Color));
            Pen pen = gdi.Pen(Color, DashStyle.Solid, 1);

            using (AntiAliasing(gdi, true))
            using (Clipping(gdi))
            {
                if (Filled)
                    gdi.Surface.FillPolygon(Highlight(gdi, brush), Points);
                else
                    gdi.Surface.DrawPolygon(Highlight(gdi, pen), Points);
            }
        }

        /// <summary>
        /// Detailed hit test procedure
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>If a mouse cursor hits the triangle, it returns the part that it is hitting</returns>
        public HitTestResults DetailedHitTest(Point point)
        {
            // Hit test - point 1
            if (PointHitTest(Point1, point))
                return HitTestResults.Point1;

            // Hit test - point 2
            if (PointHitTest(Point2, point))
                return HitTestResults.Point2;

            // Hit test - point 3
            if (PointHitTest(Point3, point))
                return HitTestResults.Point3;

            // Hit test - in all the triangle
            if (PointInTriangle(point, Point1, Point2, Point3))
                return HitTestResults.Middle;

            // The vertex tests run before the area test, so a click on a corner reports that
            // corner and not Middle. None comes only when all four tests fail.
            return HitTestResults.None;
        }

        /// <summary>
        /// It is the triangle hit test procedure. It is based on Barycentric Coordinates
        /// </summary>
        /// <param name="p">Mouse cursor position for the hit test</param>
        /// <param name="p0">Triangle point 1</param>
        /// <param name="p1">Triangle point 2</param>
        /// <param name="p2">Triangle point 3</param>
        /// <returns>Returns true if the mouse curso hits the triangle</returns>
        private static bool PointInTriangle(Point p, Point p0, Point p1, Point p2)
        {
            // Compute the unnormalized barycentric coordinates
            int s = p0.Y * p2.X - p0.X * p2.Y + (p2.Y - p0.Y) * p.X + (p0.X - p2.X) * p.Y;
            // s and t are the unnormalized weights of p against the edges p0-p2 and p0-p1. p is
            // inside when both share the sign of the area and their sum does not pass it. Example:
            // p0 (0,0), p1 (10,0), p2 (0,10) and p (2,2) give s = 20, t = 20 and area = 100, and
            // 40 <= 100 means inside. p (8,8) gives 80 + 80 = 160, which is outside.
            int t = p0.X * p1.Y - p0.Y * p1.X + (p0.Y - p1.Y) * p.X + (p1.X - p0.X) * p.Y;

            // Same sign?
            if ((s < 0) != (t < 0))
                return false;

            // Doubled signed area of the triangle
            int area = -p1.Y * p2.X + p0.Y * (p2.X - p1.X) + p0.X * (p1.Y - p2.Y) + p1.X * p2.Y;
            // The area sign follows the winding order of the three points, so both orders are
            // handled by flipping the comparisons. Points on an edge count as inside. A collinear
            // triangle, with area 0, only matches points where s and t are both zero.
            if (area >= 0)
                // Check if point is in triangle
                return (s >= 0) && (s + t <= area);
            else
                // Check if point is in triangle
                return (s <= 0) && (s + t >= area);
        }

        /// <summary>
        /// It is the triangle primitive simple hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            return (DetailedHitTest(point) != HitTestResults.None);
        }

        /// <summary>
        /// It always calculates all three lines for the hit test procedure
        /// </summary>
        private IEnumerable<Line> Lines
        {
            // The three edges are built anew on each enumeration. The third edge closes the
            // triangle from Point1 to Point3.
            get
            {
                // Line 1
                yield return new Line()
                {
                    Point1 = Point1,
                    Point2 = Point2,
                };

                // Line 2
                yield return new Line()
                {
                    Point1 = Point2,
                    Point2 = Point3,
                };

                // Line 3
                yield return new Line()
                {
                    Point1 = Point1,
                    Point2 = Point3,
                };
            }
        }

        /// <summary>
        /// The hit test procedure that uses the mouse
        /// </summary>
        /// <param name="rectangle">Rectangle for the hit test</param>
        /// <returns>Returns true if the rectangle hits at least one line of the primitive</returns>
        public override bool HitTest(Rectangle rectangle)
        {
            // Box selection tests only the three edges, not the filled area, and stops at the
            // first edge that meets the rectangle.
            foreach (var l in Lines)
                if (l.IntersectsWith(rectangle)) return true;

            return false;
        }

        /// <summary>
        /// It is the enum definition of the hit test procedure that 
        /// is based on the mouse position while it scans the chart
        /// </summary>
        public enum HitTestResults
        {
            /// <summary>
            /// None must stay 0, the default value of the enum, so an unset result reads as no hit.
            /// </summary>
            None = 0,
            Point1 = 1,
            Point2 = 2,
            Point3 = 3,
            Middle = 4
        }
    }
}
