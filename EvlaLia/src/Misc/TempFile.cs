/*
 * Reserves a path in the system temp folder, named as given or by a new GUID, and deletes any file
 * there on creation and on disposal.
 */
using System;
using System.IO;

namespace EvlaLia.Misc
{
	public class TempFile : IDisposable
	{
		public TempFile(string name = null)
		{
			var tempFolder = System.IO.Path.GetTempPath();
			Path = tempFolder.CombinePath(name ?? Guid.NewGuid().ToString());

			Path.DeleteFile();
		}
		public readonly string Path;
		public void Dispose()
		{
			Path.DeleteFile();
		}
	}
}
