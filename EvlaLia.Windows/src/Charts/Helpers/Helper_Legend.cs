/*
 * Builds the text legend on the first chart: chart name and timeframe name. When ShowBarLegend is
 * on, it adds the bar's open, high, low and close if the mouse is over the bar's price range. It
 * yields nothing without a ticker, without a tick at the chart's DateTime, or when ShowLegend is
 * off.
 */
using EvlaLia.Data.Quotes;
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_Legend : Helper
    {
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        { 
            Ticker ticker = multiChart.Ticker;

            if (ticker == null)
            {
                yield break;
            }

            if (ticker.GetTick(multiChart.DateTime) == null)
            {
                yield break;
            }

            if (multiChart.Settings.ShowLegend)
            {
                string text = multiChart.FirstChart.Name + " " + multiChart.Timeframe.Name;
                // The bar is found from the mouse x. If no date maps to that x, the text stays at
                // name and timeframe.
                DateTime? barDateTime = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
                if (barDateTime.HasValue)
                {
                    EvlaLia.Data.Quotes.Bars.Bar bar = multiChart.GetBarAt(barDateTime.Value);
                    double price = multiChart.FirstChart.YToValue(multiChart.FirstChart.ScreenToY(multiChart.MousePoint.Y));
                    // Prices are added only when the cursor price is within Low..High, ends
                    // included. For example, a bar of 1.10 to 1.20 with the cursor at 1.15 adds
                    // them; at 1.25 it does not.
                    if (multiChart.Settings.ShowBarLegend && bar != null && price >= bar.Low && price <= bar.High)
                    {
                        // Appended in the order open, high, low, close, each formatted by the
                        // ticker.
                        text += " " + ticker.FormatPrice(bar.Open);
                        text += " " + ticker.FormatPrice(bar.High);
                        text += " " + ticker.FormatPrice(bar.Low);
                        text += " " + ticker.FormatPrice(bar.Close);
                    }
                }

                yield return new Primitive_Legend(multiChart.FirstChart, text, multiChart.Settings.ChartFont, multiChart.Settings.Colors.GridTextColor);
            }
        }

        public override bool HitTest(MultiChart multiChart)
        {
            return false;
        }
    }
}
