using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// It draws a curve on the chart
    /// </summary>
    public class Primitive_Curve : Primitive
    {
        /// <summary>
        /// Draws the curve as a Pen object
        /// </summary>
        public readonly Pen Pen;
        /// <summary>
        /// Array of points in the curve
        /// </summary>
        public readonly PointF[] Points;

        /// <summary>
        /// It creates a curve in the chart given a set of points
        /// </summary>
        /// <param name="chart">The chart to draw the curve in</param>
        /// <param name="pen">The pen to use when drawing the curve</param>
        /// <param name="points">The set of points representing the curve</param>
        public Primitive_Curve(Chart chart, Pen pen, IEnumerable<KeyValuePair<DateTime, double>> points)
            : base(chart)
        {
            Pen = pen;
            Clipped = true;
            // Points are converted to screen coordinates here and stored as PointF for DrawCurve.
            Points = MinMax(points).Select(point => new Point(chart.MultiChart.DateTimeToX(point.Key), chart.ValueToY(point.Value))).Select(point => new PointF(chart.MultiChart.XToScreen(point.X), chart.YToScreen(point.Y))).ToArray();
        }

        /// <summary>
        /// It is used to draw the curve on the chart
        /// </summary>
        public override void Draw(GDI gdi)
        {
            // DrawCurve needs at least two points. With n points, n - 1 segments from offset 0
            // cover the whole series.
            if (Points.Length > 1)
            {
                using (AntiAliasing(gdi, true))
                using (Clipping(gdi))
                {
                    // A failing DrawCurve call is ignored, so the curve is skipped for that frame
                    // and the error does not leave Draw.
                    try
                    {
                        gdi.Surface.DrawCurve(Highlight(gdi, Pen), Points, 0, Points.Length - 1, (float)Program.Settings.CurveTension);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// It uses the mouse in a hit test for the curve
        /// </summary>
        /// <param name="point">The mouse pointer</param>
        /// <returns>It returns true if the mouse cursor hits the curve</returns>
        public override bool HitTest(Point point)
        {
            // Only the sample points are tested, truncated to whole pixels; the arcs drawn between
            // them do not count.
            foreach (PointF pt in Points)
            {
                if (PointHitTest(new Point((int)pt.X, (int)pt.Y), point))
                    return true;
            }

            return false;
        }
    }
}
