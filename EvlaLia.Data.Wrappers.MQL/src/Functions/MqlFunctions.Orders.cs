/*
 * Implements the order functions on top of Wrapper.Account. Close, close-by, delete and modify
 * find an order by ticket, searching the active list before the history list, and hand the work to
 * that MqlOrder's own method; they return false when no ticket matches. The read functions work on
 * Account.SelectedOrder, which OrderGetTicket sets, so a selection must come first; with nothing
 * selected they give 0 or an empty string. The margin and profit calculators, and the property
 * getters called with more than one argument, throw NotSupportedException.
 */
using EvlaLia.Data.Wrappers.MQL.Chart;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;
using System;
using System.Linq;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions : MqlFunctionsDeclarations
    {
        [NotImplemented]
        public override bool OrderCalcMargin(params object[] p)
        {
            throw new NotSupportedException("OrderCalcMargin ref parameters not supported yet");
        }

        [NotImplemented]
        public override bool OrderCalcProfit(params object[] p)
        {
            throw new NotSupportedException("OrderCalcProfit ref parameters not supported yet");
        }

        /// <summary>
        /// Takes the request object, then the check-result object, and gives false without calling
        /// the account if either is null. Both are wrapped so that Account.CheckOrder works on
        /// typed views of them, and its return value is passed through.
        /// </summary>
        public override bool OrderCheck(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            object inputL = parameters.Next<object>(null);
            object outputL = parameters.Next<object>(null);
            if (inputL == null)
                return false;
            if (outputL == null)
                return false;
            MqlTradeRequestWrapper request = new MqlTradeRequestWrapper(inputL);
            MqlTradeCheckResultWrapper result = new MqlTradeCheckResultWrapper(outputL);
            return Wrapper.Account.CheckOrder(request, result);
        }

        public override bool OrderClose(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Arguments are ticket, lots, price, slippage and colour. The ticket is read as an int
            // and compared with each order's Ticket.
            int ticket = parameters.Next(0);
            double lots = parameters.Next(0d);
            double price = parameters.Next(0d);
            int slippage = parameters.Next(0);
            int color = parameters.Next(0);

            // Active orders are searched first, so a ticket found in both lists resolves to the
            // active one. History is scanned only when Active has no match.
            MqlOrder order = Wrapper.Account.Orders.Active.FirstOrDefault(x => x.Ticket == ticket)
                ?? Wrapper.Account.Orders.History.FirstOrDefault(x => x.Ticket == ticket);

            if (order == null)
                return false;

            // MqlOrder.Close decides whether the close succeeds. The colour int is converted with
            // FromMqlColor first.
            return order.Close(lots, price, slippage, color.FromMqlColor());
        }

        public override bool OrderCloseBy(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int ticket = parameters.Next(0);
            int opposite = parameters.Next(0);
            int color = parameters.Next(0);

            MqlOrder order = Wrapper.Account.Orders.Active.FirstOrDefault(x => x.Ticket == ticket)
                ?? Wrapper.Account.Orders.History.FirstOrDefault(x => x.Ticket == ticket);

            if (order == null)
                return false;

            // The opposite ticket is resolved the same way. An unknown ticket on either side
            // returns false before CloseBy is called.
            MqlOrder oppositeOrder = Wrapper.Account.Orders.Active.FirstOrDefault(x => x.Ticket == opposite)
                ?? Wrapper.Account.Orders.History.FirstOrDefault(x => x.Ticket == opposite);

            if (oppositeOrder == null)
                return false;

            return order.CloseBy(oppositeOrder, color.FromMqlColor());
        }

        public override double OrderClosePrice(params object[] p)
        {
            // Like the other single-value getters in this file, this ignores its arguments and
            // reads the current selection.
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.ClosePrice;
        }

        public override long OrderCloseTime(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.CloseTime;
        }

        public override string OrderComment(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return "";
            return Wrapper.Account.SelectedOrder.Comment;
        }

        public override double OrderCommission(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.Commission;
        }

        public override bool OrderDelete(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int ticket = parameters.Next(0);
            int color = parameters.Next(0);
            MqlOrder order = Wrapper.Account.Orders.Active.FirstOrDefault(x => x.Ticket == ticket)
                ?? Wrapper.Account.Orders.History.FirstOrDefault(x => x.Ticket == ticket);

            if (order == null)
                return false;

            return order.Delete(color.FromMqlColor());
        }

        public override long OrderExpiration(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.ExpirationTime;
        }

        public override double OrderGetDouble(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Only the property id is accepted. A second argument, the by-reference form, throws
            // before any order is read, and an id the switch does not handle returns 0.
            ENUM_ORDER_PROPERTY_DOUBLE propNoL = parameters.Next(ENUM_ORDER_PROPERTY_DOUBLE.ORDER_PRICE_CURRENT);
            if (parameters.Count > 1)
                throw new NotSupportedException("OrderGetDouble ref params not supported yet");
            MqlOrder order = Wrapper.Account.SelectedOrder;
            if (order == null)
                return 0;
            switch (propNoL)
            {
                case ENUM_ORDER_PROPERTY_DOUBLE.ORDER_VOLUME_INITIAL:
                    return order.InitialLots;
                case ENUM_ORDER_PROPERTY_DOUBLE.ORDER_VOLUME_CURRENT:
                    return order.Lots;
                case ENUM_ORDER_PROPERTY_DOUBLE.ORDER_PRICE_OPEN:
                    return order.OpenPrice;
                case ENUM_ORDER_PROPERTY_DOUBLE.ORDER_SL:
                    return order.StopLoss;
                case ENUM_ORDER_PROPERTY_DOUBLE.ORDER_TP:
                    return order.TakeProfit;
                case ENUM_ORDER_PROPERTY_DOUBLE.ORDER_PRICE_CURRENT:
                    return order.CurrentPrice;
                case ENUM_ORDER_PROPERTY_DOUBLE.ORDER_PRICE_STOPLIMIT:
                    return order.StopLimitPrice;
            }
            return 0;
        }

        public override long OrderGetInteger(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            ENUM_ORDER_PROPERTY_INTEGER propNoL = parameters.Next(ENUM_ORDER_PROPERTY_INTEGER.ORDER_MAGIC);
            if (parameters.Count > 1)
                throw new NotSupportedException("OrderGetInteger ref params not supported yet");
            MqlOrder order = Wrapper.Account.SelectedOrder;
            if (order == null)
                return 0;
            switch (propNoL)
            {
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TICKET:
                    return order.Ticket;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TIME_SETUP:
                    return order.CreatedTime;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TYPE:
                    // Enum-valued properties are returned as their integer values.
                    return (int)order.Type;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_STATE:
                    return (int)order.State;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TIME_EXPIRATION:
                    return order.ExpirationTime;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TIME_DONE:
                    return order.ExecutedTime;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TIME_SETUP_MSC:
                    // For millisecond times, the stored datetime is converted to DateTime,
                    // measured from MqlConstants.ZeroDateTime and truncated to whole milliseconds.
                    // For example, 1.5 seconds after the zero point gives 1500.
                    return (long)(order.CreatedTime.FromMqlDateTime() - MqlConstants.ZeroDateTime).TotalMilliseconds;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TIME_DONE_MSC:
                    return (long)(order.ExecutedTime.FromMqlDateTime() - MqlConstants.ZeroDateTime).TotalMilliseconds;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TYPE_FILLING:
                    return (int)order.FillingType;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_TYPE_TIME:
                    return (int)order.LifeTime;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_MAGIC:
                    return order.MagicNumber;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_REASON:
                    return (int)order.Reason;
                case ENUM_ORDER_PROPERTY_INTEGER.ORDER_POSITION_ID:
                    return order.PositionID;
            }
            return 0;
        }

        public override string OrderGetString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            ENUM_ORDER_PROPERTY_STRING propNoL = parameters.Next(ENUM_ORDER_PROPERTY_STRING.ORDER_COMMENT);
            if (parameters.Count > 1)
                throw new NotSupportedException("OrderGetString ref params not supported yet");
            MqlOrder order = Wrapper.Account.SelectedOrder;
            if (order == null)
                return "";
            switch (propNoL)
            {
                case ENUM_ORDER_PROPERTY_STRING.ORDER_SYMBOL:
                    return order.Symbol;
                case ENUM_ORDER_PROPERTY_STRING.ORDER_COMMENT:
                    return order.Comment;
                case ENUM_ORDER_PROPERTY_STRING.ORDER_EXTERNAL_ID:
                    return order.ExternalID;
            }
            return "";
        }

        /// <summary>
        /// Selects and returns an order by position, counting the active list first and the history
        /// list after it.
        /// </summary>
        public override uint OrderGetTicket(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);

            int index = parameters.Next(0);
            if (index < 0)
                return 0;

            MqlOrder[] orders = Wrapper.Account.Orders.Active;
            if (index < orders.Length)
            {
                // Selecting the order is a side effect that later getters depend on. A negative or
                // out-of-range index leaves the previous selection in place.
                Wrapper.Account.SelectedOrder = orders[index];
                // The int ticket is cast to uint for the return type.
                return (uint)Wrapper.Account.SelectedOrder.Ticket;
            }
            else
            {
                // The index continues into History. With 3 active and 2 history orders, index 4
                // becomes 1 and selects History[1], while index 5 becomes 2 and returns 0.
                index -= orders.Length;
            }


            orders = Wrapper.Account.Orders.History;
            if (index < orders.Length)
            {
                Wrapper.Account.SelectedOrder = orders[index];
                return (uint)Wrapper.Account.SelectedOrder.Ticket;
            }

            return 0;
        }

        public override double OrderLots(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.Lots;
        }

        public override int OrderMagicNumber(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.MagicNumber;
        }

        public override bool OrderModify(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            // Arguments are ticket, price, stop loss, take profit, expiration and colour, with
            // expiration read as a long.
            int ticket = parameters.Next(0);
            double price = parameters.Next(0d);
            double sl = parameters.Next(0d);
            double tp = parameters.Next(0d);
            long expiration = parameters.Next(0L);
            int color = parameters.Next(0);

            MqlOrder order = Wrapper.Account.Orders.Active.FirstOrDefault(x => x.Ticket == ticket)
                ?? Wrapper.Account.Orders.History.FirstOrDefault(x => x.Ticket == ticket);

            if (order == null)
                return false;

            return order.Modify(price, sl, tp, expiration, color.FromMqlColor());
        }

        public override double OrderOpenPrice(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.OpenPrice;
        }

        public override long OrderOpenTime(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.OpenTime;
        }

        /// <summary>
        /// Writes the selected order's text form to the expert log of the script's chart.
        /// Returns 0 whether or not an order is selected.
        /// </summary>
        public override int OrderPrint(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;

            Wrapper.Chart.ExpertAdvisorLog.Add(Wrapper.Account.SelectedOrder.ToString());
            return 0;
        }

        public override double OrderProfit(params object[] p)
        {
            if (Wrapper.Account.SelectedOrder == null)
                return 0;
            return Wrapper.Account.SelectedOrder.Profit;
        }
    }
}
