/*
 * Draws a tick chart of bid and ask lines. PrepareDraw walks back from the tick at the
 * multichart's current time, skips HorizontalScroll ticks, then gathers ticks newest first into
 * Ticks and their times into DateTimes. Draw derives the value range from those ticks, draws the
 * grid and the line segments from right to left, and labels the newest prices, so PrepareDraw has
 * to run before Draw.
 */
using EvlaLia.Data.Quotes.Ticks;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvlaLia.Windows.Charts.Types
{
    public class ChartType_Ticks : ChartType
    {
        /// <summary>
        /// Holds the newest tick at index 0; each PrepareDraw rebuilds it and Draw reads it.
        /// </summary>
        private Collections.ThreadSafeList<Tick> Ticks;

        public override string Name => "Ticks";
        public override string DefaultChartName => "Ticks";

        public override void PrepareDraw()
        {
            // DateTimes is cleared and refilled inside this lock, so code locking the same list
            // sees either the old or the new set of times.
            lock (Chart.MultiChart.DateTimes)
            {
                if (Chart.MultiChart.Ticker == null) return;

                Ticks = new Collections.ThreadSafeList<Tick>();
                Chart.MultiChart.DateTimes.Clear();

                var tick = Chart.MultiChart.Ticker.GetTick(Chart.MultiChart.DateTime);
                if (tick == null) return;

                // Steps back HorizontalScroll ticks; a scroll of 3 starts the window three ticks
                // before the current one, and running out of ticks leaves both lists empty.
                for (int i = 0; tick != null && i < Chart.MultiChart.HorizontalScroll; tick = tick.PrevTick, i++) ;
                if (tick == null) return;

                // Gathers at most PointCount + 2 ticks and stops early when the history runs out.
                for (int i = 0; i < Chart.MultiChart.PointCount + 2; i++)
                {
                    Ticks.Add(tick);
                    Chart.MultiChart.DateTimes.Add(tick.DateTime);
                    tick = tick.PrevTick;
                    if (tick == null) return;
                }
            }
        }

        public override void Draw(GDI gdi)
        {
            if (Chart.MultiChart.Ticker == null)
                return;

            Chart.MaxValue = 0;
            Chart.MinValue = 0;
            Chart.Precision = 0;

            foreach (var tick in Ticks)
            {
                Chart.Precision = Math.Max(tick.Precision, Chart.Precision);

                // A MaxValue of 0 means no tick has been read yet, so the first tick seeds the
                // range with its ask and bid.
                if (Chart.MaxValue == 0)
                {
                    Chart.MaxValue = tick.Ask;
                    Chart.MinValue = tick.Bid;
                }

                if (tick.Ask > Chart.MaxValue)
                    Chart.MaxValue = tick.Ask;

                if (tick.Bid < Chart.MinValue)
                    Chart.MinValue = tick.Bid;
            }

            var range = (Chart.MaxValue - Chart.MinValue) / Chart.VerticalZoom;
            range = Math.Max(EvlaLia.Data.Quotes.Price.ToDouble(30, Chart.MultiChart.Ticker.Precision), range);

            Chart.MaxValue += range / 5;
            Chart.MinValue -= range / 5;

            range = Chart.MaxValue - Chart.MinValue;
            // A zero span would make ValueAspectRatio infinite, so the range falls back to 0 up to
            // the maximum plus 1.
            if (range == 0)
            {
                Chart.MinValue = 0;
                Chart.MaxValue += 1;
                range = Chart.MaxValue - Chart.MinValue;
            }

            // Pixels per value unit; the pixel VerticalScroll is divided by it so both bounds move
            // by the same value.
            Chart.ValueAspectRatio = Chart.Rect.Height / range;

            Chart.MinValue += Chart.VerticalScroll / Chart.ValueAspectRatio;
            Chart.MaxValue += Chart.VerticalScroll / Chart.ValueAspectRatio;

            using (gdi.Surface.BeginLayer()) Chart.DrawHorizontalGrid(gdi);

            using (gdi.Surface.BeginLayer())
            {
                // Because Ticks runs newest first, drawing starts at the right bar position and
                // steps left by BarDistance for each tick.
                var x = Chart.MultiChart.RightBarX;
                Tick prevTick = null;

                foreach (var tick in Ticks)
                {
                    if (tick != null)
                    {
                        // Each segment runs from the newer tick's price on the right to this
                        // tick's price at x, with x held at 1 or more.
                        if (prevTick != null)
                        {
                            Chart.DrawLine(
                                gdi, gdi.Pen(Chart.Settings.Colors.BidPriceIndicatorColor, DashStyle.Solid, 2),
                                x + Chart.Settings.BarWidth + Chart.Settings.BarSpacing, Chart.ValueToY(prevTick.Bid),
                                Math.Max(x, 1), Chart.ValueToY(tick.Bid)
                            );
                            Chart.DrawLine(
                                gdi, gdi.Pen(Chart.Settings.Colors.AskPriceIndicatorColor, DashStyle.Solid, 2),
                                x + Chart.Settings.BarWidth + Chart.Settings.BarSpacing, Chart.ValueToY(prevTick.Ask),
                                Math.Max(x, 1), Chart.ValueToY(tick.Ask)
                            );
                        }
                        else
                        {
                            // The newest tick has no newer neighbour, so it gets a flat stub at
                            // its own bid and ask.
                            Chart.DrawLine(
                                 gdi, gdi.Pen(Chart.Settings.Colors.BidPriceIndicatorColor, DashStyle.Solid, 2),
                                x + Chart.Settings.BarWidth + Chart.Settings.BarSpacing, Chart.ValueToY(tick.Bid),
                                Math.Max(x, 1), Chart.ValueToY(tick.Bid)
                            );
                            Chart.DrawLine(
                                gdi, gdi.Pen(Chart.Settings.Colors.AskPriceIndicatorColor, DashStyle.Solid, 2),
                                x + Chart.Settings.BarWidth + Chart.Settings.BarSpacing, Chart.ValueToY(tick.Ask),
                                Math.Max(x, 1), Chart.ValueToY(tick.Ask)
                            );
                        }
                    }

                    prevTick = tick;
                    x -= Chart.MultiChart.BarDistance;
                }
            }

            // Ticks[0] is the newest tick; its ask and bid are labelled just right of the plot
            // area, each in a box centered on its price's y.
            var last = Ticks.Count > 0 ? Ticks[0] : null;
            if (last != null)
            {
                using (gdi.Surface.BeginLayer())
                {
                    var text = Chart.ValueToString(last.Ask);
                    var size = gdi.MeasureString(text, Chart.MultiChart.Settings.ChartFont, false);

                    Chart.FillRectangle(
                        gdi, gdi.SolidBrush(Chart.MultiChart.Settings.Colors.AskPriceIndicatorColor),
                        Chart.Rect.Width + 5, Chart.ValueToY(last.Ask) - size.Height / 2,
                        Chart.Rect.Width + 5 + size.Width, Chart.ValueToY(last.Ask) + size.Height / 2
                    );
                    Chart.MultiChart.DrawText(
                        gdi, Chart.Settings.ChartFont, Chart.MultiChart.Settings.Colors.BackgroundColor,
                        Chart.Rect.Width + 5, Chart.ValueToY(last.Ask) - size.Height / 2, text
                    );
                }

                using (gdi.Surface.BeginLayer())
                {
                    var text = Chart.ValueToString(last.Bid);
                    var size = gdi.MeasureString(text, Chart.MultiChart.Settings.ChartFont, false);

                    Chart.FillRectangle(
                        gdi, gdi.SolidBrush(Chart.MultiChart.Settings.Colors.BidPriceIndicatorColor),
                        Chart.Rect.Width + 5, Chart.ValueToY(last.Bid) - size.Height / 2,
                        Chart.Rect.Width + 5 + size.Width, Chart.ValueToY(last.Bid) + size.Height / 2
                    );
                    Chart.MultiChart.DrawText(
                        gdi, Chart.Settings.ChartFont, Chart.MultiChart.Settings.Colors.BackgroundColor,
                        Chart.Rect.Width + 5, Chart.ValueToY(last.Bid) - size.Height / 2, text
                    );
                }
            }
        }

        public override double MagnetPrice(Point point)
        {
            // Returns the value under the pointer's y without snapping to any tick price.
            return Chart.YToValue(Chart.ScreenToY(point.Y));
        }
    }
}
