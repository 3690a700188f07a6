/*
 * Represents a straight segment whose two endpoints are converted to screen coordinates once at
 * construction, either from chart X/Y values or from date-time and price pairs. Drawing skips
 * segments lying wholly beyond one edge of the multi-chart area, orders the endpoints left to
 * right, clips them, and draws with optional anti-aliasing plus a comment at the right end. Hit
 * testing reports whether a point lands on either endpoint or on the segment, and whether a
 * rectangle intersects it.
 */
using EvlaLia.Windows.Charts.Data;
using System;
using System.Drawing;

namespace EvlaLia.Windows.Charts.Primitives
{
    public class Primitive_Line : Primitive
    {
        /// <summary>
        /// Endpoints are tested before the segment body, so a point near an endpoint reports Point1
        /// or Point2 rather than Middle.
        /// </summary>
        public enum HitTestResults
        {
            None = 0,
            Point1 = 1,
            Point2 = 2,
            Middle = 3
        }

        public readonly Pen Pen;
        public readonly Point Point1;
        public readonly Point Point2;

        public string RightComment;
        public System.Drawing.Font RightCommentFont;
        public Color RightCommentColor;

        public Primitive_Line(Chart chart, Pen pen, Point point1, Point point2)
            : base(chart)
        {
            Pen = pen;

            Point1 = new Point(
                chart.MultiChart.XToScreen(point1.X), 
                chart.YToScreen(point1.Y));

            Point2 = new Point(
                chart.MultiChart.XToScreen(point2.X),
                chart.YToScreen(point2.Y));
        }

        public Primitive_Line(Chart chart, Pen pen, DateTime dateTime1, double price1, DateTime dateTime2, double price2)
            : this(chart, pen, 
                new Point(chart.MultiChart.DateTimeToX(dateTime1), chart.ValueToY(price1)),
                new Point(chart.MultiChart.DateTimeToX(dateTime2), chart.ValueToY(price2)))
        {
            MinMax(price1);
            MinMax(price2);
        }

        public override void Draw(GDI gdi)
        {
            var clip = MultiChart.Rect;

            // When both endpoints lie past the same edge, no part of the segment can be visible. A
            // segment crossing the area diagonally still passes here and is left to the clipping
            // step.
            if (Point1.X < clip.Left && Point2.X < clip.Left)
                return;

            if (Point1.X > clip.Right && Point2.X > clip.Right)
                return;

            if (Point1.Y < clip.Top && Point2.Y < clip.Top)
                return;

            if (Point1.Y > clip.Bottom && Point2.Y > clip.Bottom)
                return;

            try
            {
                // Endpoints are passed left to right; when both have the same X, Point2 goes
                // first.
                if (Point1.X < Point2.X)
                    Draw(gdi, Point1.X, Point1.Y, Point2.X, Point2.Y);
                else
                    Draw(gdi, Point2.X, Point2.Y, Point1.X, Point1.Y);
            }
            catch
            {
            }
        }

        private void Draw(GDI gdi, int x1, int y1, int x2, int y2)
        {
            if (Point1.Y == int.MinValue || Point2.Y == int.MinValue)
                return;

            var line = new Line
            {
                Point1 = new PointF(x1, y1),
                Point2 = new PointF(x2, y2)
            };

            if (!line.Clip(MultiChart.Rect))
                return;

            // Anti-aliasing is requested only for segments that the Line type does not report as
            // straight.
            using (AntiAliasing(gdi, !line.IsStraight))
            using (Clipping(gdi))
            using (Transparent(Pen))
            {
                gdi.Surface.DrawLine(Highlight(gdi, Pen), (int)line.Point1.X, (int)line.Point1.Y, (int)line.Point2.X, (int)line.Point2.Y);

                if (RightComment.HasValue())
                {
                    var size = gdi.MeasureString(RightComment, RightCommentFont, false);
                    // The comment is right-aligned to the clipped end but never extends past the
                    // chart's right edge. It sits above the end by the text height plus 2 plus the
                    // pen width. Example: text 40x12, pen width 1, end at (300, 200) and chart
                    // right edge 250 give a box at (210, 185).
                    var rc = new Rectangle(Math.Min(Chart.Rect.Right, (int)line.Point2.X) - size.Width, (int)line.Point2.Y - size.Height - 2 - (int)Pen.Width, size.Width, size.Height);

                    MultiChart.DrawText(gdi, RightCommentFont, RightCommentColor, rc.X, rc.Y, RightComment);
                }
            }
        }

        public HitTestResults DetailedHitTest(Point point)
        {
            if (PointHitTest(Point1, point))
                return HitTestResults.Point1;

            if (PointHitTest(Point2, point))
                return HitTestResults.Point2;

            if (HitTest(Point1, Point2, point))
                return HitTestResults.Middle;

            return HitTestResults.None;
        }

        public override bool HitTest(Point point)
        {
            return DetailedHitTest(point) != HitTestResults.None;
        }

        private bool HitTest(Point lineStart, Point lineEnd, Point point)
        {
            var sensitivity = MultiChart.ScaledMouseSensitivity;

            // A vertical segment has no finite slope, so it is tested as a band of sensitivity
            // pixels on each side, spanning its Y range widened by the same margin. All bounds are
            // strict.
            if (lineStart.X == lineEnd.X)
            {
                return
                    point.X > lineStart.X - sensitivity &&
                    point.X < lineStart.X + sensitivity &&
                    point.Y > Math.Min(lineStart.Y, lineEnd.Y) - sensitivity &&
                    point.Y < Math.Max(lineStart.Y, lineEnd.Y) + sensitivity;
            }

            // Otherwise the line's Y at the cursor's X is found from slope and intercept and
            // compared with the cursor through PointHitTest. Example: segment (0, 0) to (10, 20)
            // gives slope 2 and offset 0, so a cursor at (5, 11) is compared with (5, 10).
            var slope = (1.0 * lineStart.Y - 1.0 * lineEnd.Y) / (lineStart.X - lineEnd.X);
            var offset = lineStart.Y - slope * lineStart.X;
            var y = (int)(slope * point.X + offset);

            return PointHitTest(new Point(point.X, y), point) &&
                point.X > Math.Min(lineStart.X, lineEnd.X) - sensitivity && 
                point.X < Math.Max(lineStart.X, lineEnd.X) + sensitivity;
        }

        public override bool HitTest(Rectangle rectangle)
        {
            // Uses the unclipped screen endpoints, so a rectangle can hit parts of the line that
            // Draw clipped away.
            var line = new Line {Point1 = Point1, Point2 = Point2};

            return line.IntersectsWith(rectangle);
        }
    }
}
