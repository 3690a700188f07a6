using System;
using System.Collections.Generic;
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Data.Sets
{
	/// <summary>
	/// One data set: a folder under the data folder named "&lt;SetType&gt;.&lt;SetName&gt;", and the
	/// downloads the data index lists for it. Downloaded files arrive through OnDownloaded and are
	/// imported into the folder.
	/// </summary>
	public abstract class DataSet : IDisposable
	{
		/// <summary>
		/// Data set types by the set type their DataSetAttribute gives; created with the set's
		/// folder.
		/// </summary>
		public static readonly ClassFactory<DataSet> Factory = ClassFactory.Build<DataSet, DataSetAttribute>();

		public readonly string Folder;

		/// <summary>
		/// The index downloads already given to Add, by their index path. DataManager fills it.
		/// </summary>
		public readonly Dictionary<string, Download> AddedDownloads = new Dictionary<string, Download>();

		private int _importing;

		protected DataSet(string folder)
		{
			Folder = folder;
		}

		/// <summary>
		/// The folder name, e.g. "Quotes.Demo"; DataManager keys its sets by it.
		/// </summary>
		public string Name
		{
			get { return Folder.FileName(); }
		}

		public long FolderSize
		{
			get { return Folder.DirectorySize(); }
		}

		/// <summary>
		/// Bytes of all downloads of the set.
		/// </summary>
		public abstract long TotalSize { get; }

		/// <summary>
		/// Bytes of the downloads already in the set's folder.
		/// </summary>
		public abstract long DownloadedSize { get; }

		/// <summary>
		/// True when the set holds data to work with and is not importing.
		/// </summary>
		public abstract bool IsReady { get; }

		/// <summary>
		/// True while downloaded files are being imported into the folder.
		/// </summary>
		public bool IsImporting
		{
			get { return _importing > 0; }
		}

		/// <summary>
		/// Raised after an import or a deletion changed the set's data.
		/// </summary>
		public event EventHandler Updated;

		/// <summary>
		/// Takes a download of the data index into the set.
		/// </summary>
		public abstract void Add(Download download);

		/// <summary>
		/// Called on the download thread when a file of the set has been downloaded and unpacked to
		/// file.
		/// </summary>
		public abstract void OnDownloaded(DownloadManager manager, Download download, string file);

		/// <summary>
		/// Runs import with IsImporting set, then raises Updated.
		/// </summary>
		protected void Import(Action import)
		{
			System.Threading.Interlocked.Increment(ref _importing);
			try
			{
				import();
			}
			finally
			{
				System.Threading.Interlocked.Decrement(ref _importing);
			}
			OnUpdated();
		}

		protected void OnUpdated()
		{
			if (Updated != null)
				Updated(this, new EventArgs());
		}

		/// <summary>
		/// Deletes the set's folder with all its data; the index downloads stay, to be downloaded
		/// again.
		/// </summary>
		public virtual void Delete()
		{
			Dispose();
			Folder.DeleteDirectory();
			OnUpdated();
		}

		public abstract void Dispose();
	}
}
