/*
 * Describes one downloadable file by its slash-separated path, byte size and optional tag; Parse
 * reads the "path size [tag]" form that ToString writes.
 */
using System;
using System.Linq;

namespace EvlaLia.Windows.Data {
	public class Download {
		public string Path;
		public long   Size;

		private string _name;

		public string Tag;

		public string UnpackedPath {
			// Removes every ".gz" occurrence, not only a trailing extension.
			get { return Path.Replace(".gz", ""); }
		}

		public string Name {
			get { return _name ?? (_name = Path.SplitWithoutEmptyEntries("/").LastOrDefault()); }
		}

		public string UnpackedName {
			get { return Name.Replace(".gz", ""); }
		}

		public override string ToString() {
			return Path + " " + Size + " " + Tag;
		}

		public static Download Parse(string line) {
			var s = (line ?? "").Trim().SplitWithoutEmptyEntries(" ");
			if (s.Length < 2)
				return null;

			return new Download {Path = s[0], Size = s[1].ToInt64(), Tag = s.Length > 2 ? s[2] : null};
		}
	}
}
