using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvlaLia.Windows.Charts.Data;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// Represents the Trend primitive
    /// </summary>
    public class Primitive_TrendLine : Primitive
    {
        /// <summary>
        /// Determines the Pen used to draw the Trend primitive
        /// </summary>
        public readonly Pen Pen;

        /// <summary>
        /// First trend point in chart coordinates
        /// </summary>
        public readonly Point Point1;

        /// <summary>
        /// Second trend point in chart coordinates
        /// </summary>
        public readonly Point Point2;

        /// <summary>
        /// Defines if the line extends through the screen to the left of Point1
        /// </summary>
        public bool LeftRay;

        /// <summary>
        /// Defines if the line extends through the screen to the right of Point2
        /// </summary>
        public bool RightRay = true;

        /// <summary>
        /// Shows a comment for the trend line at the right
        /// </summary>
        public string RightComment;

        /// <summary>
        /// Font used to draw the comment
        /// </summary>
        public Font RightCommentFont;

        /// <summary>
        /// Font color of the comment
        /// </summary>
        public Color RightCommentColor;

        /// <summary>
        /// It creates a Trend line primitive
        /// </summary>
        /// <param name="chart">Related chart</param>
        /// <param name="pen">Pen to draw the objects</param>
        /// <param name="point1">Point number 1</param>
        /// <param name="point2">Point number 2</param>
        public Primitive_TrendLine(Chart chart, Pen pen, Point point1, Point point2)
            : base(chart)
        {
            AntiAlias = true;
            Clipped = true;
            Pen = pen;
            // Points are kept in chart coordinates. Draw converts them to screen, and
            // DetailedHitTest converts the mouse with Chart.ScreenToClient.
            Point1 = point1;
            Point2 = point2;
        }

        /// <summary>
        /// It creates a Trend line primitive
        /// </summary>
        /// <param name="chart">Related chart</param>
        /// <param name="pen">Pen to draw the chart objects</param>
        /// <param name="dateTime1">Point number 1 in time term</param>
        /// <param name="price1">Point number 1 in number term</param>
        /// <param name="dateTime2">Point number 2 in time term</param>
        /// <param name="price2">Point number 2 in number term</param>
        public Primitive_TrendLine(Chart chart, Pen pen, DateTime dateTime1, double price1, DateTime dateTime2, double price2)
            : this(chart, pen, new Point(chart.MultiChart.DateTimeToX(dateTime1), chart.ValueToY(price1)), new Point(chart.MultiChart.DateTimeToX(dateTime2), chart.ValueToY(price2)))
        {
        }

        /// <summary>
        /// The primitive's drawing procedure
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            // Ignore undefined points to avoid line drawing errors
            if (Point1.Y == int.MinValue || Point2.Y == int.MinValue)
                return;

            // This works on a float copy so the rays and the clipping never change Point1 and
            // Point2.
            Line line = new Line()
            {
                Point1 = new PointF(Point1.X, Point1.Y),
                Point2 = new PointF(Point2.X, Point2.Y),
            };

            // The line is infinite through the chart window, so
            // calculate out of window points with the same slope.
            if (LeftRay) line.AddLeftRay(Chart.Rect);
            // The rays are added before Clip, so the clip works on the extended line. When Clip
            // fails, nothing is drawn.
            if (RightRay) line.AddRightRay(Chart.Rect);

            // Remove any exceding point to avoid line drawing errors
            if (line.Clip(Chart.Rect) == false)
                return;

            // Anti-aliasing is used only when Line.IsStraight is false.
            using (Clipping(gdi))
            using (AntiAliasing(gdi, !line.IsStraight))
            {
                // Draw errors are swallowed, so a bad line is skipped for this frame and the error
                // does not leave Draw.
                try
                {
                    // Line coordinates are truncated to ints before the screen conversion.
                    gdi.Surface.DrawLine(
                        Highlight(gdi, Pen),
                        MultiChart.XToScreen((int)line.Point1.X),
                        Chart.YToScreen((int)line.Point1.Y),
                        MultiChart.XToScreen((int)line.Point2.X),
                        Chart.YToScreen((int)line.Point2.Y));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The primitive's hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            return (DetailedHitTest(point) != HitTestResults.None);
        }

        /// <summary>
        /// Detailed hit test procedure
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>If a mouse cursor hits the extendline, it returns the part that it is hitting</returns>
        public HitTestResults DetailedHitTest(Point point)
        {
            // Hit test - point 1
            if (PointHitTest(Point1, Chart.ScreenToClient(point)))
                return HitTestResults.Point1;

            // Hit test - point 2
            if (PointHitTest(Point2, Chart.ScreenToClient(point)))
                return HitTestResults.Point2;

            // Hit test - line
            if (HitTest(Point1, Point2, Chart.ScreenToClient(point)))
                return HitTestResults.Middle;

            // Both handles are tested before the line, so a click near an end reports that end
            // rather than Middle.
            return HitTestResults.None;
        }

        /// <summary>
        /// The line primitive's hit test procedure that uses the mouse.
        /// It checks if the mouse scans a point located in this line
        /// </summary>
        /// <param name="lineStart">Line start point for the hit test</param>
        /// <param name="lineEnd">Line end point for the hit test</param>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        private bool HitTest(Point lineStart, Point lineEnd, Point point)
        {
            int x1 = lineStart.X;
            int y1 = lineStart.Y;
            int x2 = lineEnd.X;
            int y2 = lineEnd.Y;

            // A vertical segment has no slope, so its middle never hits; only its end handles can
            // select it.
            if (x1 == x2) return false;

            if (x1 > x2)
            {
                Swap(ref x1, ref x2);
                Swap(ref y1, ref y2);
            }

            // Slope and intercept of the segment. Example: (0, 0) to (100, 50) gives m = 0.5 and b
            // = 0, so at x 40 the line sits at y 20. With sensitivity 4, the mouse hits for y from
            // 17 to 23.
            double m = (y1 - y2) / (double)(x1 - x2);
            double b = y1 - m * x1;

            int y = (int)(m * point.X + b);

            // Simpler version to check if it hits
            if (y > point.Y - Chart.MultiChart.ScaledMouseSensitivity && y < point.Y + Chart.MultiChart.ScaledMouseSensitivity)
            {
                // After the swap x1 is the left end and x2 the right end. A right ray therefore
                // accepts any x from the left end onward, and a left ray any x up to the right
                // end.
                if ((point.X >= x1) && (point.X <= x2))
                    return true;

                if (RightRay && point.X >= x1) // Hit test beyond the right
                    return true;

                if (LeftRay && point.X <= x2) // Hit test beyond the left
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
            // Ignore undefined points to avoid line drawing errors
            if (Point1.Y == int.MinValue || Point2.Y == int.MinValue)
                return false;

            // This repeats the ray and clip steps of Draw, so the extended line is what gets
            // tested. A line clipped away entirely cannot be selected.
            Line line = new Line()
            {
                Point1 = new PointF(Point1.X, Point1.Y),
                Point2 = new PointF(Point2.X, Point2.Y),
            };

            // The line is infinite through the chart window, so
            // calculate out of window points with the same slope.
            if (LeftRay) line.AddLeftRay(Chart.Rect);
            if (RightRay) line.AddRightRay(Chart.Rect);

            // Remove any exceding point to avoid line drawing errors
            if (line.Clip(Chart.Rect) == false)
                return false;

            return line.IntersectsWith(rectangle);
        }

        /// <summary>
        /// It is the enum definition of the hit test procedure that
        /// is based on the mouse position while it scans the chart
        /// </summary>
        public enum HitTestResults
        {
            /// <summary>
            /// None must stay 0 so the default value of the enum means no hit.
            /// </summary>
            None = 0,
            Point1 = 1,
            Point2 = 2,
            Middle = 3,
        }
    }
}
