/*
 * Lazily loads an account's orders once and keeps filtered views of them, each memoized in its own
 * field. All fetches the orders related through Order.Account, and the other views filter All or
 * Closed. After Flush nulls every field and raises Flushed, each view rebuilds from fresh data on
 * its next read.
 */
namespace EvlaLia.Data.Simulations.Accounts
{
    using System;
    using System.Linq;

    public class OrderCache
    {
        private readonly Account Account;

        private Order[] _all;

        private Order[] _open;

        private Order[] _pending;

        private Order[] _openAndPending;

        private Order[] _closed;

        private Order[] _openedClosed;

        public OrderCache(Account account)
        {
            this.Account = account;
        }

        public Order[] All
        {
            get
            {
                lock (this)
                {
                    // The null check and the load share the lock, so concurrent first reads fetch
                    // from the account only once.
                    return _all ?? (_all = Account.GetOneToMany<Order>(nameof(Order.Account)).ToArray());
                }
            }
        }

        public Order[] Open => _open ?? (_open = All.Where(x => x.IsOpen).ToArray());

        public Order[] Pending => _pending ?? (_pending = All.Where(x => x.IsPending).ToArray());

        public Order[] OpenAndPending
            => _openAndPending ?? (_openAndPending = Extentions.Concat(Open, Pending).ToArray());

        public Order[] Closed => _closed ?? (_closed = All.Where(x => x.IsClosed).ToArray());

        public Order[] OpenedClosed
            => _openedClosed ?? (_openedClosed
                = Closed.Where(x => x.WasOpen).ToArray());

        public event EventHandler<EventArgs> Flushed;

        public void Flush()
        {
            lock (this)
            {
                _all = null;
                _open = null;
                _pending = null;
                _openAndPending = null;
                _closed = null;
                _openedClosed = null;

                // Raised under the lock after every field is cleared, so a handler that reads a
                // view gets reloaded data.
                Flushed?.Invoke(this, new EventArgs());
            }
        }
    }
}
