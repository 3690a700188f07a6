using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace EvlaLia.Windows.Charts.Primitives
{
    /// <summary>
    /// Represents a primitive that can be selected with the mouse
    /// </summary>
    public class Primitive_SelectionPoint : Primitive
    {
        public readonly int X;
        public readonly int Y;
        /// <summary>
        /// DateTime and Price are set only by the time and price constructor; the x, y constructor
        /// leaves them at their defaults.
        /// </summary>
        public readonly DateTime DateTime;
        public readonly double Price;
        public readonly Color Color;
        /// <summary>
        /// False by default, so nothing is drawn until Visible is set.
        /// </summary>
        public bool Visible;

        /// <summary>
        /// Creates a point drawn in the chart.
        /// </summary>
        /// <param name="chart">The chart the point is to be drawn on</param>
        /// <param name="dateTime">The date associated with the point</param>
        /// <param name="price">The price associated with the point</param>
        /// <param name="color">The color of the drawn point</param>
        public Primitive_SelectionPoint(Chart chart, DateTime dateTime, double price, Color color)
            : this(chart, chart.MultiChart.DateTimeToX(dateTime), chart.ValueToY(price), color)
        {
            DateTime = dateTime;
            Price = price;
        }

        /// <summary>
        /// Creates a point drawn in the chart.
        /// </summary>
        /// <param name="chart">The chart the point is to be drawn on</param>
        /// <param name="x">An x coordinate calculated from the date</param>
        /// <param name="y">A y coordinate calculated from the price</param>
        /// <param name="color">The color of the drawn point</param>
        public Primitive_SelectionPoint(Chart chart, int x, int y, Color color)
            : base(chart)
        {
            Clipped = true;
            X = x;
            Y = y;
            Color = color;
        }

        /// <summary>
        /// Draws the point on the chart given a type of GDI to draw
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            if (Visible == false)
                return;

            if (X < 0)
                return;

            // Prepare some variables to make the code more easy to read
            int X1 = (int)(1 * Chart.MultiChart.Scale);                    // [1 pixel] the low edge
            // Each Max keeps the three squares at distinct sizes when scaling rounds them
            // together. Example: Scale 0.5 gives 0, 1, 2, and Scale 1.5 gives 1, 3, 4.
            int X2 = Math.Max(X1 + 1, (int)(2 * Chart.MultiChart.Scale));  // [2 pixels] the medium edge
            int X3 = Math.Max(X2 + 1, (int)(3 * Chart.MultiChart.Scale));  // [3 pixels] the high edge

            using (Clipping(gdi))
            {
                // Draw the point - Small point structure                                                                          // ##
                Chart.DrawRectangle(gdi, gdi.Pen(Color, DashStyle.Solid, 1), X - X1, Y - X1, X + X1, Y + X1);  // Black          // #
                // Order matters: the background square drawn between the two Color squares
                // separates the inner mark from the outer frame.
                Chart.DrawRectangle(gdi, gdi.Pen(Settings.Colors.BackgroundColor, DashStyle.Solid, 1), X - X2, Y - X2, X + X2, Y + X2);  // White

                // Draw the point - Big point structure                                                                                             // #####
                Chart.DrawRectangle(gdi, gdi.Pen(Color, DashStyle.Solid, 1), X - X3, Y - X3, X + X3, Y + X3);  // Black          // #####
            }                                                                                                                  // #####
        }                                                                                                                      // #####

        /// <summary>
        /// The primitive's hit test procedure that uses the mouse
        /// </summary>
        /// <param name="point">Mouse cursor position for the hit test</param>
        /// <returns>Returns true if the mouse cursor hits the primitive</returns>
        public override bool HitTest(Point point)
        {
            // The hit box reaches at least 3 pixels past the centre, plus half the mouse
            // sensitivity, on each side. Example: Scale 1 and sensitivity 6 give a 12 by 12 box
            // starting at X - 6, and Contains leaves out its right and bottom edges.
            int X1 = Math.Max(3, (int)(3 * Chart.MultiChart.Scale));
            int left = X - X1 - (Chart.MultiChart.ScaledMouseSensitivity / 2);
            int right = X + X1 + (Chart.MultiChart.ScaledMouseSensitivity / 2);
            int top = Y - X1 - (Chart.MultiChart.ScaledMouseSensitivity / 2);
            int bottom = Y + X1 + (Chart.MultiChart.ScaledMouseSensitivity / 2);
            Rectangle rect = new Rectangle(left, top, right - left, bottom - top);
            return rect.Contains(point);
        }

        /// <summary>
        /// The hit test procedure that uses the mouse
        /// </summary>
        /// <param name="rectangle">Rectangle for the hit test</param>
        /// <returns>Returns true if the rectangle hits at least one line of the primitive</returns>
        public override bool HitTest(Rectangle rectangle)
        {
            // Box selection needs the centre point inside the rectangle; the drawn squares around
            // it do not count.
            return rectangle.Contains(new Point(X, Y));
        }
    }
}
