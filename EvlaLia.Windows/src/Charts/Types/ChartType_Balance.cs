/*
 * Plots an account balance curve from the simulation's closed orders instead of price bars.
 * PrepareDraw, under a lock on the shared MultiChart.DateTimes list, takes the most recently
 * closed orders, keeps them newest first in Orders and writes their close times into DateTimes as
 * the chart's time axis. Draw then fits the value axis to the initial balance and each order's
 * ClosedBalance, joins the balances right to left from RightBarX, and marks the initial and latest
 * balances with horizontal levels. Orders starts unset, so Draw relies on PrepareDraw having run
 * first.
 */
using System;
using System.Drawing.Drawing2D;
using System.Linq;
using EvlaLia.Collections;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Volume;
using EvlaLia.Windows.Charts.Primitives;
using EvlaLia.Data.Simulations.Accounts;
using System.Drawing;

namespace EvlaLia.Windows.Charts.Types
{
    public class ChartType_Balance : ChartType
    {
        ThreadSafeList<Order> Orders;

        public override string Name => "Balance";

        public override string DefaultChartName => "Balance";

        public override void PrepareDraw()
        {
            // The same list is locked by the bar chart types while they rebuild it, so readers
            // never see a half-filled axis.
            lock (Chart.MultiChart.DateTimes)
            {
                if (Chart.MultiChart.Ticker == null) return;

                // Orders and DateTimes are rebuilt together, so entry i in each refers to the same
                // order.
                Orders = new ThreadSafeList<Order>();
                Chart.MultiChart.DateTimes.Clear();
                try
                {
                    // Newest close first; a null Closed sorts below every date, so such orders
                    // come last and are given the current time on the axis.
                    var ordersClosed
                        = Chart.Simulation.Account.Orders.OpenedClosed
                              .OrderByDescending(x => x.Closed)
                              .ToArray();
                    // Takes at most PointCount + 2 orders, and the break ends early when fewer
                    // exist: with PointCount 50 and 12 closed orders, 12 are kept.
                    for (var i = 0; i < Chart.MultiChart.PointCount + 2; i++)
                    {
                        var order = i < ordersClosed.Length
                                        ? ordersClosed[i]
                                        : null;
                        if (order == null) break;

                        Orders.Add(order);
                        Chart.MultiChart.DateTimes.Add(order.Closed ?? DateTime.Now);
                    }
                }
                catch
                {
                    // Any failure while reading the account's orders leaves Orders empty, so Draw
                    // shows only the initial balance level.
                    Orders.Clear();
                }
            }
        }

        public override void Draw(GDI gdi)
        {
            if (Chart.MultiChart.Ticker == null) return;

            // Seeding both bounds with the starting balance keeps that level inside the visible
            // range.
            Chart.MaxValue = Chart.Simulation.Account.InitialBalance;
            Chart.MinValue = Chart.Simulation.Account.InitialBalance;
            Chart.Precision = 0;

            foreach (var order in Orders)
            {
                Chart.Precision = 0;
                // With a zero initial balance the first order seeds both bounds instead.
                if (Chart.MaxValue == 0)
                {
                    Chart.MaxValue = order.ClosedBalance;
                    Chart.MinValue = order.ClosedBalance;
                }
                if (order.ClosedBalance > Chart.MaxValue)
                {
                    Chart.MaxValue = order.ClosedBalance;
                }
                if (order.ClosedBalance < Chart.MinValue)
                {
                    Chart.MinValue = order.ClosedBalance;
                }
            }
            // Example: balances 9500 to 10500 at zoom 1 give a span of 1000, padded by 200 each
            // side to 9300..10700.
            var valueRange = Chart.MaxValue - Chart.MinValue;
            valueRange /= Chart.VerticalZoom;
            // A span of at least 1000 value units keeps a nearly flat curve from being stretched
            // across the full height.
            valueRange = Math.Max(valueRange, 1000);
            Chart.MaxValue += valueRange / 5;
            Chart.MinValue -= valueRange / 5;

            valueRange = Chart.MaxValue - Chart.MinValue;
            if (valueRange == 0)
            {
                Chart.MinValue = 0;
                Chart.MaxValue++;
                valueRange = Chart.MaxValue - Chart.MinValue;
            }
            // Pixels per value unit; the scroll offset below is in pixels, so dividing by this
            // ratio turns it into a value shift applied to both bounds.
            Chart.ValueAspectRatio = Chart.Rect.Height / valueRange;
            Chart.MinValue += Chart.VerticalScroll / Chart.ValueAspectRatio;
            Chart.MaxValue += Chart.VerticalScroll / Chart.ValueAspectRatio;

            using (gdi.Surface.BeginLayer())
            {
                Chart.DrawHorizontalGrid(gdi);
            }

            using (gdi.Surface.BeginLayer())
            {
                // Each step draws from the previous order's slot, already moved left by one
                // BarDistance, to the current order's slot; Math.Max keeps the end x at 1 or more.
                var barCenterX    = Chart.MultiChart.RightBarX;
                Order   previousOrder = null;
                foreach (var order in Orders)
                {
                    if (previousOrder != null)
                    {
                        Chart.DrawLine(gdi,
                                       gdi.Pen(Chart.Settings.Colors.BidPriceIndicatorColor, DashStyle.Solid, 2),
                                       barCenterX + Chart.Settings.BarWidth + Chart.Settings.BarSpacing,
                                       Chart.ValueToY(previousOrder.ClosedBalance),
                                       Math.Max(barCenterX, 1),
                                       Chart.ValueToY(order.ClosedBalance));
                    }
                    previousOrder =  order;
                    barCenterX    -= Chart.MultiChart.BarDistance;
                }
                // Closes the curve by joining the oldest plotted order to the initial balance, as
                // long as that slot is still right of the left edge.
                if (previousOrder != null && barCenterX > 0)
                {
                    Chart.DrawLine(gdi,
                                   gdi.Pen(Chart.Settings.Colors.BidPriceIndicatorColor, DashStyle.Solid, 2),
                                   barCenterX + Chart.Settings.BarWidth + Chart.Settings.BarSpacing,
                                   Chart.ValueToY(previousOrder.ClosedBalance),
                                   Math.Max(barCenterX, 1),
                                   Chart.ValueToY(previousOrder.Account.InitialBalance));
                }
            }

            // Draw InitialBalance

            new Primitive_HorizontalLevel(
                Chart,
                gdi.Pen(Chart.MultiChart.Settings.Colors.AskPriceIndicatorColor, DashStyle.Solid, 1),
                Chart.Simulation.Account.InitialBalance,
                Chart.MultiChart.Settings.Colors.BackgroundColor, null) { }
                .Draw(gdi);

            // Draw Current Balance

            var lastOrder = Orders.Count > 0 ? Orders[0] : null;
            // Orders[0] is the most recently closed order because of the descending sort, so its
            // ClosedBalance is the current balance.
            if (lastOrder != null)
            {
                Primitive_HorizontalLevel currentBalanceLevel
                    = new Primitive_HorizontalLevel(
                        Chart,
                        gdi.Pen(Chart.MultiChart.Settings.Colors.BidPriceIndicatorColor, DashStyle.Solid, 1),
                        lastOrder.ClosedBalance,
                        Chart.MultiChart.Settings.Colors.BackgroundColor, null);
                currentBalanceLevel.Draw(gdi);
            }
        }


        /// <summary>
        /// No snapping here: the value under the cursor is returned as is.
        /// </summary>
        public override double MagnetPrice(Point point)
        {
            return Chart.YToValue(Chart.ScreenToY(point.Y));
        }
    }
}
