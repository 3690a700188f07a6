/*
 * Keeps the collection of data sets described by a local "Index" file, creating one DataSet per
 * folder and name pair listed there and attaching a Download record for each listed path.
 * UpdateIndex fetches a gzip-compressed index, overwrites that file and reloads it; LoadIndex can
 * run repeatedly because it reuses existing sets and only refreshes sizes. Download managers are
 * created lazily per data set folder, shared under a lock, and their completion events are routed
 * back to the matching data set. A demo quotes set is added when missing and is enumerated first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using EvlaLia.Data.Quotes;
using EvlaLia.Data.Simulations.Api;
using EvlaLia.Windows.Data.Sets;

namespace EvlaLia.Windows.Data {
	public class DataManager : IEnumerable<DataSet>, IDisposable {
		public readonly string Folder;
		private readonly ApiClient Api;

		/// <summary>
		/// Keyed by the first two index path segments joined with a dot, so "Quotes/X/file.gz"
		/// lands under "Quotes.X".
		/// </summary>
		private readonly Dictionary<string, DataSet> DataSets = new Dictionary<string, DataSet>();
		/// <summary>
		/// Keyed by each data set's ".downloads" subfolder path rather than by the set name.
		/// </summary>
		private readonly Dictionary<string, DownloadManager> DownloadManagers = new Dictionary<string, DownloadManager>();
		private long _totalSize;

		private DataSet_Quotes _activeQuotesDataSet;
		private DateTime LastTotalSizeCheck = DateTime.MinValue;

		public DataManager(string folder, ApiClient api) {
			Folder = folder.CreateDirectory();
			Api    = api;
			LoadIndex();
		}

		public void Dispose() {
			// Managers are disposed from a snapshot array, so the loop does not enumerate the live
			// dictionary.
			lock (DownloadManagers)
				foreach (var d in DownloadManagers.Values.ToArray())
					d.Dispose();

			foreach (var set in DataSets.Values)
				set.Dispose();
		}

		public event EventHandler Updated;

		public T Get<T>(string name) where T : DataSet {
			if (!name.HasValue())
				return null;

			return DataSets.GetValue(name, null) as T;
		}

		public IEnumerator<DataSet> GetEnumerator() {
			// The demo set comes first; every other set follows in key order.
			var demo = DataSets.GetValue("Quotes.Demo", null);
			if (demo != null)
				yield return demo;

			foreach (var set in DataSets.Where(x => x.Key != "Quotes.Demo").OrderBy(x => x.Key).Select(x => x.Value))
				yield return set;
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public DataSet ImportingDataSet {
			get { return DataSets.Values.FirstOrDefault(x => x.IsImporting); }
		}

		public event EventHandler<EventArgs<DataSet>> DataSetDownloaded;

		public DownloadManager ActiveDownloadManager {
			get {
				lock (DownloadManagers)
					return DownloadManagers.Values.FirstOrDefault(x => x.IsDownloading);
			}
		}

		/// <returns>null if dataSet is demo</returns>
		public DownloadManager GetDownloadManager(DataSet dataSet) {
			lock (DownloadManagers) {
				// Any set whose name contains "Demo" gets no download manager.
				if (dataSet.Name.Contains("Demo"))
					return null;

				var folder  = dataSet.Folder.CombinePath(".downloads");
				var manager = DownloadManagers.GetValue(folder, null);

				if (manager == null) {
					// The timeout is read from settings only when the manager is first created.
					DownloadManagers[folder] = manager = new DownloadManager(folder, dataSet.Name, Api) {Timeout = TimeSpan.FromSeconds(Program.Settings.DownloadTimeout)};
					manager.DownloadFinished += (sender, args) => {
						// The target set is looked up by the manager's set name at the moment a
						// download finishes.
						var set = DataSets.GetValue(manager.DataSetName, null);
						if (set != null) {
							try {
								set.OnDownloaded(manager, args.Value1, args.Value2);

								// Raised only once the manager reports no download in progress, so
								// it marks the end of a batch rather than each file.
								if (!manager.IsDownloading && DataSetDownloaded != null)
									DataSetDownloaded(this, new EventArgs<DataSet>(dataSet));
							} catch (Exception e) {
								// Failures in the set's handler are stored on the manager instead
								// of escaping the event.
								manager.Error = e.Message;
							}
						}
					};
				}

				return manager;
			}
		}

		public DateTime LastIndexUpdate {
			get { return Folder.CombinePath("Index").FileExists() ? new FileInfo(Folder.CombinePath("Index")).LastWriteTime : DateTime.MinValue; }
		}

		public void LoadIndex() {
			var index = Folder.CombinePath("Index");

			if (index.FileExists()) {
				var lines = index.ReadAllLines();

				foreach (var line in lines) {
					var s = line.SplitWithoutEmptyEntries(" ");
					// Lines that do not have exactly a path and a size are skipped.
					if (s.Length != 2)
						continue;

					var path = s[0];
					var size = s[1].ToInt64();

					var split  = path.SplitWithoutEmptyEntries("/");
					// Paths with fewer than two segments, or with "." or ".." or invalid file name
					// characters in any segment, are rejected.
					if (split.Length < 2 || !split.All(IsValidPathSegment))
						continue;

					var folder = split[0];

					if (!DataSet.Factory.Contains(folder))
						continue;

					var name    = folder + "." + split[1];
					var setPath = Folder.CombinePath(name);
					// The resolved set folder must lie under Folder, otherwise the line is
					// ignored.
					if (!IsInsideFolder(setPath))
						continue;

					var set = DataSets.GetValue(name, null);
					if (set == null) {
						set = DataSets[name] = DataSet.Factory.CreateInstance(folder, setPath);
						set.Updated += OnDataSetUpdated;
					}

					// update

					var d = set.AddedDownloads.GetValue(path, null);
					// Reloading an index updates the size of a known path instead of adding a
					// duplicate download.
					if (d != null)
						d.Size = size;
					else {
						var download = new Download {Path = path, Size = size};
						set.Add(download);
						set.AddedDownloads[path] = download;
					}
				}
			}

			// demo
			if (!DataSets.ContainsKey("Quotes.Demo")) {
				// The demo set is restored from the static copy if its folder is missing; it is
				// not subscribed to Updated.
				var demoPath = Program.Settings.DemoDataFolder.CombinePath("Quotes.Demo");
				if (!demoPath.DirectoryExists())
					Settings.StaticFolder.CombinePath("Quotes.Demo").CopyDirectory(demoPath, true);

				DataSets["Quotes.Demo"] = new DataSet_Quotes(demoPath);
			}
		}

		private static bool IsValidPathSegment(string segment) {
			return segment != "." && segment != ".." && segment.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}

		private bool IsInsideFolder(string path) {
			// A trailing separator is appended so a sibling folder such as "Data2" does not match
			// a root of "Data".
			var root = Path.GetFullPath(Folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		void OnDataSetUpdated(object sender, System.EventArgs eventArgs) {
			if (Updated != null)
				Updated(this, new System.EventArgs());
		}

		public void UpdateIndex(Action loaded, Action<string> error) {
			try {
				using (var client = new WebClient()) {
					client.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/66.0.3359.181 Safari/537.36");
					var data = client.DownloadData(Program.Settings.DataIndexUrl);
					data = data.DecompressGZip();
					Folder.CombinePath("Index").WriteAllText(data.ToUTF8String());
					LoadIndex();
					// Exceptions thrown by the loaded callback also reach the error callback,
					// since it runs inside the try.
					loaded();
				}
			} catch (Exception e) {
				error(e.Message);
			}
		}

		public long TotalSize {
			get {
				// Rescans the folder at most every five seconds; a size of zero forces a rescan on
				// the next read.
				if (_totalSize == 0 || DateTime.Now - LastTotalSizeCheck > TimeSpan.FromSeconds(5)) {
					LastTotalSizeCheck = DateTime.Now;
					_totalSize         = Folder.DirectorySize();
				}

				return _totalSize;
			}
		}

		public DataSet_Quotes ActiveQuotesDataSet {
			// Loaded lazily from ".activeQuotes"; if that name is not a quotes set, the demo set
			// is used.
			get { return _activeQuotesDataSet ?? (_activeQuotesDataSet = Get<DataSet_Quotes>(Folder.CombinePath(".activeQuotes").ReadAllText()) ?? Get<DataSet_Quotes>("Quotes.Demo")); }
			set { Folder.CombinePath(".activeQuotes").WriteAllText(value.Name); _activeQuotesDataSet = value; }
		}

		public void Activate(DataSet dataSet) {
			// Sets that are not quotes sets are ignored.
			var quotes = dataSet as DataSet_Quotes;
			if (quotes != null)
				ActiveQuotesDataSet = quotes;
		}
	}
}
