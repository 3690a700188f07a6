/*
 * Draws the simulation account's orders for the chart's ticker and lets the user drag their price
 * levels. On mouse down, each cached order primitive is asked whether it was grabbed; the first
 * that answers gives its order, mode, date and price. Mouse moves update the date and let every
 * primitive adjust MovingPrice. Mouse up writes the new level inside a simulation transaction and
 * returns Mode to Normal. Mode also drives IsActive and how the moving order is drawn.
 */
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Windows.Charts.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvlaLia.Windows.Charts.Helpers
{
    public class Helper_Orders : Helper
    {
        /// <summary>
        /// Backing field for Mode.
        /// </summary>
        private OrderModes _mode;
        /// <summary>
        /// The order being dragged. It is set on mouse down together with a moving Mode and cleared
        /// after each commit.
        /// </summary>
        public Order MovingOrder;

        /// <summary>
        /// Price of the drag in progress. The primitives update it through ref on each move, and
        /// mouse up commits it.
        /// </summary>
        double MovingPrice;
        /// <summary>
        /// Date under the mouse, updated on each move and passed to the order primitives.
        /// </summary>
        DateTime MovingDateTime;

        public override IEnumerable<Primitive> Primitives(MultiChart multiChart, GDI gdi)
        {
            if (multiChart.Simulation != null)
            {
                Account account = multiChart.Simulation.Account;
                if (account == null)
                {
                    yield break;
                }
                // A list is filled first because C# does not allow yield return inside a try that
                // has a catch. If enumerating fails, the primitives built so far are still
                // yielded.
                List<Primitive> ps = new List<Primitive>();
                try
                {
                    foreach (Order order in account.Orders.All.Where(x => x.Ticker == multiChart.Ticker))
                    {
                        // Only the moving order gets the current Mode and so draws its drag state.
                        // All others draw as Normal, and all of them receive the moving price and
                        // date.
                        ps.Add(order == MovingOrder ? new Primitive_Order(gdi, multiChart.FirstChart, order, Mode, MovingPrice, MovingDateTime) : new Primitive_Order(gdi, multiChart.FirstChart, order, OrderModes.Normal, MovingPrice, MovingDateTime));
                    }
                }
                catch { }
                foreach(Primitive primitive in ps) yield return primitive;
            }
        }
        public OrderModes Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                // ModeChanged is raised on every set, even when the value is unchanged.
                if (ModeChanged != null)
                {
                    ModeChanged(this, new EventArgs());
                }
            }
        }
        public event EventHandler ModeChanged;
        /// <summary>
        /// True during any move mode. Helper_Scroll reads this to refuse panning while an order is
        /// dragged.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return Mode != OrderModes.Normal;
            }
        }
        public override bool HitTest(MultiChart multiChart)
        {
            return false;
        }
        /// <summary>
        /// Yields the orders whose cached primitive contains the point. It yields nothing when the
        /// point is outside the first chart or a move is in progress.
        /// </summary>
        public IEnumerable<Order> OrderHitTest(MultiChart multiChart, Point point)
        {
            Chart chart = multiChart.GetChart(0);
            if (chart != null)
            {
                if (!chart.HitTest(point))
                {
                    yield break;
                }
                if (Mode == OrderModes.Normal)
                {
                    // The Cast relies on Primitives putting only Primitive_Order items into the
                    // cache.
                    foreach (Primitive_Order primitive in CachedPrimitives.Cast<Primitive_Order>())
                    {
                        if (primitive.HitTest(point))
                        {
                            yield return primitive.Order;
                        }
                    }
                }
            }
        }

        public override Cursor OnMouseDown(MultiChart multiChart)
        {
            // While the chart is drawing, order dragging ignores the mouse.
            if (multiChart.IsDrawing)
            {
                return null;
            }

            switch (Mode)
            {
                case OrderModes.Normal:
                    // The first primitive that returns a cursor wins. Its Mode, MovingDateTime and
                    // MovingPrice, read after its OnMouseDown, start the drag.
                    foreach (Primitive_Order primitive in CachedPrimitives.Cast<Primitive_Order>())
                    {
                        Cursor cursor = primitive.OnMouseDown(multiChart.MousePoint, multiChart.Keys);
                        if (cursor != null)
                        {
                            MovingOrder = primitive.Order;
                            Mode = primitive.Mode;
                            MovingDateTime = primitive.MovingDateTime;
                            MovingPrice = primitive.MovingPrice;
                            return cursor;
                        }
                    }
                    break;
                // A press while already moving keeps the move going and shows the split cursor.
                case OrderModes.MovingStopLoss:
                case OrderModes.MovingTakeProft:
                    return Cursors.HSplit;
            }

            return null;
        }

        public override Cursor OnMouseMove(MultiChart multiChart)
        {
            if (multiChart.IsDrawing)
            {
                return null;
            }

            // If the x position has no date, the move is ignored and MovingPrice keeps its last
            // value.
            DateTime? xcross = multiChart.XToDateTime(multiChart.ScreenToX(multiChart.MousePoint.X));
            if (!xcross.HasValue)
            {
                return null;
            }

            MovingDateTime = xcross.Value;

            Cursor ret = null;
            foreach (Primitive_Order primitive in CachedPrimitives.Cast<Primitive_Order>())
            {
                // Every primitive may change MovingPrice through ref. The last non-null cursor is
                // returned, and a later null does not clear it.
                ret = primitive.OnMouseMove(multiChart.MousePoint, multiChart.Keys, ref MovingPrice) ?? ret;
            }
            return ret;
        }
        public override Cursor OnMouseUp(MultiChart multiChart)
        {
            if (multiChart.IsDrawing)
            {
                return null;
            }

            switch (Mode)
            {
                // Normal mode has nothing to commit.
                case OrderModes.Normal:
                    return null;
                case OrderModes.MovingStopLoss:
                    // Writes the stop loss from the drag in one transaction, then ends the move.
                    using (var tx = MovingOrder.Simulation.BeginTransaction())
                    {
                        MovingOrder.StopLossPrice = MovingPrice;
                        tx.Commit();
                    }
                    MovingOrder = null;
                    Mode = OrderModes.Normal;
                    break;
                case OrderModes.MovingTakeProft:
                    // Writes the take profit from the drag in one transaction, then ends the move.
                    using (var tx = MovingOrder.Simulation.BeginTransaction())
                    {
                        MovingOrder.TakeProfitPrice = MovingPrice;
                        tx.Commit();
                    }
                    MovingOrder = null;
                    Mode = OrderModes.Normal;
                    break;
                case OrderModes.MovingStopLossOrTakeProfit:
                    using (var tx = MovingOrder.Simulation.BeginTransaction())
                    {
                        // The reference is the target price for a pending order and the open price
                        // otherwise. For a long order, a lower release price sets the stop loss
                        // and an equal or higher one sets the take profit; for a short order the
                        // roles swap. For example, a long opened at 1.2000 and released at 1.1950
                        // sets the stop loss if IsValidStopLossPrice accepts it. An invalid price
                        // changes nothing, but the move still ends.
                        double value = MovingOrder.IsPending ? MovingOrder.TargetPrice : MovingOrder.OpenPrice;
                        if (MovingOrder.IsLong)
                        {
                            if (MovingPrice < value)
                            {
                                if (MovingOrder.IsValidStopLossPrice(MovingPrice))
                                {
                                    MovingOrder.StopLossPrice = MovingPrice;
                                }
                            }
                            else
                            {
                                if (MovingOrder.IsValidTakeProfitPrice(MovingPrice))
                                {
                                    MovingOrder.TakeProfitPrice = MovingPrice;
                                }
                            }
                        }
                        else
                        {
                            if (MovingPrice < value)
                            {
                                if (MovingOrder.IsValidTakeProfitPrice(MovingPrice))
                                {
                                    MovingOrder.TakeProfitPrice = MovingPrice;
                                }
                            }
                            else
                            {
                                if (MovingOrder.IsValidStopLossPrice(MovingPrice))
                                {
                                    MovingOrder.StopLossPrice = MovingPrice;
                                }
                            }
                        }
                        tx.Commit();
                    }
                    MovingOrder = null;
                    Mode = OrderModes.Normal;
                    break;
                case OrderModes.MovingTargetPrice:
                    using (var tx = MovingOrder.Simulation.BeginTransaction())
                    {
                        // Stop loss and take profit move by the same delta as the target, keeping
                        // their distance to it. For example, target 1.2000 to 1.2050 moves a
                        // 1.1950 stop to 1.2000. Levels at 0 stay at 0.
                        double delta = MovingPrice - MovingOrder.TargetPrice;
                        MovingOrder.TargetPrice = MovingPrice;
                        if (MovingOrder.StopLossPrice != 0)
                        {
                            MovingOrder.StopLossPrice += delta;
                        }
                        if (MovingOrder.TakeProfitPrice != 0)
                        {
                            MovingOrder.TakeProfitPrice += delta;
                        }
                        tx.Commit();
                    }
                    MovingOrder = null;
                    Mode = OrderModes.Normal;
                    break;
            }
            return null;
        }
    }
}
