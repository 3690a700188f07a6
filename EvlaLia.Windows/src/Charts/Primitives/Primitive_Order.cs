/*
 * Assembles the on-chart view of one trading order: horizontal levels for the open, target,
 * stop-loss and take-profit prices, open and close signs, a result line, a hover tooltip, and live
 * previews while a level is being dragged. Everything is built in the constructor from the order's
 * state, the current Mode, the mouse position and the static HoverPoint, then stored in
 * Primitives, which Draw and HitTest walk. OnMouseDown picks a drag mode from the level under the
 * cursor and sets the starting MovingPrice. OnMouseMove chooses a cursor, records the hover point
 * in Normal mode and reports a validated price through its ref parameter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Quotes.Timeframes;
using EvlaLia.Data.Simulations.Accounts;
using Accounts = EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Windows.Charts.Primitives
{
    public class Primitive_Order : Primitive
    {
        public readonly Order Order;

        /// <summary>
        /// Holds every child to draw and hit test, in insertion order. Each of the four level
        /// fields below is also added here when it is created.
        /// </summary>
        private readonly List<Primitive> Primitives = new List<Primitive>();

        /// <summary>
        /// Each level field is null when the order's state gives no such level, and every use
        /// checks for null first.
        /// </summary>
        private readonly Primitive_HorizontalLevel OpenPriceLevel;
        private readonly Primitive_HorizontalLevel TargetPriceLevel;
        private readonly Primitive_HorizontalLevel StopLossLevel;
        private readonly Primitive_HorizontalLevel TakeProfitLevel;

        public OrderModes Mode;
        public double MovingPrice;
        public DateTime MovingDateTime;

        /// <summary>
        /// Static, so one hover position is shared by all order primitives. OnMouseMove writes it
        /// and the next constructor reads it in Normal mode.
        /// </summary>
        private static Point HoverPoint;

        public Primitive_Order(GDI gdi, Chart chart, Order order, OrderModes mode, double movingPrice, DateTime movingDateTime)
            : base(chart)
        {
            Order = order;

            Mode = mode;
            MovingPrice = movingPrice;
            MovingDateTime = movingDateTime;

            if (order.IsOpen)
            {
                OpenPriceLevel = new Primitive_HorizontalLevel(chart, gdi.Pen(chart.Settings.Colors.OrderOpenPriceBackColor, DashStyle.Dot, 1), order.OpenPrice, chart.Settings.Colors.OrderOpenPriceTextColor, order.TypeString + " #" + order.ID);
                Primitives.Add(OpenPriceLevel);
            }

            if (order.IsPending)
            {
                TargetPriceLevel = new Primitive_HorizontalLevel(chart, gdi.Pen(chart.Settings.Colors.OrderTargetPriceBackColor, DashStyle.Dot, 1), order.TargetPrice, chart.Settings.Colors.OrderTargetPriceTextColor, order.TypeString + " #" + order.ID);
                Primitives.Add(TargetPriceLevel);
            }

            // A stop-loss or take-profit price of 0 means none is set, so no level is made for it;
            // closed orders get neither level.
            if (!order.IsClosed && order.StopLossPrice != 0)
            {
                StopLossLevel = new Primitive_HorizontalLevel(chart, gdi.Pen(chart.Settings.Colors.OrderStopLossPriceBackColor, DashStyle.Dot, 1), order.StopLossPrice, chart.Settings.Colors.OrderStopLossPriceTextColor, "sl #" + order.ID);
                Primitives.Add(StopLossLevel);
            }

            if (!order.IsClosed && order.TakeProfitPrice != 0)
            {
                TakeProfitLevel = new Primitive_HorizontalLevel(chart, gdi.Pen(chart.Settings.Colors.OrderTakeProfitPriceBackColor, DashStyle.Dot, 1), order.TakeProfitPrice, chart.Settings.Colors.OrderTakeProfitPriceTextColor, "tp #" + order.ID);
                Primitives.Add(TakeProfitLevel);
            }

            if (order.Opened.HasValue)
            {
                var primitiveSign = new Primitive_Sign(Chart, order.Opened.Value, order.OpenPrice, order.IsLong ? Signs.LongOrderOpen : Signs.ShortOrderOpen);

                // Set when the mouse is over the open sign, the close sign or the result line,
                // each counted only when it is shown for this timeframe. It marks those primitives
                // and decides whether the tooltip is added.
                var hasShade = false;

                if (TimeframeSet.Contains(Program.Settings.ShowOrderTriangles, chart.Timeframe))
                {
                    hasShade |= primitiveSign.HitTest(MultiChart.MousePoint);

                    Primitives.Add(primitiveSign);
                }

                if (order.Closed.HasValue)
                {
                    var primitiveSign2 = new Primitive_Sign(Chart, order.Closed.Value, order.ClosePrice, order.IsLong ? Signs.LongOrderClose : Signs.ShortOrderClose);

                    if (TimeframeSet.Contains(Program.Settings.ShowOrderTriangles, chart.Timeframe))
                    {
                        hasShade |= primitiveSign2.HitTest(MultiChart.MousePoint);

                        Primitives.Add(primitiveSign2);
                    }

                    if (TimeframeSet.Contains(Program.Settings.ShowOrderLines, chart.Timeframe))
                    {
                        // The result line is green for a profit of zero or more, otherwise
                        // orange-red.
                        var c = order.Profit >= 0 ? Color.ForestGreen : Color.OrangeRed;
                        var primitiveLine = new Primitive_Line(Chart, gdi.Pen(c, DashStyle.Dot, 1), order.Opened.Value, order.OpenPrice, order.Closed.Value, order.ClosePrice) { AntiAlias = true, Clipped = true };

                        hasShade |= primitiveLine.HitTest(MultiChart.MousePoint);

                        Primitives.Add(primitiveLine);

                        primitiveLine.Highlighted = hasShade;
                    }

                    primitiveSign2.Highlighted = hasShade;
                }

                primitiveSign.Highlighted = hasShade;

                // The first tooltip line holds the money profit and pips, the second the open and
                // close prices, and a third holds the order comment when there is one.
                var text = Format.FormatMoney(Order.Profit, chart.Simulation.Account.CurrencyFormatting) + "  " + Format.FormatCount(Order.ProfitPips, " ") + " pps\r\n";
                text += order.Ticker.FormatPrice(order.OpenPrice) + " " + order.Ticker.FormatPrice(order.ClosePrice);

                if (Order.Comment.HasValue())
                    text += "\r\n" + Order.Comment;

                // The tooltip is placed above the current mouse position.
                if (hasShade)
                    Primitives.Add(new Primitive_Text(Chart, MultiChart.MousePoint.X, MultiChart.MousePoint.Y, text, Locations.Above, MultiChart.Settings.ChartFont, order.Profit >= 0 ? Color.ForestGreen : Color.OrangeRed)
                    {
                        BackColor = MultiChart.Settings.Colors.BackgroundColor
                    });
            }

            // Pending limit and stop orders get a sign at their creation time and target price;
            // other order types add nothing here.
            if (order.IsPending)
            {
                switch (order.Type)
                {
                    case Order.Types.Limit:
                        Primitives.Add(new Primitive_Sign(Chart, order.Created, order.TargetPrice, order.IsLong ? Signs.BuyLimitOrder : Signs.SellLimitOrder));
                        break;

                    case Order.Types.Stop:
                        Primitives.Add(new Primitive_Sign(Chart, order.Created, order.TargetPrice, order.IsLong ? Signs.BuyStopOrder : Signs.SellStopOrder));
                        break;
                }
            }

            switch (Mode)
            {
                case OrderModes.Normal:

                    if (StopLossLevel != null && StopLossLevel.HitTest(HoverPoint))
                        HighlightStopLoss(gdi, StopLossLevel.Price);

                    if (TakeProfitLevel != null && TakeProfitLevel.HitTest(HoverPoint))
                        HighlightTakeProfit(gdi, TakeProfitLevel.Price);

                    if ((OpenPriceLevel != null && OpenPriceLevel.HitTest(HoverPoint)) || (TargetPriceLevel != null && TargetPriceLevel.HitTest(HoverPoint)))
                    {
                        if (StopLossLevel != null)
                            HighlightStopLoss(gdi, StopLossLevel.Price);

                        if (TakeProfitLevel != null)
                            HighlightTakeProfit(gdi, TakeProfitLevel.Price);
                    }
                    break;

                case OrderModes.MovingStopLoss:
                    HighlightStopLoss(gdi, MovingPrice);
                    break;

                case OrderModes.MovingTakeProft:
                    HighlightTakeProfit(gdi, MovingPrice);
                    break;

                // When neither level exists yet, one drag decides which is made. A price on the
                // losing side of the base (below it for a long, above it for a short) previews a
                // stop-loss, and the other side previews a take-profit, each only when valid and
                // not already set. A price equal to the base previews nothing.
                case OrderModes.MovingStopLossOrTakeProfit:

                    var basePrice = Order.IsPending ? Order.TargetPrice : Order.OpenPrice;

                    if ((Order.IsLong && MovingPrice < basePrice) || (!Order.IsLong && MovingPrice > basePrice))
                    {
                        if (Order.IsValidStopLossPrice(MovingPrice) && Order.StopLossPrice == 0)
                            HighlightStopLoss(gdi, MovingPrice);
                    }

                    if ((Order.IsLong && MovingPrice > basePrice) || (!Order.IsLong && MovingPrice < basePrice))
                    {
                        if (Order.IsValidTakeProfitPrice(MovingPrice) && Order.TakeProfitPrice == 0)
                            HighlightTakeProfit(gdi, MovingPrice);
                    }

                    break;

                case OrderModes.MovingTargetPrice:

                    // The whole order is previewed as moved, so stop-loss and take-profit keep
                    // their distance from the target. Example: target 1.2000 with stop-loss 1.1950
                    // dragged to 1.2100 previews a stop-loss at 1.1950 - 1.2000 + 1.2100 = 1.2050.
                    Primitives.Add(new Primitive_HorizontalLevel(chart, gdi.Pen(chart.Settings.Colors.OrderTargetPriceBackColor, DashStyle.Solid, 1), MovingPrice, Settings.Colors.OrderTargetPriceTextColor));

                    if (Order.StopLossPrice != 0)
                        Primitives.Add(new Primitive_HorizontalLevel(chart, gdi.Pen(chart.Settings.Colors.OrderStopLossPriceBackColor, DashStyle.Solid, 1), Order.StopLossPrice - Order.TargetPrice + MovingPrice, Settings.Colors.OrderStopLossPriceTextColor));

                    if (Order.TakeProfitPrice != 0)
                        Primitives.Add(new Primitive_HorizontalLevel(chart, gdi.Pen(Settings.Colors.OrderTakeProfitPriceBackColor, DashStyle.Solid, 1), Order.TakeProfitPrice - Order.TargetPrice + MovingPrice, Settings.Colors.OrderTakeProfitPriceTextColor));

                    break;
            }

            // This runs last and overwrites the Highlighted values set above: every child,
            // including previews and the tooltip, is highlighted exactly when the mouse is over
            // some part of the order.
            var isHit = HitTest(chart.MultiChart.MousePoint);

            foreach (var primitive in Primitives)
                primitive.Highlighted = isHit;
        }

        /// <summary>
        /// Adds a solid stop-loss level at price and a distance marker at MovingDateTime between
        /// price and the base price. The base is the target price for pending orders and the open
        /// price otherwise. The marker is labelled with the distance in points and its money value.
        /// The difference is taken in the order's direction, so a stop below a long's base is
        /// negative before ToInt32Safe converts it with the ticker precision.
        /// </summary>
        private void HighlightStopLoss(GDI gdi, double price)
        {
            Primitives.Add(new Primitive_HorizontalLevel(Chart, gdi.Pen(Chart.MultiChart.Settings.Colors.OrderStopLossPriceBackColor, DashStyle.Solid, 1), price, Settings.Colors.OrderStopLossPriceTextColor));

            var basePrice = Order.IsPending ? Order.TargetPrice : Order.OpenPrice;
            var points = Price.ToInt32Safe(Order.IsLong ? price - basePrice : basePrice - price, Order.Ticker.Precision);
            // The money amount is the account's profit per pip for this ticker, direction, size
            // and simulation time, multiplied by the points.
            var profit = Format.FormatMoney(Order.Account.GetProfitPerPip(Order.Ticker, Order.IsLong, Order.Size, Order.Simulation.DateTime) * points, Chart.Simulation.Account.CurrencyFormatting);

            Primitives.Add(new Primitive_Distance(Chart, gdi.Pen(Settings.Colors.OrderStopLossPriceBackColor, DashStyle.Solid, 1), MovingDateTime, price, basePrice, points + " " + profit));
        }

        /// <summary>
        /// Works like HighlightStopLoss but with take-profit colours; a take-profit above a long's
        /// base gives a positive difference.
        /// </summary>
        private void HighlightTakeProfit(GDI gdi, double price)
        {
            Primitives.Add(new Primitive_HorizontalLevel(Chart, gdi.Pen(Chart.MultiChart.Settings.Colors.OrderTakeProfitPriceBackColor, DashStyle.Solid, 1), price, Settings.Colors.OrderTakeProfitPriceTextColor));

            var basePrice = Order.IsPending ? Order.TargetPrice : Order.OpenPrice;
            var points = Price.ToInt32Safe(Order.IsLong ? price - basePrice : basePrice - price, Order.Ticker.Precision);
            var profit = Format.FormatMoney(Order.Account.GetProfitPerPip(Order.Ticker, Order.IsLong, Order.Size, Order.Simulation.DateTime) * points, Chart.Simulation.Account.CurrencyFormatting);

            Primitives.Add(new Primitive_Distance(Chart, gdi.Pen(Settings.Colors.OrderTakeProfitPriceBackColor, DashStyle.Solid, 1), MovingDateTime, price, basePrice, points + " " + profit));
        }

        /// <summary>
        /// The level fields are drawn first, then each entry of Primitives in the order it was
        /// added.
        /// </summary>
        public override void Draw(GDI gdi)
        {
            if (OpenPriceLevel != null)
                OpenPriceLevel.Draw(gdi);

            if (TargetPriceLevel != null)
                TargetPriceLevel.Draw(gdi);

            if (StopLossLevel != null)
                StopLossLevel.Draw(gdi);

            if (TakeProfitLevel != null)
                TakeProfitLevel.Draw(gdi);

            if (Primitives.Count > 0)
            {
                foreach (var primitive in Primitives)
                    primitive.Draw(gdi);
            }
        }

        /// <summary>
        /// Checks run in priority order: open level, target level, stop-loss, take-profit. The
        /// first match sets Mode and the starting MovingPrice and returns a split cursor; null
        /// means nothing was hit. Clicking the open level starts creating whichever of stop-loss
        /// and take-profit is missing, and with both set it falls through to the later checks.
        /// </summary>
        public Cursor OnMouseDown(Point point, Keys keys)
        {
            if (OpenPriceLevel != null && OpenPriceLevel.HitTest(point))
            {
                if (Order.StopLossPrice == 0 || Order.TakeProfitPrice == 0)
                {
                    if (Order.StopLossPrice == 0 && Order.TakeProfitPrice == 0)
                    {
                        Mode = OrderModes.MovingStopLossOrTakeProfit;
                        MovingPrice = Order.OpenPrice;
                        return Cursors.HSplit;
                    }

                    if (Order.StopLossPrice == 0)
                    {
                        Mode = OrderModes.MovingStopLoss;
                        MovingPrice = Order.OpenPrice;
                        return Cursors.HSplit;
                    }

                    if (Order.TakeProfitPrice == 0)
                    {
                        Mode = OrderModes.MovingTakeProft;
                        MovingPrice = Order.OpenPrice;
                        return Cursors.HSplit;
                    }
                }
            }

            if (TargetPriceLevel != null && TargetPriceLevel.HitTest(point))
            {
                // With Ctrl held, the target level starts creating a missing stop-loss or
                // take-profit like the open level does, starting from the order's open price, and
                // if both exist it falls through. Without Ctrl it starts dragging the target
                // itself.
                if ((keys & Keys.Control) == Keys.Control)
                {
                    if (Order.StopLossPrice == 0 && Order.TakeProfitPrice == 0)
                    {
                        Mode = OrderModes.MovingStopLossOrTakeProfit;
                        MovingPrice = Order.OpenPrice;
                        return Cursors.HSplit;
                    }

                    if (Order.StopLossPrice == 0)
                    {
                        Mode = OrderModes.MovingStopLoss;
                        MovingPrice = Order.OpenPrice;
                        return Cursors.HSplit;
                    }

                    if (Order.TakeProfitPrice == 0)
                    {
                        Mode = OrderModes.MovingTakeProft;
                        MovingPrice = Order.OpenPrice;
                        return Cursors.HSplit;
                    }
                }
                else
                {
                    Mode = OrderModes.MovingTargetPrice;
                    MovingPrice = Order.TargetPrice;
                    return Cursors.HSplit;
                }
            }

            if (StopLossLevel != null && StopLossLevel.HitTest(point))
            {
                Mode = OrderModes.MovingStopLoss;
                MovingPrice = Order.StopLossPrice;
                return Cursors.HSplit;
            }

            if (TakeProfitLevel != null && TakeProfitLevel.HitTest(point))
            {
                Mode = OrderModes.MovingTakeProft;
                MovingPrice = Order.TakeProfitPrice;
                return Cursors.HSplit;
            }

            return null;
        }

        public Cursor OnMouseMove(Point point, Keys keys, ref double movingPrice)
        {
            // Outside the chart area nothing changes, not even HoverPoint.
            if (!Chart.Rect.Contains(point))
                return null;

            // Converts the cursor's screen Y to a chart value, the price every drag mode uses.
            var price = Chart.YToValue(Chart.ScreenToY(point.Y));

            // Cleared on each move, so only Normal mode leaves a hover position for the
            // constructor to highlight from.
            HoverPoint = new Point(-1, -1);

            switch (Mode)
            {
                case OrderModes.Normal:
                    HoverPoint = point;

                    // In Normal mode a split cursor appears over any level that a click would act
                    // on, mirroring OnMouseDown. With nothing under the cursor it falls through
                    // and returns null.
                    if (StopLossLevel != null && StopLossLevel.HitTest(HoverPoint))
                        return Cursors.HSplit;

                    if (TakeProfitLevel != null && TakeProfitLevel.HitTest(HoverPoint))
                        return Cursors.HSplit;

                    if (TargetPriceLevel != null && TargetPriceLevel.HitTest(HoverPoint))
                    {
                        if ((keys & Keys.Control) == Keys.Control)
                        {
                            if (StopLossLevel == null || TakeProfitLevel == null)
                                return Cursors.HSplit;
                        }
                        else
                            return Cursors.HSplit;
                    }

                    if (OpenPriceLevel != null && OpenPriceLevel.HitTest(HoverPoint))
                    {
                        if (StopLossLevel == null || TakeProfitLevel == null)
                            return Cursors.HSplit;
                    }
                    break;

                // Drag modes reject invalid prices with a No cursor and leave movingPrice
                // unchanged. Valid prices are written to the caller's variable, not to the
                // MovingPrice field.
                case OrderModes.MovingStopLoss:

                    if (!Order.IsValidStopLossPrice(price))
                        return Cursors.No;

                    movingPrice = price;

                    return Cursors.HSplit;

                case OrderModes.MovingTakeProft:

                    if (!Order.IsValidTakeProfitPrice(price))
                        return Cursors.No;

                    movingPrice = price;

                    return Cursors.HSplit;

                case OrderModes.MovingTargetPrice:

                    if (!Order.IsValidTargetPrice(price))
                        return Cursors.No;

                    movingPrice = price;

                    return Cursors.HSplit;

                case OrderModes.MovingStopLossOrTakeProfit:

                    // Accepts a price that is valid as either a stop-loss or a take-profit; the
                    // constructor later decides which one it previews.
                    if (!Order.IsValidStopLossPrice(price) && !Order.IsValidTakeProfitPrice(price))
                        return Cursors.No;

                    movingPrice = price;

                    return Cursors.HSplit;
            }

            return null;
        }

        /// <summary>
        /// True when the point is on any level or on any other child in Primitives, such as the
        /// signs, the result line or a preview.
        /// </summary>
        public override bool HitTest(Point point)
        {
            if (OpenPriceLevel != null && OpenPriceLevel.HitTest(point))
                return true;

            if (TargetPriceLevel != null && TargetPriceLevel.HitTest(point))
                return true;

            if (StopLossLevel != null && StopLossLevel.HitTest(point))
                return true;

            if (TakeProfitLevel != null && TakeProfitLevel.HitTest(point))
                return true;

            foreach (var primitive in Primitives)
            {
                if (primitive.HitTest(point))
                    return true;
            }

            return false;
        }
    }
}
