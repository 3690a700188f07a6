/*
 * Keeps a queue of downloads for one folder and runs DownloadTask workers over it from a timer
 * that fires at once and then every 250 ms, up to the DownloadThreads setting. Add queues items
 * whose path is not already queued and whose unpacked file is not on disk, adding their sizes to
 * TotalSize. Each tick measures speed, autosaves, and starts tasks for queued items that no task
 * owns yet. Task events come back through OnDownloaded, OnCancelled and OnFailed. The queue and
 * both size counters are saved under a .state subfolder, and the constructor reloads them before
 * the timer starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvlaLia.Analysis.Calculators;
using EvlaLia.Collections;
using EvlaLia.Data.Simulations.Api;

namespace EvlaLia.Windows.Data
{
	public class DownloadManager : IDisposable
	{
		public readonly ThreadSafeList<Download> Downloads = new ThreadSafeList<Download>();
		public readonly string DataSetName;

		private string _folder;
		private readonly ApiClient Api;
		private readonly Timer Timer;
		private readonly ThreadSafeList<DownloadTask> Tasks = new ThreadSafeList<DownloadTask>();

		public volatile bool IsActive;

		private string _error;
		private long _downloadedSize;

		public int SpeedUpTrigger = 3;

		public DownloadManager(string folder, string dataSetName, ApiClient api)
		{
			Folder = folder;
			DataSetName = dataSetName;
			Api = api;

			// LoadState runs before the timer is created, so the first tick already sees the
			// restored queue and counters.
			LoadState();
			Timer = new Timer(OnTimer, null, 0, 250);
		}

		private string Folder
		{
			get => _folder.CreateDirectory();
			set => _folder = value;
		}

		public event EventHandler<EventArgs<Download, string>> DownloadFinished;

		/// <summary>
		/// A non-null Error takes priority: it makes this true whatever IsActive and the queue size
		/// are; otherwise it is true only when active with items queued.
		/// </summary>
		public bool IsDownloading
		{
			get
			{
				if (Error != null) return true;
				if (!IsActive) return false;

				return Downloads.Count > 0;
			}
		}

		public DateTime ErrorDateTime = DateTime.Now;
		public string Error
		{
			get => _error;
			// Every assignment, including clearing to null, also restamps ErrorDateTime.
			set
			{
				_error = value;
				ErrorDateTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Every item is tried, because |= does not short-circuit; the result is true when at least
		/// one was queued.
		/// </summary>
		public bool Add(IEnumerable<Download> downloads)
		{
			var result = false;
			foreach (var download in downloads)
				result |= Add(download);

			return result;
		}

		/// <summary>
		/// Rejects an item already queued under the same Path, or whose unpacked file already
		/// exists in the folder; only accepted items add to TotalSize.
		/// </summary>
		private bool Add(Download download)
		{
			if (Downloads.Any(x => x.Path == download.Path)) return false;
			if ((Folder + "/" + download.UnpackedPath).FileExists()) return false;

			Downloads.Add(download);
			TotalSize += download.Size;

			return true;
		}

		public TimeSpan Timeout = TimeSpan.FromSeconds(600);

		/// <summary>
		/// Handlers are detached before each cancel, so late task events cannot touch the cleared
		/// lists. IsActive stays false during the reset so ticks start nothing, then turns true
		/// again, leaving the manager empty and ready for Add.
		/// </summary>
		public void Cancel()
		{
			IsActive = false;

			foreach (var task in Tasks)
			{
				task.Downloaded -= OnDownloaded;
				task.Cancelled -= OnCancelled;
				task.Failed -= OnFailed;

				task.CancelAsync();
			}
			Tasks.Clear();
			Downloads.Clear();
			Folder.DeleteFilesInDirectory();

			TotalSize = 0;
			_downloadedSize = 0;
			Error = null;

			IsActive = true;
		}

		private void OnTimer(object state)
		{
			// Speed and autosave run on every tick, even when inactive or when another thread
			// holds the queue.
			MeasureSpeed();
			Autosave();

			// A tick that finds a download ending skips its turn, so a download is never started
			// twice.
			if (!IsActive || !Monitor.TryEnter(Downloads)) return;

			// Fills free slots with the first queued item no task owns; e.g. with 4 threads, 2
			// running tasks and 5 queued items, two tasks start, for the first two unowned items.
			while (Tasks.Count < Program.Settings.DownloadThreads)
			{
				var download = Downloads.FirstOrDefault(d =>
					Tasks.All(t => t.Download != d)
				);

				if (download != null)
				{
					var task = new DownloadTask
					{
						Api = Api,
						Download = download,
						FilePath = Folder + "/" + download.UnpackedPath,
						Timeout = Timeout
					};
					task.Downloaded += OnDownloaded;
					task.Cancelled += OnCancelled;
					task.Failed += OnFailed;
					Tasks.Add(task);
					task.RunAsync();
				}
				else
				{
					// Once no unowned item is left, plain HTTP only: with the default trigger 3
					// and 8 threads, every remaining task is asked to SpeedUp when 3 or fewer
					// tasks are running.
					if (!Api.Https && Tasks.Count <= SpeedUpTrigger && SpeedUpTrigger < Program.Settings.DownloadThreads)
						foreach (var task in Tasks)
							task.SpeedUp();

					break;
				}
			}
			Monitor.Exit(Downloads);
		}

		private void OnDownloaded(object sender, EventArgs eventArgs)
		{
			var task = (DownloadTask)sender;

			// Downloads end one at a time, so only the last one's handlers find the queue empty.
			lock (Downloads)
			{
				Tasks.Remove(task);
				Downloads.Remove(task.Download);

				// The item's declared Size moves into the completed total. When the queue and
				// tasks are both empty, the counters reset and the saved state is erased, so a
				// restart does not restore a finished batch.
				_downloadedSize += task.Download.Size;
				if (Downloads.Count == 0 && Tasks.Count == 0)
				{
					_downloadedSize = 0;
					TotalSize = 0;

					StateFolder.DeleteFilesInDirectory();
				}

				// Raised inside the lock, so handlers run while the queue is held, and a tick that
				// arrives meanwhile skips.
				DownloadFinished?.Invoke(this, new EventArgs<Download, string>(task.Download, task.FilePath));
			}
		}

		private void OnCancelled(object sender, EventArgs eventArgs)
		{
			if (sender is DownloadTask task) Tasks.Remove(task);
		}

		private void OnFailed(object sender, EventArgs<string> error)
		{
			// A failure stops scheduling and lowers the DownloadThreads setting by one; the failed
			// item stays in Downloads.
			IsActive = false;

			Program.Settings.DownloadThreads--;

			if (sender is DownloadTask task) Tasks.Remove(task);
			Error = error.Value;
		}

		public IEnumerable<KeyValuePair<string, string>> Downloaded => GetDownloaded(Folder);
		/// <summary>
		/// Subdirectories are walked depth-first before the folder's own files, and the .state
		/// files are listed too. Each key is relative to Folder with forward slashes; e.g. Folder
		/// "C:\d" and file "C:\d\a\b.bin" give "a/b.bin".
		/// </summary>
		private IEnumerable<KeyValuePair<string, string>> GetDownloaded(string folder)
		{
			foreach (var directory in Directory.GetDirectories(folder))
				foreach (var download in GetDownloaded(directory))
					yield return download;

			foreach (var file in Directory.GetFiles(folder))
				yield return new KeyValuePair<string, string>(file.Substring(Folder.Length + 1).Replace(@"\", "/"), file);
		}

		public long TotalSize { get; private set; }

		/// <summary>
		/// Completed bytes plus each running task's Received, read under the Tasks lock; SpeedUp
		/// resets a task's Received to 0, so this total can drop.
		/// </summary>
		public long DownloadedSize { get { lock (Tasks) return _downloadedSize + Tasks.Sum(x => x.Received); } }

		private DateTime LastAutosave = DateTime.Now;
		private void Autosave()
		{
			// Saves at most once every 5 seconds.
			if ((DateTime.Now - LastAutosave).TotalSeconds <= 5) return;

			LastAutosave = DateTime.Now;
			SaveState();
		}
		private string StateFolder => Folder.CombinePath(".state").CreateDirectory();

		private readonly object SaveStateLock = new object();
		private void SaveState()
		{
			// With an empty queue the counters are zeroed first, so an empty saved state holds no
			// stale sizes.
			if (Downloads.Count == 0)
			{
				TotalSize = 0;
				_downloadedSize = 0;
			}

			lock (StateFolder)
				lock (SaveStateLock)
				{
					// One line per queued item via ToString, which LoadState reads back with
					// Download.Parse.
					StateFolder.CombinePath("Downloads").ReplaceAllText(Downloads.Select(x => x.ToString()).Join("\n"));
					StateFolder.CombinePath("TotalSize").ReplaceAllText(Format.ToInvariantString(TotalSize));
					StateFolder.CombinePath("DownloadedSize").ReplaceAllText(Format.ToInvariantString(_downloadedSize));
				}
		}

		private void LoadState()
		{
			lock (StateFolder)
			{
				var downloads = StateFolder.CombinePath("Downloads");
				if (downloads.FileExists())
					foreach (var line in downloads.ReadAllLines())
					{
						var download = Download.Parse(line);
						// Lines that Parse returns null for are skipped.
						if (download != null) Downloads.Add(download);
					}
				TotalSize = Format.ToInt64(StateFolder.CombinePath("TotalSize").ReadAllText());
				_downloadedSize = Format.ToInt64(StateFolder.CombinePath("DownloadedSize").ReadAllText());

				// Starting the baseline at the restored total means the first speed sample counts
				// only bytes received since the resume.
				LastDownloadedSize = _downloadedSize;
				for (var i = 0; i < SpeedAverage.Period; i++)
					SpeedAverage.Add(LastDownloadedSize);
			}
		}

		public void Dispose()
		{
			Timer.Dispose();
			SaveState();
		}

		private readonly MovingAverage SpeedAverage = new MovingAverage(5, MovingAverage.Methods.Simple);

		public long Speed => (int)SpeedAverage.Output;

		private int LastSpeedCheckSecond;
		private long LastDownloadedSize;

		/// <summary>
		/// Samples at most once per wall-clock second, while the timer ticks four times a second.
		/// The growth since the last sample goes into the 5-sample simple average, so Speed is
		/// roughly bytes per second over the last five seconds. If the total drops, no sample is
		/// added and the baseline moves to the new value.
		/// </summary>
		private void MeasureSpeed()
		{
			if (DateTime.Now.Second == LastSpeedCheckSecond) return;
			LastSpeedCheckSecond = DateTime.Now.Second;

			var downloadedSize = DownloadedSize;
			if (downloadedSize >= LastDownloadedSize)
				SpeedAverage.Add(Math.Max(0, (downloadedSize - LastDownloadedSize)));
			LastDownloadedSize = downloadedSize;
		}
	}
}
