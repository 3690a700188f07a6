/*
 * Marks market sessions with vertical lines. It runs only when ShowMarketHours is set and the
 * timeframe's bar width is 15 minutes or less. Each on-the-hour time among the chart's dates and
 * future dates is turned into GMT. Each market active at that GMT time gets a translucent line in
 * the market's colour. At the market's start hour the line is dashed instead of dotted, and the
 * market's name is drawn next to it.
 */
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_MarketHours : Helper
    {
        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            if (multiChart.Settings.ShowMarketHours && multiChart.Timeframe.BarWidth <= TimeSpan.FromMinutes(15))
            {
                // The dates from GetFutureDateTimes for the current Shift come after the chart's
                // own dates.
                foreach (DateTime dateTime in EvlaLia.Extentions.Concat<DateTime>(multiChart.DateTimes, multiChart.GetFutureDateTimes(multiChart.Settings.Shift)))
                {
                    // Only times at minute zero are checked, so lines fall at most once per hour
                    // for each active market.
                    if (dateTime.Minute == 0)
                    {
                        DateTime gmtDateTime = multiChart.Ticker.TimeZoneConverter.ToGMT(dateTime);
                        IEnumerable<MarketHours.Market> markets = Program.Settings.MarketHoursCache.GetActiveMarkets(gmtDateTime);
                        foreach (MarketHours.Market m in markets)
                        {
                            // Alpha 90 of 255 keeps the session lines translucent.
                            var marketColor = System.Drawing.Color.FromArgb(90, m.Color);
                            var pen = gdi.Pen(marketColor, m.StartHour == gmtDateTime.Hour ? DashStyle.Dash : DashStyle.Dot);
                            yield return new Primitive_VerticalLine(multiChart.FirstChart, pen, dateTime) { AntiAlias = true, DrawLegend = false };
                            if (m.StartHour == gmtDateTime.Hour)
                            {
                                // The label's y is the chart height minus half the measured label
                                // height, at the line's x.
                                yield return new Primitive_Text(multiChart.FirstChart, multiChart.DateTimeToX(dateTime), multiChart.FirstChart.Rect.Height - gdi.MeasureString(m.Name, multiChart.Settings.ChartFont).Height / 2, m.Name, Locations.Right, multiChart.Settings.ChartFont, marketColor);
                            }
                        }
                    }
                }
            }
            yield break;
        }

        public override bool HitTest(MultiChart multiChart)
        {
            return false;
        }
    }
}
