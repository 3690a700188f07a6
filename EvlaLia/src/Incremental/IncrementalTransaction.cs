using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Incremental
{
    /// <summary>
    /// Commit gathers the columns written in the session's rows since the last commit, and the
    /// rows not yet stored, and hands them to the database as one record; the database keeps only those that differ from what it
    /// holds. Dispose rolls nothing back: uncommitted writes wait for the next Commit.
    /// </summary>
    public class IncrementalTransaction : IDisposable
    {
        public readonly IncrementalSession Session;

        public IncrementalTransaction(IncrementalSession session)
        {
            Session = session;
        }

        public event EventHandler Disposed;

        public void Commit(DateTime dateTime)
        {
            var tables = new Dictionary<string, Dictionary<int, Dictionary<string, string>>>();
            var committed = new List<IncrementalRow>();
            foreach (var table in Session.Tables.Values.ToArray())
            {
                lock (table)
                {
                    var saved = Session.Database.Data.GetValue(table.Name);
                    foreach (var row in table.Rows.Values)
                    {
                        // A new row is written even with no columns set, so that it exists.
                        if (row.UpdatedData.Count == 0 && (row.Deleted || saved != null && saved.ContainsKey(row.ID))) continue;
                        Dictionary<int, Dictionary<string, string>> rows;
                        if (!tables.TryGetValue(table.Name, out rows)) tables[table.Name] = rows = new Dictionary<int, Dictionary<string, string>>();
                        rows[row.ID] = new Dictionary<string, string>(row.UpdatedData);
                        committed.Add(row);
                    }
                }
            }
            Session.Database.Commit(dateTime, tables);
            // Cleared only after a successful commit, so a failed one is retried by the next.
            foreach (var row in committed) row.UpdatedData.Clear();
        }

        public void Dispose()
        {
            if (Disposed != null) Disposed(this, new EventArgs());
        }
    }
}
