using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// Represents a Point primitive
    /// </summary>
    public class Primitive_Points : Primitive
    {
        /// <summary>
        /// Pen used to draw the points
        /// </summary>
        public readonly Pen Pen;
        /// <summary>
        /// The set of points
        /// </summary>
        public readonly Point[] Points;

        /// <summary>
        /// Creates a set of points drawn on a chart
        /// </summary>
        /// <param name="chart">Chart to draw in</param>
        /// <param name="pen">Pen to draw in</param>
        /// <param name="points">Set of points</param>
        public Primitive_Points(Chart chart, Pen pen, IEnumerable<KeyValuePair<DateTime, double>> points)
            : base(chart)
        {
            Pen = pen;
            Clipped = true;
            // Time and price go to chart coordinates and then to screen coordinates, so the stored
            // points are ready for drawing and hit tests.
            Points = MinMax(points).Select(point => new Point(chart.MultiChart.DateTimeToX(point.Key), chart.ValueToY(point.Value))).Select(point => new Point(chart.MultiChart.XToScreen(point.X), chart.YToScreen(point.Y))).ToArray();
        }

        /// <summary>
        /// The primitive's drawing procedure
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            SolidBrush b = gdi.SolidBrush(Highlight(gdi, Pen.Color));

            using (Clipping(gdi))
            {
                // Each point is a filled circle with radius Pen.Width. Example: width 3 at (100,
                // 50) fills a 6 by 6 box from (97, 47).
                foreach (Point point in Points)
                    gdi.Surface.FillEllipse(b, new Rectangle((int)(point.X - Pen.Width), (int)(point.Y - Pen.Width), (int)(Pen.Width) * 2, (int)(Pen.Width) * 2));
            }
        }

        /// <summary>
        /// The primitive's hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            // Only the stored points are tested; an empty set never hits.
            foreach (Point pt in Points)
            {
                if (PointHitTest(new Point(pt.X, pt.Y), point))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The hit test procedure that uses the mouse
        /// </summary>
        /// <param name="rectangle">Rectangle for the hit test</param>
        /// <returns>Returns true if the rectangle hits at least one line of the primitive</returns>
        public override bool HitTest(Rectangle rectangle)
        {
            foreach (Point pt in Points)
            {
                // Rectangle.Contains leaves out the right and bottom edges, so a point lying on
                // those edges is not selected.
                if (rectangle.Contains(pt))
                    return true;
            }

            return false;
        }
    }
}
