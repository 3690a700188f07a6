/*
 * Writes a ticker folder's tick store and keeps its bar files in step. The store is Ticks.data, a
 * series of per-day blocks, plus Ticks.index, whose entries are a date, an Int64 offset and an
 * Int32 length. The ImportTicks overloads rebuild the store from scratch. Both Update overloads
 * append only days not already indexed, through AddDailyBlock. When UpdateTimeframes is set,
 * AddDailyBlock also writes M1 bars to M1.update, and Dispose later merges them into M1 and
 * recomputes the other timeframes. ReadAndCorrectTicks is a separate static reader that filters
 * and re-times raw ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia;
using EvlaLia.Collections;
using EvlaLia.Threads;
using EvlaLia.Streams.Readers;
using EvlaLia.Streams.Writers;
using EvlaLia.Data.Quotes.Bars;
using EvlaLia.Data.Quotes.Ticks;
using EvlaLia.Data.Quotes.Timeframes;

namespace EvlaLia.Data.Quotes.Import
{
	public class Importer : IDisposable
	{
		private readonly Ticker Ticker;
		public readonly string Folder;
		private readonly LazyStreamWriter TickDataWriter;
		private readonly LazyStreamWriter TickIndexWriter;

		/// <summary>
		/// Ticks.precision plus the .data and .index file of every default timeframe, filled once
		/// by the static constructor.
		/// </summary>
		public static readonly HashSet<string> CommonFiles = new HashSet<string>();

		static Importer()
		{
			CommonFiles.Add("Ticks.precision");
			foreach (var timeframe in Timeframe.DefaultTimeframes)
			{
				CommonFiles.Add(timeframe.Name + ".data");
				CommonFiles.Add(timeframe.Name + ".index");
			}
		}

		private readonly TimeframeStorage Timeframes;
		private readonly LazyStreamWriter M1UpdateWriter;

		public bool UpdateTimeframes;
		public bool UpdateAllTimeframes;
		/// <summary>
		/// Static, so it applies to every ReadAndCorrectTicks call; when false, a tick earlier than
		/// its predecessor throws.
		/// </summary>
		public static bool SkipUnsortedTicks;

		public Importer(Ticker ticker, TimeframeStorage timeframes)
		{
			Ticker = ticker;
			Folder = ticker.Folder;
			TickDataWriter = new LazyStreamWriter(Folder.CombinePath("Ticks.data"), true);
			TickIndexWriter = new LazyStreamWriter(Folder.CombinePath("Ticks.index"), true);
			M1UpdateWriter = new LazyStreamWriter(Folder.CombinePath("M1.update"), false);
			Timeframes = timeframes;
		}

		/// <summary>
		/// Groups consecutive ticks by calendar date into one block per run and writes each block
		/// with its index entry. If a date comes back after a different date, it gets a second
		/// block. Ticks.precision is taken from the very first tick. The return value is the tick
		/// count.
		/// </summary>
		public int ImportTicks(IEnumerable<Tick> ticks)
		{
			var count = 0;
			using (var stream = Folder.CombinePath("Ticks.data").CreateFile(10.Megabytes()))
			using (var index = Folder.CombinePath("Ticks.index").CreateFile(10.Megabytes()))
			{
				var buffer = new List<Tick>();
				var prevDate = DateTime.MinValue;
				foreach (var tick in ticks)
				{
					if (prevDate == DateTime.MinValue)
					{
						prevDate = tick.DateTime.Date;
						Folder.CombinePath("Ticks.precision").WriteAllText(tick.Precision.ToString());
					}

					if (tick.DateTime.Date != prevDate)
					{
						var data = TickDayBlock.Generate(buffer);
						// The offset is read before WriteBytes, so the entry points at the start
						// of the block that follows.
						index.Write(prevDate);
						index.Write(stream.Position);
						index.Write(data.Length);
						stream.WriteBytes(data);
						prevDate = tick.DateTime.Date;
						buffer.Clear();
					}
					buffer.Add(tick);
					count++;
				}
				// The last day never meets a date change inside the loop, so it is flushed here.
				if (buffer.Count > 0)
				{
					var data = TickDayBlock.Generate(buffer);
					index.Write(prevDate);
					index.Write(stream.Position);
					index.Write(data.Length);
					stream.WriteBytes(data);
				}
			}
			// With no ticks, the freshly created empty files are removed.
			if (count == 0)
			{
				Folder.CombinePath("Ticks.data").DeleteFile();
				Folder.CombinePath("Ticks.index").DeleteFile();
			}
			return count;
		}

		/// <summary>
		/// Writes one block per file, keyed by the full DateTime of the file's first tick, and
		/// skips empty files. The count adds up block byte lengths rather than ticks. The precision
		/// file is written only when it does not exist yet.
		/// </summary>
		public int ImportTicks(IEnumerable<string> files)
		{
			var count = 0;
			using (var stream = Folder.CombinePath("Ticks.data").CreateFile(10.Megabytes()))
			using (var index = Folder.CombinePath("Ticks.index").CreateFile(10.Megabytes()))
			{
				foreach (var file in files)
				{
					var ticks = Tick.ReadAll(file).ToArray();
					if (ticks.Length == 0)
						continue;
					var data = TickDayBlock.Generate(ticks);
					count += data.Length;
					index.Write(ticks[0].DateTime);
					index.Write(stream.Position);
					index.Write(data.Length);
					stream.WriteBytes(data);

					if (!Folder.CombinePath("Ticks.precision").FileExists())
					{
						Folder.CombinePath("Ticks.precision").WriteAllText(ticks[0].Precision.ToString());
					}
				}
			}
			if (count == 0)
			{
				Folder.CombinePath("Ticks.data").DeleteFile();
				Folder.CombinePath("Ticks.index").DeleteFile();
			}
			return count;
		}

		/// <summary>
		/// Builds M1 from every tick of the ticker first. It then reopens M1 and feeds one pass
		/// over it to a background builder for each other configured timeframe.
		/// </summary>
		public void GenerateTimeframes()
		{
			using (var barFile = new BarFile(Folder.CombinePath("M1")))
			{
				barFile.Import(BarBuilder.Generate(Timeframe.M1, Ticker.GetTicks()));
			}

			using (var barFile = new BarFile(Folder.CombinePath("M1")))
			using (var spliter = new EnumerableSplitter<Bar>(barFile))
			{
				foreach (var timeframe in Timeframes)
				{
					// M1 was already written above.
					if (ReferenceEquals(timeframe, EvlaLia.Data.Quotes.Timeframes.Timeframe.M1)) continue;
					// Every timeframe takes its enumerator before Split starts the single pass over
					// M1 that feeds the background builders.
					var enumerator = spliter.GetEnumerator();

					Background.Run(() =>
					{
						using (var f = new BarFile(Folder.CombinePath(timeframe.Name)))
						{
							f.Import(BarBuilder.Generate(timeframe, enumerator));
						}
					}, exception =>
					{
						// Any exception from a background builder is rethrown by this callback.
						if (exception != null)
							throw exception;
					});
				}
				spliter.Split();
			}
		}

		/// <summary>
		/// Being an iterator, this method does nothing, not even the file moves, until it is
		/// enumerated. It yields the package file name once per monthly record and once per daily
		/// file, so the caller can track progress.
		/// </summary>
		public IEnumerable<string> Update(Dictionary<string, string> files, TimeZoneConverter converter)
		{
			MoveFile(files, "Ticks.precision");

			//copy timeframes
			foreach (var timeframe in EvlaLia.Data.Quotes.Timeframes.Timeframe.DefaultTimeframes)
			{
				var name = timeframe.Name;
				// Daily and longer timeframes are copied but never force a rebuild; a missing
				// intraday .data or .index sets UpdateTimeframes, so Dispose recomputes them.
				if (name == "D1" || name == "W1" || name == "MN")
				{
					MoveFile(files, timeframe.Name + ".data");
					MoveFile(files, timeframe.Name + ".index");
					continue;
				}
				UpdateTimeframes |= !MoveFile(files, timeframe.Name + ".data");
				UpdateTimeframes |= !MoveFile(files, timeframe.Name + ".index");
			}

			// Collects the dates already present in Ticks.index so that those days are not
			// appended again.
			var existingDailyBlocks = new HashSet<DateTime>();
			if (Folder.CombinePath("Ticks.index").FileExists())
			{
				using (var indexReader = new MemoryReader(Folder.CombinePath("Ticks.index").ReadAllBytes()))
				{
					while (!indexReader.End)
					{
						var date = indexReader.ReadDateTime();
						existingDailyBlocks.Add(date);
						indexReader.ReadInt64(); //offset
						indexReader.ReadInt32(); //length
					}
				}
			}

			var tickStorage = new TickStorage(Ticker);
			// Ordering by key makes the fixed-width date suffixes run in ascending date order
			// within each name form.
			foreach (var file in files.OrderBy(x => x.Key))
			{
				var name = file.Key;
				// Only two-part names "Ticks.<digits>" count; Ticks.precision was moved above.
				var arr = name.SplitWithoutEmptyEntries(".", System.StringSplitOptions.RemoveEmptyEntries);
				if (arr.Length != 2) continue;
				if (arr[0] != "Ticks") continue;
				if (arr[1] == "precision") continue;

				// A monthly file holds records made of a DateTime followed by a blob, one per day.
				// The name is yielded for skipped days too, and the file is deleted only after it
				// has been read to the end.
				if (arr[1].Length == 6) //convert from monthly YYYYMM
				{
					if (!Format.IsInt64(arr[1])) continue;

					using (var reader = new MemoryReader(file.Value.ReadAllBytes()))
					{
						while(!reader.End)
						{
							var dateTime = reader.ReadDateTime();
							var bytes = reader.ReadBlob();
							if (!existingDailyBlocks.Contains(dateTime))
							{
								AddDailyBlock(tickStorage, dateTime, bytes);
							}

							yield return name;
						}
					}
					file.Value.DeleteFile();
					continue;
				}

				if (arr[1].Length == 8) //convert from daily YYYYMMDD
				{
					if (!Format.IsInt64(arr[1])) continue;

					var year = Format.ToInt32(arr[1].Substring(0, 4), 0);
					var month = Format.ToInt32(arr[1].Substring(4, 2), 0);
					var day = Format.ToInt32(arr[1].Substring(6, 2), 0);
					// Digits that form no real date, such as "20151340", make the DateTime
					// constructor throw.
					var dateTime = new DateTime(year, month, day);
					if (!existingDailyBlocks.Contains(dateTime))
					{
						AddDailyBlock(tickStorage, dateTime, file.Value.ReadAllBytes());
					}
					file.Value.DeleteFile();
					yield return name;
				}
			}
		}

		/// <summary>
		/// Copies the named package file into Folder and deletes the source; it returns false when
		/// the package lacks the name.
		/// </summary>
		private bool MoveFile(Dictionary<string, string> files, string name)
		{
			if (files.ContainsKey(name))
			{
				Folder.CombinePath(name).WriteAllBytes(files[name].ReadAllBytes());
				files[name].DeleteFile();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The offset is the current end of Ticks.data, so the index entry is written before the
		/// data. For example, with the writer at 5000 and a 1200-byte block, the entry is (date,
		/// 5000, 1200) and the data then ends at 6200.
		/// </summary>
		private void AddDailyBlock(TickStorage storage, DateTime dateTime, byte[] bytes)
		{
			using (var indexWriter = new MemoryWriter(65536))
			{
				var offset = TickDataWriter.Position;
				indexWriter.Write(dateTime);
				indexWriter.Write(offset);
				indexWriter.Write(bytes.Length);
				var indexBytes = indexWriter.ToArray();

				TickIndexWriter.Write(indexBytes, 0, indexBytes.Length);
			}
			TickDataWriter.Write(bytes, 0, bytes.Length);

			// The new day is also turned into M1 bars and appended to M1.update for Dispose to
			// merge.
			if (UpdateTimeframes)
			{
				var timeframe = Timeframe.M1;
				var block = new TickDayBlock(storage, dateTime, 0, 0) { Data = bytes };
				foreach (var bar in BarBuilder.Generate(timeframe, block))
					bar.Write(M1UpdateWriter.Writer);
			}
		}

		/// <summary>
		/// The writers are closed first so that M1.update is complete on disk before it is read
		/// back.
		/// </summary>
		public void Dispose()
		{
			TickDataWriter.Dispose();
			TickIndexWriter.Dispose();
			M1UpdateWriter.Dispose();

			if (UpdateTimeframes && M1UpdateWriter.FilePath.FileExists())
			{
				//companion timeframes update
				using (var m1 = new BarFile(Folder.CombinePath("M1")))
				using (var stream = M1UpdateWriter.FilePath.OpenRead())
				{
					// Merges the buffered M1 bars into the M1 file, which is then reopened so the
					// whole M1 series drives the rebuild.
					m1.Update(Bar.ReadAll(stream));
				}
				using (var m1 = new BarFile(Folder.CombinePath("M1")))
				{
					var builders = new Dictionary<Timeframe, BarBuilder>();
					var newBars = new Dictionary<Timeframe, List<Bar>>();
					foreach (var timeframe in Timeframes)
					{
						// Without UpdateAllTimeframes, D1, W1 and MN are left as they are.
						if (!UpdateAllTimeframes)
						{
							var name = timeframe.Name;
							if (name == "MN" || name == "W1" || name == "D1")
								continue;
						}
						if (timeframe.Name == "M1") continue;
						// A null entry means the builder is created lazily at the first M1 bar.
						builders[timeframe] = null;
						newBars[timeframe] = new List<Bar>();
					}

					foreach (var bar in m1)
					{
						// ToArray is needed because builders is reassigned inside the loop.
						foreach (var item in builders.ToArray())
						{
							var builder = item.Value ?? (builders[item.Key] = new BarBuilder(item.Key, item.Key.Reset(null, bar.DateTime)));
							// TryAdd fails when the bar falls outside the builder's period. The
							// finished bar is kept, and a new builder starts at the period Reset
							// gives for this bar's time.
							if (!builder.TryAdd(bar))
							{
								if (!builder.IsEmpty)
								{
									newBars[item.Key].Add(builder.ToBar());
								}

								builders[item.Key] = new BarBuilder(item.Key, item.Key.Reset(null, bar.DateTime));
								builders[item.Key].TryAdd(bar);
							}
						}
					}

					//add opened timeframes
					foreach (var pair in builders)
					{
						var builder = pair.Value;
						if (builder != null && !builder.IsEmpty)
						{
							newBars[pair.Key].Add(builder.ToBar());
						}
					}

					//write bars in other timeframes
					foreach (var pair in newBars)
					{
						using (var barFile = new BarFile(Folder.CombinePath(pair.Key.Name)))
						{
							barFile.Update(pair.Value);
						}
					}
				}
				M1UpdateWriter.FilePath.DeleteFile();
			}
		}

		/// <summary>
		/// Sets both flags, so Dispose rebuilds every timeframe, D1, W1 and MN included.
		/// byte.MaxValue stands for "no precision yet"; the first non-empty file then sets the
		/// precision and stores it. Every tick is scaled to that precision. Each file is keyed by
		/// its first tick's date and skipped if that date is already indexed.
		/// </summary>
		public void Update(IEnumerable<string> files, Action<string> log = null)
		{
			UpdateTimeframes = true;
			UpdateAllTimeframes = true;
			var existingDailyBlocks = new HashSet<DateTime>();

			if (Folder.CombinePath("Ticks.index").FileExists())
			{
				using (var indexReader = new MemoryReader(Folder.CombinePath("Ticks.index").ReadAllBytes()))
				{
					while (!indexReader.End)
					{
						var date = indexReader.ReadDateTime();
						existingDailyBlocks.Add(date);
						indexReader.ReadInt64(); //offset
						indexReader.ReadInt32(); //length
					}
				}
			}

			var tickStorage = new TickStorage(Ticker);
			var precision = (byte)Format.ToInt32(Folder.CombinePath("Ticks.precision").ReadAllText(), byte.MaxValue);
			foreach (var file in files)
			{
				var ticks = Tick.ReadAll(file).ToArray();
				if (ticks.Length == 0)
					continue;

				if (precision == byte.MaxValue)
				{
					precision = ticks[0].Precision;
					Folder.CombinePath("Ticks.precision").WriteAllText(precision.ToString());
				}
				
				foreach (var tick in ticks)
				{
					tick.ToPrecision(precision);
				}

				var date = ticks[0]._dateTime.Date;
				if (existingDailyBlocks.Contains(date))
					continue;

				if (log != null) log("Importing " + Ticker.Name + " " + Format.ToDateString(ticks[0]._dateTime));

				var bytes = TickDayBlock.Generate(ticks);
				AddDailyBlock(tickStorage, date, bytes);
			}
		}

		/// <summary>
		/// Lazily reads the raw tick files in order and rescales ticks to the given precision. It
		/// drops implausible ticks, enforces time order and yields ticks one second at a time after
		/// CorrectTicks. lastDateTime and prevTick carry across files.
		/// </summary>
		public static IEnumerable<Tick> ReadAndCorrectTicks(IEnumerable<string> inputFiles, byte precision, Action<string> log = null)
		{
			var lastDateTime = DateTime.MinValue;
			Tick prevTick = null;

			foreach (var inputFile in inputFiles)
			{
				var buffer = new List<Tick>();

				using (var stream = inputFile.OpenRead(10.Megabytes()))
				{
					while (!stream.End)
					{
						var tick = Tick.Read(stream);
						if (tick.Precision != precision)
						{
							tick.Bid32 = Price.ToPrecision(tick.Bid32, tick.Precision, precision);
							tick.Ask32 = Price.ToPrecision(tick.Ask32, tick.Precision, precision);
							tick.Precision = precision;
						}

						if (prevTick != null && !IsValidTick(tick, prevTick)) 
							continue;
						// prevTick is updated before the order check, so a plausible but
						// out-of-order tick still becomes the reference for the next validity
						// test.
						prevTick = tick;
							
						if (tick.DateTime < lastDateTime)
						{
							if (!SkipUnsortedTicks) throw new NotSupportedException("Found ticks in reverse order at " + inputFile);
							continue;
						}
						lastDateTime = tick.DateTime;

						// True when the tick lies in a different second from the first buffered
						// tick, which closes that second's group.
						if (buffer.Count > 0 && !(tick.DateTime.Second == buffer[0].DateTime.Second && tick.DateTime.Minute == buffer[0].DateTime.Minute && tick.DateTime.Hour == buffer[0].DateTime.Hour && tick.DateTime.Day == buffer[0].DateTime.Day && tick.DateTime.Month == buffer[0].DateTime.Month && tick.DateTime.Year == buffer[0].DateTime.Year))
						{
							CorrectTicks(buffer);
							foreach (var bufferedTick in buffer)
							{
								yield return bufferedTick;
							}
							buffer.Clear();
						}
						buffer.Add(tick);
					}
				}
				// Buffers are flushed per file, so a second split across two files is corrected as
				// two groups.
				if (buffer.Count > 0)
				{
					CorrectTicks(buffer);
					foreach (var bufferedTick in buffer)
					{
						yield return bufferedTick;
					}
				}
			}
		}

		/// <summary>
		/// Prices are compared with integer division, so a ratio of 2 or more means a doubling.
		/// With bid 110106 and ask 110125, 110125/110106 is 1 and the tick passes. An ask of 220300
		/// gives 2 and the tick is rejected. The jump test against the previous tick is skipped
		/// when that tick has a zero price.
		/// </summary>
		private static bool IsValidTick(Tick tick, Tick prevTick)
		{
			if (tick.Ask32 == 0 || tick.Bid32 == 0) return false;
			if (tick.Ask32 / tick.Bid32 >= 2) return false;
			if (tick.Bid32 / tick.Ask32 >= 2) return false;
			if (prevTick.Bid32 == 0 || prevTick.Ask32 == 0) return true;
			if (tick.Bid32 / prevTick.Bid32 >= 2) return false;
			if (prevTick.Bid32 / tick.Bid32 >= 2) return false;
			if (tick.Ask32 / prevTick.Ask32 >= 2) return false;
			if (prevTick.Ask32 / tick.Ask32 >= 2) return false;
			return true;
		}

		/// <summary>
		/// If the milliseconds within the group are not strictly increasing, all of them are
		/// replaced by evenly spaced values. Four ticks get 999/4 = 249, so 0, 249, 498 and 747.
		/// With more than 999 ticks the step is 0 and every tick gets 0.
		/// </summary>
		private static void CorrectTicks(List<Tick> ticks)
		{
			var dirty = false;
			for (int i = 1; i < ticks.Count; i++)
			{
				if (ticks[i].DateTime.Millisecond <= ticks[i - 1].DateTime.Millisecond)
				{
					dirty = true;
					break;
				}
			}
			if (dirty)
			{
				for (var i = 0; i < ticks.Count; i++)
				{
					var t = ticks[i];
					var dt = t.DateTime;
					t.DateTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, i * (999 / ticks.Count));
				}
			}
		}
	}
}
