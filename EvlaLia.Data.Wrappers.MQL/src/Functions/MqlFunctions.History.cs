using System;
using System.Linq;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// The closed orders chosen by the last HistorySelect, HistorySelectByPosition or
        /// HistoryOrderSelect. Empty until one of them runs.
        /// </summary>
        private MqlOrder[] HistoryOrders = new MqlOrder[0];

        /// <summary>
        /// Selects the closed orders whose close time lies in the inclusive range from, to.
        /// </summary>
        public override bool HistorySelect(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long from = parameters.Next(0L);
            long to = parameters.Next(long.MaxValue);
            HistoryOrders = Wrapper.Account.Orders.History.Where(x => x.CloseTime >= from && x.CloseTime <= to).ToArray();
            return true;
        }

        public override bool HistorySelectByPosition(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long position = parameters.Next(0L);
            HistoryOrders = Wrapper.Account.Orders.History.Where(x => x.PositionID == position).ToArray();
            return HistoryOrders.Length > 0;
        }

        /// <summary>
        /// Selects the one closed order with the ticket. An unknown ticket empties the selection
        /// and returns false.
        /// </summary>
        public override bool HistoryOrderSelect(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            long ticket = parameters.Next(0L);
            HistoryOrders = Wrapper.Account.Orders.History.Where(x => x.Ticket == ticket).ToArray();
            return HistoryOrders.Length > 0;
        }

        public override int HistoryOrdersTotal(params object[] p)
        {
            return HistoryOrders.Length;
        }

        /// <summary>
        /// An index outside the selection gives ticket 0.
        /// </summary>
        public override ulong HistoryOrderGetTicket(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int index = parameters.Next(0);
            MqlOrder order = HistoryOrders.GetAtOrDefault(index);
            if (order == null)
                return 0;
            return (ulong)order.Ticket;
        }

        /// <summary>
        /// The three getters read the property of the selected closed order with the ticket, as
        /// OrderGetDouble, OrderGetInteger and OrderGetString read the selected order. The order
        /// selection is put back afterwards. An unknown ticket gives 0 or "".
        /// </summary>
        public override double HistoryOrderGetDouble(params object[] p)
        {
            return WithHistoryOrder(p, OrderGetDouble, 0.0);
        }

        public override long HistoryOrderGetInteger(params object[] p)
        {
            return WithHistoryOrder(p, OrderGetInteger, 0L);
        }

        public override string HistoryOrderGetString(params object[] p)
        {
            return WithHistoryOrder(p, OrderGetString, "");
        }

        private T WithHistoryOrder<T>(object[] p, Func<object[], T> get, T none)
        {
            FunctionParameters parameters = Parameters(p);
            long ticket = parameters.Next(0L);
            MqlOrder order = HistoryOrders.FirstOrDefault(x => x.Ticket == ticket);
            if (order == null)
                return none;

            MqlOrder selected = Wrapper.Account.SelectedOrder;
            Wrapper.Account.SelectedOrder = order;
            try
            {
                return get(p.Skip(1).ToArray());
            }
            finally
            {
                Wrapper.Account.SelectedOrder = selected;
            }
        }

        // Deals: the simulated account keeps orders, not the deals that filled them.
        [NotImplemented]
        public override bool HistoryDealSelect(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override int HistoryDealsTotal(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override ulong HistoryDealGetTicket(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override double HistoryDealGetDouble(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override long HistoryDealGetInteger(params object[] p)
        {
            throw new NotImplementedException();
        }

        [NotImplemented]
        public override string HistoryDealGetString(params object[] p)
        {
            throw new NotImplementedException();
        }
    }
}
