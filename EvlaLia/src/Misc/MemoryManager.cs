using System;

namespace EvlaLia.Misc
{
	/// <summary>
	/// Lets caches give memory back when the program runs short of it.
	/// </summary>
	public static class MemoryManager
	{
		/// <summary>
		/// Raised with a null sender. Handlers drop whatever they can rebuild later.
		/// </summary>
		public static event EventHandler NeedMoreMemory;

		/// <summary>
		/// Called after an OutOfMemoryException: asks the caches to empty, then collects the
		/// memory they let go.
		/// </summary>
		public static void OnOutOfMemoryException()
		{
			NeedMoreMemory?.Invoke(null, EventArgs.Empty);
			GC.Collect();
		}
	}
}
