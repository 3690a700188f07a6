/*
 * Presents one table as the union of the stored rows in Session.Database.Data and the rows held in
 * memory here. Rows are loaded into Rows on first access and reused after that. Insert adds new
 * rows with IDs from the database. SelectWhereEqual answers equality queries from per-column
 * indices that are built lazily and dropped on every insert or row write. These members lock the
 * table instance, which IncrementalRow also locks when it clears Indices.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvlaLia.Incremental
{
    public class IncrementalTable : IEnumerable<int>
    {
        public readonly string Name;
        public readonly IncrementalSession Session;
        internal readonly Dictionary<string, Index> Indices = new Dictionary<string, Index>();
        internal readonly Dictionary<int, IncrementalRow> Rows = new Dictionary<int, IncrementalRow>();

        public IncrementalTable(IncrementalSession session, string name)
        {
            Session = session;
            Name = name;
        }

        public IncrementalRow this[int id]
        {
            get
            {
                lock (this)
                {
                    IncrementalRow row = Rows.GetValue(id);
                    if (row == null)
                    {
                        var data = Session.Database.Data.GetValue(Name);
                        // An ID that is neither in Rows nor in the stored data gives null, not an
                        // empty row.
                        if (data == null) return null;
                        var modified = data.GetValue(id);
                        if (modified == null) return null;
                        row = Rows[id] = new IncrementalRow(this, id, modified);
                    }
                    return row;
                }
            }
        }

        public IEnumerator<int> GetEnumerator()
        {
            lock (this)
            {
                var data = Session.Database.Data.GetValue(Name);
                // Missing table data counts as empty. Adding the Rows keys brings in rows inserted
                // here that are not in the stored data.
                var allIDs = new HashSet<int>((data ?? new Dictionary<int, Dictionary<string, string>>()).Keys);
                foreach (var r in Rows)
                {
                    allIDs.Add(r.Key);
                }
                // The HashSet is a snapshot, so enumeration goes on after the lock is released and
                // does not see later inserts.
                return allIDs.GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IncrementalRow Insert()
        {
            lock (this)
            {
                // Indices are dropped because an index built earlier would not list the new row.
                Indices.Clear();
                int id = Session.Database.GenID(Name);
                return Rows[id] = new IncrementalRow(this, id);
            }
        }

        public IEnumerable<int> SelectWhereEqual(string column, string value)
        {
            lock (this)
            {
                // The column index is built on the first query after a change. For example,
                // non-deleted rows 3 and 7 with Status "open" make Lookup("open") return 3 and 7.
                return (Indices.GetValue(column) ?? (Indices[column] = new Index(this, column))).Lookup(value);
            }
        }

        internal class Index
        {
            private readonly Dictionary<string, List<int>> Values2IDs = new Dictionary<string, List<int>>();

            public Index(IncrementalTable table, string column)
            {
                // Null column values are grouped under this marker so that Lookup(null) finds the
                // rows where the column is unset.
                const string nullValue = "{{NULL}}";
                // Enumerating and reading the table takes lock(this) again, which Monitor allows
                // on the thread that already holds it through SelectWhereEqual.
                foreach (int i in table)
                {
                    IncrementalRow row = table[i];
                    if (row == null) continue;
                    // Deleted rows are left out of every index, so queries never return them.
                    if (row.Deleted) continue;
                    string value = row[column] ?? nullValue;
                    (Values2IDs.GetValue(value) ?? (Values2IDs[value] = new List<int>())).Add(i);
                }
            }

            public IEnumerable<int> Lookup(string value)
            {
                var intValues = Values2IDs.GetValue(value ?? "{{NULL}}");
                // A value with no rows gives an empty sequence, never null.
                return (IEnumerable<int>) intValues ?? new int[0];
            }
        }
    }
}
