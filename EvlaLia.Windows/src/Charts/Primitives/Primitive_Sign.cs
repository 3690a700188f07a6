/*
 * Draws a small triangle marker for a trade or pending order at a given time and price on the
 * chart. The constructor only stores the time, price and sign kind. Draw converts these to chart
 * coordinates on every call, skips the marker when the time maps left of chart X zero, and picks a
 * color and direction from the sign kind. DrawTriangle then paints the marker row by row inside
 * the clipping scope that Draw opens.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace EvlaLia.Windows.Charts.Primitives
{
    public class Primitive_Sign : Primitive
    {
        public readonly DateTime DateTime;
        public readonly double Price;
        public readonly Signs Sign;
        public Primitive_Sign(Chart chart, DateTime dateTime, double price, Signs sign)
            : base(chart)
        {
            Clipped = true;
            DateTime = dateTime;
            Price = price;
            Sign = sign;
        }
        public override void Draw(GDI gdi)
        {
            int X = MultiChart.DateTimeToX(DateTime);
            // Times that map to a negative chart X draw nothing; this check happens before any
            // conversion to screen coordinates.
            if (X < 0)
                return;
            using (Clipping(gdi))
            {
                int Y = Chart.ValueToY(Price);
                // Green marks long orders, red marks short orders and blue marks pending orders.
                // The open and close of one side point opposite ways, and any sign kind not listed
                // here draws nothing.
                switch (Sign)
                {
                    case Signs.LongOrderOpen:
                        DrawTriangle(gdi, X, Y, Color.Green, true);
                        break;
                    case Signs.LongOrderClose:
                        DrawTriangle(gdi, X, Y, Color.Green, false);
                        break;
                    case Signs.ShortOrderOpen:
                        DrawTriangle(gdi, X, Y, Color.Red, false);
                        break;
                    case Signs.ShortOrderClose:
                        DrawTriangle(gdi, X, Y, Color.Red, true);
                        break;
                    case Signs.BuyLimitOrder:
                        DrawTriangle(gdi, X, Y, Color.Blue, true);
                        break;
                    case Signs.BuyStopOrder:
                        DrawTriangle(gdi, X, Y, Color.Blue, true);
                        break;
                    case Signs.SellLimitOrder:
                        DrawTriangle(gdi, X, Y, Color.Blue, false);
                        break;
                    case Signs.SellStopOrder:
                        DrawTriangle(gdi, X, Y, Color.Blue, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds five one-unit rows starting at the apex (x, y). When upOrDown is true the rows
        /// step toward larger chart Y, otherwise toward smaller. Row i spans x-i to x+i, so the
        /// last row (i = 4) is nine units wide.
        /// </summary>
        private void DrawTriangle(GDI gdi, int x, int y, Color color, bool upOrDown)
        {
            if (upOrDown)
            {
                for (int i = 0; i < 5; i++)
                {
                    // The background row is one unit wider on each side and is drawn first. The
                    // colored row then overwrites its middle, leaving a one-unit edge; swapping
                    // the two calls would hide the color.
                    gdi.Surface.DrawLine(
                        gdi.Pen(Chart.Settings.Colors.BackgroundColor, DashStyle.Solid, 1),
                        MultiChart.XToScreen(x - i - 1),
                        Chart.YToScreen(y + i),
                        MultiChart.XToScreen(x + i + 1),
                        Chart.YToScreen(y + i));
                    gdi.Surface.DrawLine(
                        gdi.Pen(color, DashStyle.Solid, 1),
                        MultiChart.XToScreen(x - i),
                        Chart.YToScreen(y + i),
                        MultiChart.XToScreen(x + i),
                        Chart.YToScreen(y + i));
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    gdi.Surface.DrawLine(
                        gdi.Pen(Chart.Settings.Colors.BackgroundColor, DashStyle.Solid, 1),
                        MultiChart.XToScreen(x - i - 1),
                        Chart.YToScreen(y - i),
                        MultiChart.XToScreen(x + i + 1),
                        Chart.YToScreen(y - i));
                    gdi.Surface.DrawLine(
                        gdi.Pen(color, DashStyle.Solid, 1),
                        MultiChart.XToScreen(x - i),
                        Chart.YToScreen(y - i),
                        MultiChart.XToScreen(x + i),
                        Chart.YToScreen(y - i));
                }

            }
        }
    }
}
