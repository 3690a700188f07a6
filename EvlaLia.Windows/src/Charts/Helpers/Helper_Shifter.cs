/*
 * Draws a small handle at the top of the first chart, at the x given by RightBarX, and lets the
 * user drag it to set Shift. Draw paints straight onto the surface instead of yielding primitives,
 * so CachedPrimitives stays empty and the bar check in the base is skipped. Mouse down on the
 * handle starts a move. Each move sets Shift from the mouse's distance to the right client edge,
 * and mouse up ends the move. IsActive reports the move so that panning stays off during it.
 */
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_Shifter : Helper
    {
        private bool IsMoving;
        public override bool IsActive
        {
            get
            {
                return IsMoving;
                
            }
        }
        public override void Draw(MultiChart multiChart, GDI gdi)
        {
            int x = multiChart.RightBarX;
            Chart chart = multiChart.FirstChart;
            int y = chart.YToScreen(chart.Rect.Top) - 1;

            // Five rows, the border line of row i spanning x-i to x+i. Under each row a background
            // line two pixels wider is drawn first, so the triangle has a margin.
            for (int i = 0; i < 5; i++)
            {
                gdi.Surface.DrawLine(gdi.Pen(multiChart.Settings.Colors.BackgroundColor, DashStyle.Solid), multiChart.XToScreen(x - i - 1), chart.YToScreen(y - i), multiChart.XToScreen(x + i + 1), chart.YToScreen(y - i));
                gdi.Surface.DrawLine(gdi.BorderPen, multiChart.XToScreen(x - i), chart.YToScreen(y - i), multiChart.XToScreen(x + i), chart.YToScreen(y - i));
            }
        }
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            yield break;
        }
        public override bool HitTest(MultiChart multiChart)
        {
            int x = multiChart.RightBarX;
            Chart chart = multiChart.FirstChart;
            int y = chart.YToScreen(chart.Rect.Top) - 1;
            // Hit area is 10 by 5 pixels: x-5 to x+5 wide, starting at y and going 5 down.
            Rectangle rect = new Rectangle(x - 5, y, 10, 5);
            return rect.Contains(multiChart.MousePoint);
        }
        public override Cursor OnMouseMove(MultiChart multiChart)
        {
            if (IsMoving)
            {
                // Shift is the pixels from the mouse to the right client edge divided by
                // BarDistance, clamped to 0..PointCount-1. For example, right 1000, mouse 900 and
                // BarDistance 8 give 100/8 = 12. A mouse past the edge gives 0.
                multiChart.Settings.Shift = Math.Min(multiChart.PointCount - 1, Math.Max(0, (multiChart.ClientRect.Right - multiChart.MousePoint.X) / multiChart.BarDistance));
                return Cursors.VSplit;
            }

            if (HitTest(multiChart))
            {
                return Cursors.VSplit;
            }

            return null;
        }
        public override Cursor OnMouseDown(MultiChart multiChart)
        {
            if (HitTest(multiChart))
            {
                IsMoving = true;
                // The move starts only on the handle. A press elsewhere returns null and leaves
                // IsMoving unchanged.
                return Cursors.VSplit;
            }
            return null;
        }
        public override Cursor OnMouseUp(MultiChart multiChart)
        {
            IsMoving = false;
            return null;
        }
    }
}
