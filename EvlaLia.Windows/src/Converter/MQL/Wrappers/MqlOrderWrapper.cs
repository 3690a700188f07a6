using System;
using System.Drawing;
using EvlaLia.Data.Simulations.Accounts;
using EvlaLia.Data.Wrappers.MQL;


namespace EvlaLia.Windows.Converter.MQL.Wrappers
{
    /// <summary>
    /// A simulation order as an MQL order: the ticket is the order's ID, volumes are in lots of
    /// the account, times are MQL times and 0 where the order has none. Every read goes to the
    /// live order; the actions run in the simulation transaction of the expert's tick (see
    /// Backtester) and give false when the account refuses them.
    /// </summary>
    public class MqlOrderWrapper : MqlOrder
    {
        private readonly Order Order;

        public MqlOrderWrapper(Order order)
        {
            Order = order;
        }

        private double LotSize => Order.Account.GetLotSize(Order.Ticker.Name);

        private static long Time(DateTime? dateTime) => dateTime == null ? 0 : dateTime.Value.ToMqlDateTime();

        public override int Ticket => Order.ID;
        public override int PositionID => Order.PositionID;
        public override int MagicNumber => Order.MagicNumber;

        public override ENUM_ORDER_TYPE Type
        {
            get
            {
                switch (Order.Type)
                {
                    case Order.Types.Limit: return Order.IsLong ? ENUM_ORDER_TYPE.OP_BUYLIMIT : ENUM_ORDER_TYPE.OP_SELLLIMIT;
                    case Order.Types.Stop: return Order.IsLong ? ENUM_ORDER_TYPE.OP_BUYSTOP : ENUM_ORDER_TYPE.OP_SELLSTOP;
                    default: return Order.IsLong ? ENUM_ORDER_TYPE.OP_BUY : ENUM_ORDER_TYPE.OP_SELL;
                }
            }
        }

        public override string Symbol => Order.Ticker.Name;
        public override long CreatedTime => Time(Order.Created);
        public override long ExecutedTime => Time(Order.Executed);
        public override long OpenTime => Time(Order.Opened);
        /// <summary>
        /// The target price while the order is pending.
        /// </summary>
        public override double OpenPrice => Order.IsPending ? Order.TargetPrice : Order.OpenPrice;
        public override long CloseTime => Time(Order.Closed);
        public override double ClosePrice => Order.ClosePrice;
        public override double CurrentPrice => Order.CurrentPrice;
        public override long ExpirationTime => Time(Order.Expiration);
        public override double Lots => Order.Size / LotSize;
        public override double InitialLots => Order.InitialSize / LotSize;
        public override double TakeProfit => Order.TakeProfitPrice;
        public override double StopLoss => Order.StopLossPrice;
        public override double Profit => Order.Profit;
        public override double Commission => Order.Commission;
        public override double Swap => Order.Swap;
        public override string Comment => Order.Comment ?? "";

        private bool Change(Action change)
        {
            try
            {
                change();
                return true;
            }
            catch (OrderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes that many lots at the current price; price and slippage are not checked.
        /// </summary>
        public override bool Close(double lots, double price, int slippage, Color arrowColor)
        {
            if (!Order.IsOpen) return false;
            return Change(() =>
            {
                Order.CloseArrowColor = arrowColor;
                Order.Account.CloseOrder(Order, Math.Min(lots * LotSize, Order.Size));
            });
        }

        /// <summary>
        /// Cancels a pending order.
        /// </summary>
        public override bool Delete(Color arrowColor)
        {
            if (!Order.IsPending) return false;
            return Change(() => Order.Account.CloseOrder(Order, Order.Size));
        }

        /// <summary>
        /// The price moves only a pending order; 0 for stop loss or take profit means none. False
        /// when the order refused a price.
        /// </summary>
        public override bool Modify(double price, double stoploss, double takeprofit, long expirationTime, Color arrowColor)
        {
            if (Order.IsClosed) return false;
            Change(() =>
            {
                if (Order.IsPending)
                {
                    Order.TargetPrice = price;
                    Order.Expiration = expirationTime > 0 ? expirationTime.FromMqlDateTime() : null;
                }
                Order.StopLossPrice = stoploss;
                Order.TakeProfitPrice = takeprofit;
            });
            return Order.StopLossPrice == stoploss && Order.TakeProfitPrice == takeprofit && (!Order.IsPending || Order.TargetPrice == price);
        }
    }
}
