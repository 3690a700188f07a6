using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvlaLia.Data.Quotes;

namespace EvlaLia.Windows.Data.Sets
{
	/// <summary>
	/// Tick quotes of many tickers, kept as a QuotesStorage in the set's folder. Its index downloads
	/// are "Quotes/&lt;SetName&gt;/&lt;Ticker&gt;/&lt;File&gt;.gz", where File is a file of the ticker folder as
	/// Ticker.Update takes it: "Ticks.precision", a month of daily tick blocks "Ticks.YYYYMM", or
	/// one day of ticks "Ticks.YYYYMMDD". Downloaded files wait in the download folder until the
	/// download manager has nothing left to fetch, and are then merged into their tickers.
	/// </summary>
	[DataSet("Quotes")]
	public class DataSet_Quotes : DataSet
	{
		/// <summary>
		/// One ticker of the index and its downloads.
		/// </summary>
		public class TickerInfo
		{
			public readonly string Name;
			internal readonly List<Download> Downloads = new List<Download>();
			private readonly DataSet_Quotes DataSet;
			private HashSet<string> _imported;

			internal TickerInfo(DataSet_Quotes dataSet, string name)
			{
				DataSet = dataSet;
				Name = name;
			}

			/// <summary>
			/// The first currency of a currency pair (e.g. "EUR" for "EURUSD"), otherwise the name.
			/// </summary>
			public string DirectName
			{
				get { return Name.Length == 6 && Currency.IsCurrency(Name.Substring(0, 3)) ? Name.Substring(0, 3) : Name; }
			}

			/// <summary>
			/// The second currency of a currency pair, otherwise "USD".
			/// </summary>
			public string CrossName
			{
				get { return Name.Length == 6 && Currency.IsCurrency(Name.Substring(3, 3)) ? Name.Substring(3, 3) : "USD"; }
			}

			/// <summary>
			/// The downloads still to fetch whose date lies from startDate to endDate (dates as in
			/// Dates); undated files such as Ticks.precision belong to every range.
			/// </summary>
			public IEnumerable<Download> DownloadsInRange(string startDate, string endDate)
			{
				return Downloads.Where(x => !IsDownloaded(x)).Where(x =>
				{
					var date = GetDate(x);
					return date == null || string.CompareOrdinal(date, startDate) >= 0 && string.CompareOrdinal(date, endDate) <= 0;
				});
			}

			/// <summary>
			/// A file is in the set once Ticker.Update has imported it (listed in the ticker's
			/// .imported) or moved it into the ticker folder.
			/// </summary>
			internal bool IsDownloaded(Download download)
			{
				var imported = _imported;
				if (imported == null)
				{
					imported = new HashSet<string>();
					var folder = DataSet.Folder.CombinePath(Name);
					if (folder.DirectoryExists())
					{
						if (folder.CombinePath(".imported").FileExists())
							imported.UnionWith(folder.CombinePath(".imported").ReadAllLines());
						imported.UnionWith(Directory.GetFiles(folder).Select(x => x.FileName()));
					}
					_imported = imported;
				}
				return imported.Contains(download.UnpackedName);
			}

			internal void Reset()
			{
				_imported = null;
			}
		}

		private readonly Dictionary<string, TickerInfo> TickerInfos = new Dictionary<string, TickerInfo>();
		private readonly object ImportLock = new object();
		private QuotesStorage _quotes;

		public DataSet_Quotes(string folder) : base(folder)
		{
		}

		public QuotesStorage Quotes
		{
			get { return _quotes ?? (_quotes = new QuotesStorage(Folder)); }
		}

		public IEnumerable<TickerInfo> Tickers
		{
			get { return TickerInfos.Values.OrderBy(x => x.Name, StringComparer.Ordinal); }
		}

		/// <summary>
		/// The dates of the dated downloads, ascending: "yyyy-MM" for monthly files, "yyyy-MM-dd"
		/// for daily ones.
		/// </summary>
		public IEnumerable<string> Dates
		{
			get { return TickerInfos.Values.SelectMany(x => x.Downloads).Select(GetDate).Where(x => x != null).Distinct().OrderBy(x => x, StringComparer.Ordinal); }
		}

		public override long TotalSize
		{
			get { return TickerInfos.Values.Sum(x => x.Downloads.Sum(d => d.Size)); }
		}

		public override long DownloadedSize
		{
			get { return TickerInfos.Values.Sum(x => x.Downloads.Where(x.IsDownloaded).Sum(d => d.Size)); }
		}

		public override bool IsReady
		{
			get { return !IsImporting && Quotes.Count > 0; }
		}

		/// <summary>
		/// Paths not of the form Quotes/SetName/Ticker/File are not quote files and are left out.
		/// </summary>
		public override void Add(Download download)
		{
			var path = download.Path.SplitWithoutEmptyEntries("/");
			if (path.Length != 4)
				return;

			TickerInfo info;
			if (!TickerInfos.TryGetValue(path[2], out info))
				TickerInfos[path[2]] = info = new TickerInfo(this, path[2]);
			info.Downloads.Add(download);
		}

		/// <summary>
		/// Once the manager has no more to fetch, merges every downloaded file waiting in its folder
		/// into its ticker: one transaction and one Ticker.Update a ticker, so its time frames are
		/// rebuilt once. Imported files are deleted by the import.
		/// </summary>
		public override void OnDownloaded(DownloadManager manager, Download download, string file)
		{
			if (manager.IsDownloading)
				return;

			lock (ImportLock)
				Import(() =>
				{
					// Keys are index paths without ".gz"; the manager's own state files have fewer segments.
					var files = manager.Downloaded
						.Select(x => new {Path = x.Key.SplitWithoutEmptyEntries("/"), File = x.Value})
						.Where(x => x.Path.Length == 4)
						.GroupBy(x => x.Path[2])
						.ToArray();

					foreach (var group in files)
					{
						var ticker = Quotes.Contains(group.Key) ? Quotes[group.Key] : new Ticker(Quotes.Timeframes, Quotes.Folder.CombinePath(group.Key), 0, Quotes.TimeZoneConverter);
						using (ticker.BeginTransaction())
							ticker.Update(group.Select(x => new KeyValuePair<string, string>(x.Path[3], x.File)), Quotes.TimeZoneConverter);

						TickerInfo info;
						if (TickerInfos.TryGetValue(group.Key, out info))
							info.Reset();
					}

					if (files.Length > 0)
						Quotes.OnUpdated();
				});
		}

		/// <summary>
		/// Releases the storage and forgets what was read from the folder; both are read again on
		/// next use.
		/// </summary>
		public override void Dispose()
		{
			if (_quotes != null)
			{
				_quotes.Dispose();
				_quotes = null;
			}

			foreach (var info in TickerInfos.Values)
				info.Reset();
		}

		/// <summary>
		/// "Ticks.201507" gives "2015-07" and "Ticks.20150708" gives "2015-07-08"; other files
		/// have no date.
		/// </summary>
		private static string GetDate(Download download)
		{
			var name = download.UnpackedName.SplitWithoutEmptyEntries(".");
			if (name.Length != 2 || name[0] != "Ticks" || !name[1].All(char.IsDigit))
				return null;

			if (name[1].Length == 6)
				return name[1].Substring(0, 4) + "-" + name[1].Substring(4, 2);
			if (name[1].Length == 8)
				return name[1].Substring(0, 4) + "-" + name[1].Substring(4, 2) + "-" + name[1].Substring(6, 2);
			return null;
		}
	}
}
