/*
 * Keeps an in-memory store of tables, each mapping integer row IDs to column-name/value string
 * pairs, and persists it as a log of change blobs in an IncrementalFile. The constructor replays
 * every blob through SaveOrUpdate, so later blobs overwrite earlier column values. Commit diffs
 * incoming tables against that store with GetUpdates, appends only the differences plus generator
 * counters as one new blob, and then merges them in memory. Commit, SaveOrUpdate and GenID share
 * one lock on the instance, and that lock is reentrant, so SaveOrUpdate can run inside Commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;

namespace EvlaLia.Incremental
{
	public class IncrementalDatabase : IDisposable
	{
		public readonly IncrementalFile File;

		internal readonly Dictionary<string, Dictionary<int, Dictionary<string, string>>> Data = new Dictionary<string, Dictionary<int, Dictionary<string, string>>>();
		readonly Dictionary<string, int> Generators = new Dictionary<string, int>();
		/// <summary>
		/// Holds every name passed to GenID since construction, with its latest value; each written
		/// blob carries all of them.
		/// </summary>
		readonly Dictionary<string, int> ModifiedGenerators = new Dictionary<string, int>();

		public IncrementalDatabase(IncrementalFile file)
		{
			File = file;
			Load();
		}
		public void Dispose()
		{
		}

		void Load()
		{
			foreach(var bytes in File.Load())
			{
				using(var reader = new MemoryReader(bytes))
				{
					var tableCount = reader.ReadPackedInt32();
					for(var ti = 0; ti < tableCount; ti++)
					{
						var tableName = reader.ReadString();
						var rowCount = reader.ReadPackedInt32();
						for(var ri = 0; ri < rowCount; ri++)
						{
							var rowID = reader.ReadInt32();

							var columns = new Dictionary<string, string>();
							var columnCount = reader.ReadPackedInt32();
							for(var ci = 0; ci < columnCount; ci++)
							{
								var column = reader.ReadString();
								var value = reader.ReadString();
								columns[column] = value;
							}

							SaveOrUpdate(tableName, rowID, columns);
						}
					}
					var generatorCount = reader.ReadPackedInt32();
					for(var gi = 0; gi < generatorCount; gi++)
					{
						var name = reader.ReadString();
						var value = reader.ReadInt32();
						Generators[name] = value;
					}
				}
			}
		}
		public void Commit(DateTime dateTime, Dictionary<string, Dictionary<int, Dictionary<string, string>>> tables)
		{
			lock(this)
			{
				var updates = GetUpdates(tables);
				// With no table changes nothing is written, even if GenID has advanced counters
				// since the last blob.
				if(updates.Count == 0) return;

				using(var memory = new MemoryWriter(1024 * 64))
				{
					// Written in the exact order Load reads it, so changing one side breaks replay
					// of existing files.
					memory.WritePackedInt32(updates.Count);
					foreach(var table in updates)
					{
						memory.Write(table.Key);

						memory.WritePackedInt32(table.Value.Count);
						foreach(var row in table.Value)
						{
							memory.Write(row.Key);

							memory.WritePackedInt32(row.Value.Count);
							foreach(var column in row.Value)
							{
								memory.Write(column.Key);
								memory.Write(column.Value);
							}
						}
					}
					memory.WritePackedInt32(ModifiedGenerators.Count);
					foreach(var generator in ModifiedGenerators)
					{
						memory.Write(generator.Key);
						memory.Write(generator.Value);
					}


					// The blob is appended before the in-memory merge, so if Append throws, Data
					// stays as it was and a retry diffs against it again.
					File.Append(dateTime, memory.ToArray());
				}

				foreach(var table in updates)
				{
					foreach(var row in table.Value)
					{
						SaveOrUpdate(table.Key, row.Key, row.Value);
					}
				}
			}
		}
		Dictionary<string, Dictionary<int, Dictionary<string, string>>> GetUpdates(Dictionary<string, Dictionary<int, Dictionary<string, string>>> tables)
		{
			var updates = new Dictionary<string, Dictionary<int, Dictionary<string, string>>>();
			foreach(var table in tables)
			{
				var savedTable = Data.GetValue(table.Key);
				if(savedTable == null) updates[table.Key] = table.Value;
				else
				{
					var tableUpdates = new Dictionary<int, Dictionary<string, string>>();
					foreach(var row in table.Value)
					{
						var savedRow = savedTable.GetValue(row.Key);
						if(savedRow == null) tableUpdates[row.Key] = row.Value;
						else
						{
							var rowUpdates = new Dictionary<string, string>();
							foreach(var column in row.Value)
							{
								// Example: saved row 5 holds {Name=A, Qty=1} and incoming row 5
								// holds {Name=A, Qty=2}, so only {Qty=2} is kept for row 5;
								// unknown tables and rows are taken whole.
								if(savedRow.GetValue(column.Key) != column.Value) rowUpdates[column.Key] = column.Value;
							}
							if(rowUpdates.Count > 0) tableUpdates[row.Key] = rowUpdates;
						}
					}
					if(tableUpdates.Count > 0) updates[table.Key] = tableUpdates;
				}
			}
			return updates;
		}
		void SaveOrUpdate(string tableName, int rowID, Dictionary<string, string> columns)
		{
			lock(this)
			{
				var table = Data.GetValue(tableName) ?? (Data[tableName] = new Dictionary<int, Dictionary<string, string>>());
				var row = table.GetValue(rowID) ?? (table[rowID] = new Dictionary<string, string>());

				foreach(var column in columns) row[column.Key] = column.Value;

				// A row carrying a Deleted column, from this merge or an earlier one, is dropped;
				// a later commit of the same ID then counts as a new row and is written whole.
				if(row.ContainsKey("Deleted")) table.Remove(rowID);
			}
		}
		public IncrementalSession OpenSession()
		{
			return new IncrementalSession(this);
		}
		public int GenID(string name)
		{
			lock(this)
			{
				// Counters start at 0, so the first ID for a name is 1.
				int value = Generators.GetValue(name, 0);
				value++;
				Generators[name] = value;
				ModifiedGenerators[name] = value;
				return value;
			}
		}
		public void Delete()
		{
			File.Delete();
		}
	}
}
