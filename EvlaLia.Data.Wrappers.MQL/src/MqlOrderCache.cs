/*
 * Converts the orders held by an OrderCache into MqlOrder arrays, one for open and pending orders
 * and one for closed orders, on first read. Both arrays are dropped when the source raises
 * Flushed, and the next read rebuilds them through the supplied converter.
 */
using System;
using System.Linq;
using EvlaLia.Data.Simulations.Accounts;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlOrderCache
    {
        private readonly OrderCache Orders;
        private readonly Func<Order, MqlOrder> Converter;

        private MqlOrder[] _active;
        private MqlOrder[] _history;

        public MqlOrderCache(OrderCache orders, Func<Order, MqlOrder> converter)
        {
            Orders = orders;
            Converter = converter;
            // Subscribed in the constructor and never unsubscribed, so the source keeps a
            // reference to this cache.
            Orders.Flushed += Flush;
        }

        private void Flush(object sender, EventArgs e)
        {
            _active = null;
            _history = null;
        }

        public MqlOrder[] Active
        {
            // The converter runs once per order on each rebuild, and reads between flushes return
            // the same array instance.
            get { return _active ?? (_active = Orders.OpenAndPending.Select(x => Converter(x)).ToArray()); }
        }

        public MqlOrder[] History
        {
            get { return _history ?? (_history = Orders.Closed.Select(x => Converter(x)).ToArray()); }
        }
    }
}
