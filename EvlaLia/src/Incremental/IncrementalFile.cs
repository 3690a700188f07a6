/*
 * Stores a log of records, each a DateTime followed by a blob, which IncrementalDatabase reads
 * back and extends; a disk-backed and an in-memory variant share this format. Load yields blobs in
 * write order, Append adds one record and raises Modified, and Cut truncates the log after the
 * last record whose time is not later than a given limit. Each variant serialises access with a
 * lock on its path string or on its stream.
 */
using System;
using System.Collections.Generic;
using EvlaLia.Streams;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;

namespace EvlaLia.Incremental
{
	public abstract class IncrementalFile
	{
		public event EventHandler Modified;
		protected void RaiseModified()
		{
			if(Modified != null) Modified(this, new EventArgs());
		}
		public abstract IEnumerable<byte[]> Load();
		public abstract void Append(DateTime dateTime, byte[] data);
		public abstract void Cut(DateTime maxDateTime);
		public abstract void Delete();
	}
	public class IncrementalFile_Disk : IncrementalFile
	{
		readonly string FilePath;
		public IncrementalFile_Disk(string filePath)
		{
			FilePath = filePath;
		}
		public override IEnumerable<byte[]> Load()
		{
			// Load is an iterator, so the lock is taken when enumeration begins and held until it
			// ends or is disposed; a missing file yields nothing.
			lock(FilePath)
			{
				if(FilePath.FileExists())
				{
					using(var stream = new Reader(FilePath.OpenRead(), 1024 * 64))
					{
						while(!stream.End)
						{
							stream.ReadDateTime();
							var data = stream.ReadBlob();
							yield return data;
						}
					}

				}
			}
		}
		public override void Append(DateTime dateTime, byte[] data)
		{
			lock(FilePath)
			{
				using(var memory = new MemoryWriter(1024 * 64))
				{
					memory.Write(dateTime);
					memory.WriteBlob(data);
					FilePath.AppendAllBytes(memory.ToArray());
				}
			}
			RaiseModified();
		}
		public override void Cut(DateTime maxDateTime)
		{
			lock(FilePath)
			{
				if(FilePath.FileExists())
				{
					var length = 0L;

					using(var stream = new Reader(FilePath.OpenRead(), 1024 * 64))
					{
						while(!stream.End)
						{
							var dateTime = stream.ReadDateTime();
							stream.ReadBlob();
							// Scanning stops at the first record later than the limit, and length
							// marks the end of the last kept record. Example: records at 10:00,
							// 11:00 and 12:00 cut at 11:30 keep two; if the first record is
							// already later, length stays 0 and the file is emptied.
							if(dateTime > maxDateTime) break;
							length = stream.Position;
						}
					}
					if(length < FilePath.FileSize())
					{
						using(var stream = new System.IO.FileStream(FilePath, System.IO.FileMode.Open))
						{
							stream.SetLength(length);
						}
					}
				}
			}
			// Modified is raised after any Cut call, even when the file was absent or not
			// shortened.
			RaiseModified();
		}
		public override void Delete()
		{
			lock(FilePath)
			{
				FilePath.DeleteFile();
			}
		}
	}
	public class IncrementalFile_Memory : IncrementalFile
	{
		public DateTime MinDateTime { get; private set; }
		public DateTime MaxDateTime { get; private set; }

		readonly ArrayStream Data;
		/// <summary>
		/// Load stops before the first record later than this, so records past it stay in the
		/// stream but are not replayed.
		/// </summary>
		public DateTime CutDateTime = DateTime.MaxValue;

		public IncrementalFile_Memory(byte[] data = null)
		{
			Data = new ArrayStream(data);
		}
		public override IEnumerable<byte[]> Load()
		{
			lock(Data)
			{
				MinDateTime = DateTime.MinValue;
				MaxDateTime = DateTime.MaxValue;

				Data.Position = 0;
				using(var stream = new Reader(Data, 1024 * 64))
				{
					while(!stream.End)
					{
						var date = stream.ReadDateTime();
						if(date > CutDateTime) break;
						
						// MinDateTime takes the first loaded date; with no records loaded, the two
						// properties keep MinValue and MaxValue.
						if(MinDateTime == DateTime.MinValue) MinDateTime = date;
						MaxDateTime = date;

						yield return stream.ReadBlob();
					}
				}
			}
		}
		public override void Append(DateTime dateTime, byte[] data)
		{
			lock(Data)
			{
				using(var memory = new MemoryWriter(1024 * 64))
				{
					memory.Write(dateTime);
					memory.WriteBlob(data);
					Data.WriteBytes(memory.ToArray());
				}
			}
			RaiseModified();
		}
		public override void Cut(DateTime maxDateTime)
		{
			lock(Data)
			{
				var length = 0L;

				Data.Position = 0;
				using(var stream = new Reader(Data, 1024 * 64))
				{
					while(!stream.End)
					{
						var dateTime = stream.ReadDateTime();
						stream.ReadBlob();
						if(dateTime > maxDateTime) break;
						length = stream.Position;
					}
				}
				if(length < Data.Length) Data.SetLength(length);
				Data.Position = 0;
			}
		}
		public override void Delete()
		{
			lock(Data)
			{
				Data.SetLength(0);
			}
		}
		public byte[] ToArray()
		{
			lock(Data)
			{
				return Data.ToArray();
			}
		}
	}
}
