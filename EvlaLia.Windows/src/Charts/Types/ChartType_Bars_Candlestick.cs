/*
 * Draws one candlestick per bar for the bar chart base class. It picks one of three shapes: a
 * one-pixel high-low line, a flat mark when open equals close, or a filled body with wicks. The
 * flat mark and rising bodies use bull pens and brushes, and falling bodies use bear ones. Every
 * shape is placed from x and half of Chart.Settings.BarWidth, and for wider bars extra lines in a
 * shadow pen are drawn one pixel further along.
 */
using System.Runtime.CompilerServices;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Windows.Charts.Cache;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Windows.Editors.Attributes;
using global::System;
using global::System.Collections.Generic;
using global::System.Drawing;
using global::System.Linq;
using global::System.Runtime.CompilerServices;

namespace EvlaLia.Windows.Charts.Types
{
    [ChartType("Bars_Candlestick", "Candlesticks", 0)]
    public class ChartType_Bars_Candlestick : ChartType_Bars
    {
        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            // At width 1 there is no room for a body, so only the high-low range is drawn and the
            // method returns. The line is bull-colored when Open <= Close and bear-colored
            // otherwise.
            if (Chart.Settings.BarWidth == 1)
            {
                Chart.DrawLine(gdi, bar.Open <= bar.Close ? gdi.BullBarPen : gdi.BearBarPen, x, Chart.ValueToY(bar.Low), x, Chart.ValueToY(bar.High));

                return;
            }

            var y1 = Chart.ValueToY(bar.Open);
            var y2 = Chart.ValueToY(bar.High);
            var y3 = Chart.ValueToY(bar.Low);
            var y4 = Chart.ValueToY(bar.Close);
            // Width 1 has already returned above, so useShadow is false only for widths below 1.
            var useShadow = Chart.Settings.BarWidth > 1;

            // Equal prices give no body height, so a horizontal tick at the close marks the bar.
            // It is drawn with bull pens whatever the direction.
            if (bar.Close == bar.Open)
            {
                Chart.DrawLine(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), y4, x + (Chart.Settings.BarWidth / 2), y4);
                if (useShadow) Chart.DrawLine(gdi, gdi.BullBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, y1 + 1, x + (Chart.Settings.BarWidth / 2) + 1, y1 + 1);
                Chart.DrawLine(gdi, gdi.BullBarPen, x, y2, x, y3);
                if (useShadow) Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, y4 - 1, x + 1, y2 + 1);
                if (useShadow) Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, y1 + 1, x + 1, y3 + 1);
            }
            else if (bar.Open < bar.Close)
            {
                // Half-width comes from integer division. For example, BarWidth 7 at x = 100 gives
                // an outline from 97 to 103 and a fill from 98 to 102. BarWidth 6 also halves to
                // 3, so an even width draws as wide as the next odd one. The fill is inset one
                // pixel so the outline stays visible around it.
                Chart.DrawRectangle(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), y4, x + (Chart.Settings.BarWidth / 2), y1);
                Chart.FillRectangle(gdi, gdi.BullCandleBrush, x - (Chart.Settings.BarWidth / 2) + 1, y4 + 1, x + (Chart.Settings.BarWidth / 2) - 1, y1 - 1);
                if (useShadow) Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + (Chart.Settings.BarWidth / 2) + 1, y4 + 1, x + (Chart.Settings.BarWidth / 2) + 1, y1 + 1);
                if (useShadow) Chart.DrawLine(gdi, gdi.BullBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, y1 + 1, x + (Chart.Settings.BarWidth / 2), y1 + 1);
                // The wicks are split at the body: one runs from the close to the high, the other
                // from the open to the low.
                Chart.DrawLine(gdi, gdi.BullBarPen, x, y4, x, y2);
                Chart.DrawLine(gdi, gdi.BullBarPen, x, y1, x, y3);
                if (useShadow) Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, y4 - 1, x + 1, y2 + 1);
                if (useShadow) Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, y1 + 1, x + 1, y3 + 1);
            }
            else
            {
                // For a falling bar the rectangle corners are passed open first, mirroring the
                // rising case. Its wicks run from the close to the low and from the open to the
                // high.
                Chart.DrawRectangle(gdi, gdi.BearBarPen, x - (Chart.Settings.BarWidth / 2), y1, x + (Chart.Settings.BarWidth / 2), y4);
                Chart.FillRectangle(gdi, gdi.BearCandleBrush, x - (Chart.Settings.BarWidth / 2) + 1, y1 + 1, x + (Chart.Settings.BarWidth / 2) - 1, y4 - 1);
                if (useShadow) Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + (Chart.Settings.BarWidth / 2) + 1, y4 + 1, x + (Chart.Settings.BarWidth / 2) + 1, y1 + 1);
                if (useShadow) Chart.DrawLine(gdi, gdi.BearBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, y4 + 1, x + (Chart.Settings.BarWidth / 2), y4 + 1);
                Chart.DrawLine(gdi, gdi.BearBarPen, x, y4, x, y3);
                Chart.DrawLine(gdi, gdi.BearBarPen, x, y1, x, y2);
                if (useShadow) Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + 1, y1, x + 1, y2 + 1);
                if (useShadow) Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + 1, y4 + 1, x + 1, y3 + 1);
            }
        }
    }
}
