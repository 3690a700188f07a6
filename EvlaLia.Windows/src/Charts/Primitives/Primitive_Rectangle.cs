using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvlaLia.Windows.Charts.Data;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// Represents a solid rectangle with a hit test for chart drawings using the mouse
    /// </summary>
    public class Primitive_Rectangle : Primitive
    {
        /// <summary>
        /// The primitive's rectangle border color
        /// </summary>
        public readonly Color Color;

        /// <summary>
        /// The point number 1 to create a simple rectangle primitive
        ///   - You also can see available chart features for primitives
        ///     of this type in the Drawing Tools form
        /// </summary>
        public readonly Point Point1; // The points in screen coordinates

        /// <summary>
        /// The point number 2 to create a simple rectangle primitive
        ///   - You also can see available chart features for primitives
        ///     of this type in the Drawing Tools form
        /// </summary>
        public readonly Point Point2; // The points in screen coordinates

        /// <summary>
        /// The primitive's border style
        /// </summary> 
        public LineStyles Style;

        /// <summary>
        /// Show or hide the primitive's right side
        /// </summary>
        public bool RightRay; // The right side extends through Chart.DisplayRectangle.Right

        /// <summary>
        /// Show or hide the primitive's left side
        /// </summary>
        public bool LeftRay; // The left side extends through Chart.DisplayRectangle.Left

        /// <summary>
        /// Shows or hides the primitive solid form
        /// </summary>
        public bool Filled = true;

        /// <summary>
        /// It creates new rectangle, the chart feature that represents the
        /// Forex chart technical indicator
        /// </summary>
        /// <param name="chart">Related chart</param>
        /// <param name="color">Related color</param>
        /// <param name="point1">Point number 1</param>
        /// <param name="point2">Point number 2</param>
        public Primitive_Rectangle(Chart chart, Color color, Point point1, Point point2)
            : base(chart)
        {
            Color = color;
            // Stored in screen coordinates. Point1 and Point2 are any two opposite corners, given
            // in either order.
            Point1 = new Point(chart.MultiChart.XToScreen(point1.X), chart.YToScreen(point1.Y));
            Point2 = new Point(chart.MultiChart.XToScreen(point2.X), chart.YToScreen(point2.Y));
        }

        /// <summary>
        /// It also creates new rectangle, but using just two points, in time and number terms
        /// </summary>
        /// <param name="chart">Related chart</param>
        /// <param name="color">Related color</param>
        /// <param name="dateTime1">Point number 1 in time term</param>
        /// <param name="price1">Point number 1 in price term</param>
        /// <param name="dateTime2">Point number 2 in time term</param>
        /// <param name="price2">Point number 2 in price term</param>
        public Primitive_Rectangle(Chart chart, Color color, DateTime dateTime1, double price1, DateTime dateTime2, double price2)
            : this(chart, color, new Point(chart.MultiChart.DateTimeToX(dateTime1), chart.ValueToY(price1)), new Point(chart.MultiChart.DateTimeToX(dateTime2), chart.ValueToY(price2)))
        {
            // Only this constructor passes prices to MinMax.
            MinMax(price1);
            MinMax(price2);
        }

        /// <summary>
        /// The primitive's drawing procedure
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            // Ignore out of window objects
            Rectangle rect = MultiChart.Rect;

            // Drawing is skipped only when both corners lie past the same edge. A right ray keeps
            // a box left of the window visible, and a left ray keeps a box right of it visible,
            // because the ray reaches back into the window.
            if (Point1.X < rect.Left)
                if (Point2.X < rect.Left && !RightRay)
                    return;

            if (Point1.X > rect.Right)
                if (Point2.X > rect.Right && !LeftRay)
                    return;

            if (Point1.Y < rect.Top)
                if (Point2.Y < rect.Top)
                    return;

            if (Point1.Y > rect.Bottom)
                if (Point2.Y > rect.Bottom)
                    return;

            // The two corner points become one rectangle before the ray and clamp steps in the
            // private Draw.
            Rectangle normalized = Extentions.Normalize(Extentions.Rectangle(Point1, Point2));
            Draw(gdi,
                normalized.Left, normalized.Top,
                normalized.Right, normalized.Bottom);
        }

        /// <summary>
        /// It is the second drawing part
        /// </summary>
        /// <param name="gdi">GDI object</param>
        /// <param name="x1">First point coordinate</param>
        /// <param name="y1">First point coordinate</param>
        /// <param name="x2">Second point coordinate</param>
        /// <param name="y2">Second point coordinate</param>
        private void Draw(GDI gdi, int x1, int y1, int x2, int y2)
        {
            // Fix out of window objects
            if (LeftRay) x1 = MultiChart.Rect.Left;
            if (RightRay) x2 = MultiChart.Rect.Right;

            // Sides past the window are clamped to it. Example: with the window left at 50, a box
            // from x 20 to 300 is filled from 50.
            if (x1 < MultiChart.Rect.Left) x1 = MultiChart.Rect.Left;
            if (x2 > MultiChart.Rect.Right) x2 = MultiChart.Rect.Right;

            // Get the brush and the pen
            SolidBrush brush = Highlight(gdi, gdi.SolidBrush(SemiTransparentFill(Color)));
            // Both brush and pen are highlighted before use; Filled decides which one is drawn.
            Pen pen = Highlight(gdi, gdi.Pen(Color, 1, Style));

            // Normalize
            if (x1 > x2)
            {
                // This keeps the width x2 - x1 non-negative. y1 and y2 are swapped along with them
                // so each corner keeps its own coordinates.
                Swap(ref x1, ref x2);
                Swap(ref y1, ref y2);
            }

            using (Clipping(gdi))
            {
                // Height is always the positive difference of y1 and y2, so the top edge is the
                // smaller of the two.
                if (Filled)
                    gdi.Surface.FillRectangle(brush, y1 < y2 ?
                                                 new Rectangle(x1, y1, x2 - x1, y2 - y1) :
                                                 new Rectangle(x1, y2, x2 - x1, y1 - y2));
                else
                    gdi.Surface.DrawRectangle(pen, y1 < y2 ?
                                                  new Rectangle(x1, y1, x2 - x1, y2 - y1) :
                                                  new Rectangle(x1, y2, x2 - x1, y1 - y2));
            }
        }

        /// <summary>
        /// Detailed hit test procedure
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>If a mouse cursor hits the rectangle, it returns the part that it is hitting</returns>
        public HitTestResults DetailedHitTest(Point point)
        {
            // Hit test - point 1
            if (PointHitTest(Point1, point))
                return HitTestResults.Point1;

            // Hit test - point 2
            if (PointHitTest(Point2, point))
                return HitTestResults.Point2;

            // Hit test - in all the rectangle
            if (RectangleHitTest(point))
                return HitTestResults.Middle;

            // Both corner handles are tested before the body, so a click on a corner reports that
            // corner rather than Middle.
            return HitTestResults.None;
        }

        /// <summary>
        /// It is the hit test procedure to check if a mouse cursor is into a rectangle primitive
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if a mouse cursor is into the primitive</returns>
        private bool RectangleHitTest(Point point)
        {
            // Rectangle.Contains includes the left and top edges and leaves out the right and
            // bottom ones.
            return Extentions.Normalize(Extentions.Rectangle(Point1, Point2)).Contains(point);
        }


        /// <summary>
        /// It is the rectangle primitive simple hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            return (DetailedHitTest(point) != HitTestResults.None);
        }

        /// <summary>
        /// The hit test procedure that uses the mouse
        /// </summary>
        /// <param name="rectangle">Rectangle for the hit test</param>
        /// <returns>Returns true if the rectangle hits at least one line of the primitive</returns>
        public override bool HitTest(Rectangle rectangle)
        {
            // Box selection uses only the span between the two points; the rays added in Draw are
            // not part of this test.
            return Extentions.Normalize(Extentions.Rectangle(Point1, Point2)).IntersectsWith(rectangle);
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
