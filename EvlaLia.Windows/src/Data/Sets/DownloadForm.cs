using System.Collections.Generic;
using EvlaLia.Reflection;
using MetroFramework.Forms;

namespace EvlaLia.Windows.Data.Sets
{
	/// <summary>
	/// Dialog in which the user chooses what of a data set to download. The caller sets DataSet,
	/// shows the dialog and, on OK, queues Downloads.
	/// </summary>
	public abstract class DownloadForm : MetroForm
	{
		/// <summary>
		/// Download forms by the data set type their DownloadFormAttribute gives.
		/// </summary>
		public static readonly ClassFactory<DownloadForm> Factory = ClassFactory.Build<DownloadForm, DownloadFormAttribute>();

		public DataSet DataSet { get; set; }

		/// <summary>
		/// The downloads chosen in the dialog.
		/// </summary>
		public abstract IEnumerable<Download> Downloads { get; }

		protected static long Megabytes(int value)
		{
			return value.Megabytes();
		}
	}
}
