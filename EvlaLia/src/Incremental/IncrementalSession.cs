/*
 * Creates IncrementalTable instances on demand by name and keeps them for the session's lifetime.
 * It allows one transaction at a time. BeginTransaction enters a monitor and still holds it when
 * it returns; only the transaction's Disposed event releases it, so the transaction must be
 * disposed on the thread that started it.
 */
using System;
using System.Collections.Generic;

namespace EvlaLia.Incremental
{
    public class IncrementalSession
    {
        public readonly IncrementalDatabase Database;

        internal readonly Dictionary<string, IncrementalTable> Tables = new Dictionary<string, IncrementalTable>();

        private readonly object TransactionLock = new object();

        private IncrementalTransaction Transaction;

        public IncrementalSession(IncrementalDatabase database)
        {
            Database = database;
        }

        public IncrementalTable this[string name]
        {
            get
            {
                if (!name.HasValue()) throw new NotSupportedException("Table name can't be empty");
                // The first access to a name creates and stores the table; later calls return that
                // same instance.
                return Tables.GetValue(name) ?? (Tables[name] = new IncrementalTable(this, name));
            }
        }

        public IncrementalTransaction BeginTransaction()
        {
            System.Threading.Monitor.Enter(TransactionLock);
            try
            {
                // Monitor is reentrant, so a nested call on the thread that holds it arrives here
                // and throws instead of blocking.
                if (Transaction != null) throw new NotSupportedException("Parallel transactions detected");
                Transaction = new IncrementalTransaction(this);
            }
            catch
            {
                // Releases the monitor if the check or the constructor throws, so a failed start
                // does not leave the session locked.
                System.Threading.Monitor.Exit(TransactionLock);
                throw;
            }
            Transaction.Disposed += Transaction_Disposed;
            return Transaction;
        }

        private void Transaction_Disposed(object sender, EventArgs e)
        {
            Transaction.Disposed -= Transaction_Disposed;
            Transaction = null;
            System.Threading.Monitor.Exit(TransactionLock);
        }
    }
}
