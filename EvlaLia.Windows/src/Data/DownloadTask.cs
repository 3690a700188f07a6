/*
 * Runs one queued Download. It asks the ApiClient for a URL and hands it to an IsolatedDownloader,
 * which writes a uniquely named temporary .download file. That file is then gunzipped to a
 * temporary .decompressed file, which is moved to FilePath. Progress events update Received and
 * Total, and a 100 ms watchdog, running only during a transfer, raises Failed when no progress
 * arrives for longer than Timeout. Results go out through Downloaded, Cancelled or Failed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using EvlaLia.Data.Simulations.Api;

namespace EvlaLia.Windows.Data
{
	public class DownloadTask : IDisposable
	{
		public event EventHandler Downloaded;
		public event EventHandler Cancelled;
		public event EventHandler<EventArgs<string>> Failed;

		public ApiClient Api;
		public Download Download;
		public string FilePath;

		public TimeSpan Timeout = TimeSpan.FromSeconds(600);
		private DateTime LastDataReceived = DateTime.Now;

		private IsolatedDownloader Downloader;
		public long Received;
		public long Total;
		public long Left => Total - Received;

		private Timer TimeoutTimer;
		/// <summary>
		/// Setter-only switch: true starts the watchdog when none is running, false disposes it;
		/// setting the same value twice does nothing.
		/// </summary>
		private bool IsDownloading
		{
			set
			{
				if (value && TimeoutTimer == null)
					TimeoutTimer = new Timer(OnTimeoutTimer, null, 100, 100);

				if (!value && TimeoutTimer != null)
				{
					TimeoutTimer.Dispose();
					TimeoutTimer = null;
				}
			}
		}

		public void CancelAsync()
		{
			Downloader?.CancelAsync();
		}

		public void RunAsync()
		{
			try
			{
				Api.GetDownloadUrl(Download.Path, Download.Size, url =>
				{
					// If the API calls this callback synchronously, these exceptions reach the
					// catch below and become Failed.
					if (!url.HasValue()) throw new NotSupportedException("Empty download url");
					if (!url.IsUrl()) throw new NotSupportedException("Invalid download url: " + url);

					// The transfer targets a temp file, not FilePath, so a partial download never
					// appears at the target path.
					Downloader = new IsolatedDownloader(url, Program.Settings.TempFolder.CombinePath(Guid.NewGuid().ToString() + ".download"), Api.Proxy);
					// The watchdog measures from LastDataReceived, which starts at construction,
					// so a server that never answers still times out.
					IsDownloading = true;
					Downloader.Downloaded += OnDownloaded;
					Downloader.ProgressChanged += OnProgressChanged;
					Downloader.DownloadAsync();
				}, error =>
				{
					IsDownloading = false;
					Failed?.Invoke(this, new EventArgs<string>(error));
				});
			}
			catch (Exception ex)
			{
				IsDownloading = false;
				Failed?.Invoke(this, new EventArgs<string>(ex.Message));
			}
		}

		private void OnDownloaded(object sender, DownloadedEventArgs e)
		{
			IsDownloading = false;
			var decompressedFilePath = Program.Settings.TempFolder.CombinePath(Guid.NewGuid().ToString() + ".decompressed");
			// Decompression writes to a separate temp file and is moved to FilePath only after the
			// whole gzip stream is copied.
			if (e.Cancelled)
			{
				Cancelled?.Invoke(this, new EventArgs());
			}
			else if (e.ErrorMessage != null)
			{
				Failed?.Invoke(this, new EventArgs<string>(e.ErrorMessage));
			}
			else
			{
				try
				{
					new FileInfo(FilePath).DirectoryName.CreateDirectory();
					using (var fileStream = new GZipStream(e.FilePath.OpenRead(), CompressionMode.Decompress))
					using (var writer = decompressedFilePath.CreateFile())
					{
						fileStream.CopyTo(writer);
					}
					decompressedFilePath.MoveFile(FilePath);
					Downloaded?.Invoke(this, new EventArgs());
				}
				catch (Exception ex)
				{
					Failed?.Invoke(this, new EventArgs<string>(ex.Message));
				}
			}
			// Cleanup runs after every outcome; delete errors are swallowed so they cannot replace
			// the result already reported.
			try
			{
				decompressedFilePath.DeleteFile();
				e.FilePath.DeleteFile();
			}
			catch
			{
				// ignored
			}
		}

		private void OnProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
		{
			LastDataReceived = DateTime.Now;
			Received = eventArgs.BytesReceived;
			Total = eventArgs.TotalBytesToReceive;
		}

		private void OnTimeoutTimer(object state)
		{
			// E.g. with Timeout 600 s, the task fails once a tick finds more than 600 s since the
			// last progress; the watchdog is stopped first, so one stall raises Failed once.
			if (DateTime.Now - LastDataReceived <= Timeout) return;

			IsDownloading = false;

			Downloader?.CancelAsync();
			Failed?.Invoke(this, new EventArgs<string>("Download timeout".Translate()));
		}

		public void Dispose()
		{
			IsDownloading = false;
		}

		public void SpeedUp()
		{
			// Only raises Parts when it is below 4, so repeated calls leave Received alone after
			// the first.
			if (Downloader != null && Downloader.Parts < 4)
			{
				Downloader.Parts = 4;
				Received = 0;
			}
		}
	}
}
