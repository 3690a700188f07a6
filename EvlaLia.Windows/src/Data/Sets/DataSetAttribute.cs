using EvlaLia.Reflection;

namespace EvlaLia.Windows.Data.Sets
{
	/// <summary>
	/// Registers a data set class under its set type, the first segment of the data-index paths
	/// (e.g. "Quotes" for "Quotes/&lt;SetName&gt;/...").
	/// </summary>
	public class DataSetAttribute : ClassFactoryAttribute
	{
		public DataSetAttribute(string name) : base(name) { }
	}
}
