/*
 * Holds one row's column values as strings. Each write goes to both Data and UpdatedData, so
 * UpdatedData collects the columns written since this instance was built. Each write also clears
 * the owning table's indices, so the next SelectWhereEqual rebuilds them from current values.
 */
using System.Collections.Generic;

namespace EvlaLia.Incremental
{
    public class IncrementalRow : IEnumerable<KeyValuePair<string, string>>
    {
        public readonly int ID;
        public readonly IncrementalTable Table;

        private readonly Dictionary<string, string> Data = new Dictionary<string, string>();

        public readonly Dictionary<string, string> UpdatedData = new Dictionary<string, string>();

        public IncrementalRow(IncrementalTable table, int id, Dictionary<string, string> data = null)
        {
            Table = table;
            ID = id;
            if (data != null)
            {
                // The values are copied, so later writes leave the caller's dictionary unchanged.
                foreach (var item in data) Data[item.Key] = item.Value;
            }
        }

        public string this[string column]
        {
            get { return Data.GetValue(column); }
            set
            {
                Data[column] = value;
                UpdatedData[column] = value;
                // Locks the table object, the same lock that IncrementalTable takes around its
                // lookups and index builds.
                lock (Table) Table.Indices.Clear();
            }
        }

        public bool Deleted
        {
            get { return this["Deleted"].HasValue(); }
            // Deletion is stored as a column, "1" to mark it and null to clear it, so it appears
            // in UpdatedData like any other write.
            set { this["Deleted"] = value ? "1" : null; }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return Data.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
