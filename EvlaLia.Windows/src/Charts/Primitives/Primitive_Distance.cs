using System;
using System.Drawing;
namespace EvlaLia.Windows.Charts.Primitives
{

    /// <summary>
    /// Distance primitive represents vertical distance drawn between two price points
    /// </summary>
    public class Primitive_Distance : Primitive
    {
        /// <summary>
        /// Determines which Pen will be used to draw the distance indicator
        /// </summary>
        public readonly Pen Pen;

        /// <summary>
        /// X coordinate at the chart where the Distance line will be drawn
        /// </summary>
        public readonly int X;

        /// <summary>
        /// Y1 coordinate at the chart, it will be the position on the chart for the first arrow
        /// </summary>
        public readonly int Y1;

        /// <summary>
        /// Y2 coordinate at the chart, it will be the position on the chart for the second arrow
        /// </summary>
        public readonly int Y2;

        /// <summary>
        /// The text that will be drawn on the chart between the two Y positions
        /// </summary>
        public readonly string Text;

        /// <summary>
        /// It creates a Distance primitive
        /// </summary>
        /// <param name="chart">Chart to draw in</param>
        /// <param name="pen">Pen for drawing</param>
        /// <param name="x">X coordinate in the chart</param>
        /// <param name="y1">Y1 coordinate in the chart</param>
        /// <param name="y2">Y2 coordinate in the chart</param>
        /// <param name="text">The text that will be drawn in the middle of the Y positions</param>
        public Primitive_Distance(Chart chart, Pen pen, int x, int y1, int y2, string text)
            : base(chart)
        {
            Clipped = true;
            Pen = pen;
            // X is converted to screen coordinates once, here.
            X = chart.MultiChart.XToScreen(x);

            // Draw from top down
            if (y1 < y2)
            {
                // Y1 always takes the smaller chart y, so swapping the two arguments gives the
                // same primitive. Equal values give a zero-length line.
                Y1 = chart.YToScreen(y1);
                Y2 = chart.YToScreen(y2);
            }
            else
            {
                Y1 = chart.YToScreen(y2);
                Y2 = chart.YToScreen(y1);
            }

            Text = text;
        }

        /// <summary>
        /// It creates a Distance primitive given two prices and a DateTime stamp
        /// </summary>
        /// <param name="dateTime">The DateTime of the point on the chart</param>
        /// <param name="price1">Price number 1</param>
        /// <param name="price2">Price number 2</param>
        /// <param name="text">The text that will be drawn in the middle of the Y positions</param>
        public Primitive_Distance(Chart chart, Pen pen, DateTime dateTime, double price1, double price2, string text)
            : this(chart, pen, chart.MultiChart.DateTimeToX(dateTime), chart.ValueToY(price1), chart.ValueToY(price2), text)
        {
        }

        /// <summary>
        /// It draws the Distance primitive
        /// </summary>
        /// <param name="gdi">GDI object</param>
        public override void Draw(GDI gdi)
        {
            // Ignore out of window objects
            if (X < Chart.Rect.Left || X > Chart.Rect.Right)
                return;

            using (Clipping(gdi))
            {
                // Draw vertical line
                gdi.Surface.DrawLine(Pen, X, Y1, X, Y2);

                // Draw arrows at the limits
                // From top to down
                gdi.Surface.DrawLine(Pen, X - 3, Y1 + 3, X, Y1);
                // Arrow heads are 3 pixel wings. At Y1 they sit 3 pixels below the tip, and at Y2
                // 3 pixels above it.
                gdi.Surface.DrawLine(Pen, X + 3, Y1 + 3, X, Y1);

                // From bottom to top
                gdi.Surface.DrawLine(Pen, X - 3, Y2 - 3, X, Y2);
                gdi.Surface.DrawLine(Pen, X + 3, Y2 - 3, X, Y2);

                // Draw the text
                Size size = gdi.MeasureString(Text, Settings.ChartFont, false);
                // The label is centred between Y1 and Y2, then kept at least 1 pixel below the
                // top. Example: Y1 100, Y2 200 and text height 14 give y = 143.
                int y = Math.Max((Y1 + Y2 - size.Height) / 2, Chart.Rect.Top + 1);
                // This keeps the label its height plus 3 above the bottom. Min runs last, so on a
                // chart too short for both limits, the bottom limit wins.
                y = Math.Min(y, Chart.Rect.Bottom - size.Height - 3);
                MultiChart.DrawText(gdi, Settings.ChartFont, Pen.Color, X, y, Text);
            }
        }
    }
}
