using EvlaLia.Reflection;

namespace EvlaLia.Windows.Data.Sets
{
	/// <summary>
	/// Registers a download form under the data set type it chooses downloads for, the name the
	/// set's DataSetAttribute gives.
	/// </summary>
	public class DownloadFormAttribute : ClassFactoryAttribute
	{
		public DownloadFormAttribute(string name) : base(name) { }
	}
}
