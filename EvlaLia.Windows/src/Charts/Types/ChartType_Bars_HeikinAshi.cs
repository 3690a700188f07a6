/*
 * Turns the base bar sequence into Heikin-Ashi bars and draws them as candles. GetBars reverses
 * the base bars and runs them through the lazy Prepare iterator, then reverses the result back.
 * Prepare derives each new bar from the current source bar and the bar it produced just before.
 * DrawBar renders each derived bar as a body with wicks and one-pixel shadow lines. Flat and
 * rising bars use bull pens and falling bars use bear pens.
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
    [ChartType("Bars_HeikinAshi", "Heikin-Ashi", 3)]
    public class ChartType_Bars_HeikinAshi : ChartType_Bars
    {
        protected override IEnumerable<Bar> GetBars()
        {
            // Prepare carries state from one bar to the next, so it walks the sequence from the
            // opposite end. The outer Reverse restores the order the base class returned. Both
            // Reverse calls buffer the whole sequence.
            return Prepare(base.GetBars().Reverse()).Reverse();
        }

        private IEnumerable<Bar> Prepare(IEnumerable<Bar> bars)
        {
            // The first bar only seeds the calculation and is never yielded. The output is
            // therefore one bar shorter than the input, and an empty or single-bar input yields
            // nothing. Because the seed is a raw bar, the first derived open averages its real
            // open and close.
            Bar prevBar = null;

            foreach (var bar in bars)
            {
                if (prevBar != null)
                {
                    // Open is the average of the previous derived open and close, and high and low
                    // also take that open into account. Close is the mean of the source bar's four
                    // prices. Example: previous open 10 and close 12 give open 11. A source bar
                    // with O 12, H 14, L 11.5 and C 13 then gives high 14, low 11 and close
                    // 12.625. The assignment makes this bar the base for the next one.
                    yield return prevBar = new Bar(bar.DateTime, bar.Precision, (prevBar.Open + prevBar.Close) / 2, Math.Max(bar.High, (prevBar.Open + prevBar.Close) / 2), Math.Min(bar.Low, (prevBar.Open + prevBar.Close) / 2), (bar.Open + bar.High + bar.Low + bar.Close) / 4);
                }
                else
                {
                    prevBar = bar;
                }
            }
        }

        protected override void DrawBar(GDI gdi, Bar bar, int x, Bar prevBar)
        {
            // The check compares pixel rows, not prices, so a body that rounds to zero height is
            // drawn as a flat tick with bull pens. This type has no one-pixel-width branch, and
            // its shadow lines are always drawn.
            if (Chart.ValueToY(bar.Close) == Chart.ValueToY(bar.Open))
            {
                Chart.DrawLine(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close), x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close));
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.High), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Close) - 1, x + 1, Chart.ValueToY(bar.High) + 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Open) + 1, x + 1, Chart.ValueToY(bar.Low) + 1);
            }
            else if (bar.Open < bar.Close)
            {
                Chart.DrawRectangle(gdi, gdi.BullBarPen, x - (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close), x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Open));
                Chart.FillRectangle(gdi, gdi.BullCandleBrush, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2) - 1, Chart.ValueToY(bar.Open) - 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1, x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.Close), x, Chart.ValueToY(bar.High));
                Chart.DrawLine(gdi, gdi.BullBarPen, x, Chart.ValueToY(bar.Open), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Close) - 1, x + 1, Chart.ValueToY(bar.High) + 1);
                Chart.DrawLine(gdi, gdi.BullBarShadowPen, x + 1, Chart.ValueToY(bar.Open) + 1, x + 1, Chart.ValueToY(bar.Low) + 1);
            }
            else
            {
                Chart.DrawRectangle(gdi, gdi.BearBarPen, x - (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Open), x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close));
                Chart.FillRectangle(gdi, gdi.BearCandleBrush, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1, x + (Chart.Settings.BarWidth / 2) - 1, Chart.ValueToY(bar.Close) - 1);
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Open) + 1);
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x - (Chart.Settings.BarWidth / 2) + 1, Chart.ValueToY(bar.Close) + 1, x + (Chart.Settings.BarWidth / 2), Chart.ValueToY(bar.Close) + 1);
                Chart.DrawLine(gdi, gdi.BearBarPen, x, Chart.ValueToY(bar.Close), x, Chart.ValueToY(bar.Low));
                Chart.DrawLine(gdi, gdi.BearBarPen, x, Chart.ValueToY(bar.Open), x, Chart.ValueToY(bar.High));
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + 1, Chart.ValueToY(bar.Open), x + 1, Chart.ValueToY(bar.High) + 1);
                Chart.DrawLine(gdi, gdi.BearBarShadowPen, x + 1, Chart.ValueToY(bar.Close) + 1, x + 1, Chart.ValueToY(bar.Low) + 1);
            }
        }
    }
}
