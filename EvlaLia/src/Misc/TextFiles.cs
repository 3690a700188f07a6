/*
 * Reads and writes text files with caching: TextFile wraps one file, and TextFolder maps names to
 * files in a folder that it creates.
 */
using System.Collections.Generic;

namespace EvlaLia.Misc
{
	public class TextFile
	{
		private readonly string FilePath;
		public readonly string Name;
		public TextFile(string filePath, string extention = ".txt")
		{
			// The extension is added only when the path has none; Name still comes from the path
			// as given.
			FilePath = filePath.FileExtention().HasValue() ? filePath : filePath + extention;
			Name = filePath.FileNameWithoutExtention();
		}
		string _text;
		public string Text
		{
			get { return _text ?? (_text = FilePath.ReadAllText()); }
			set { FilePath.WriteAllText(_text = value ?? ""); }
		}
	}
	public class TextFolder
	{
		private readonly string Extention;
		private readonly string Folder;
		private readonly Dictionary<string, string> Cache = new Dictionary<string, string>();
		public TextFolder(string folder, string extention = ".txt")
		{
			Folder = folder.CreateDirectory();
			Extention = extention;
		}
		public string this[string name]
		{
			// Each name is read from disk once and then served from Cache.
			get { return Cache.GetValue(name) ?? (Cache[name] = Folder.CombinePath(name + Extention).ReadAllText()); }
			set
			{
				// A null or empty value deletes the file and drops the cache entry instead of
				// writing.
				if(value.HasValue())
				{
					Folder.CombinePath(name + Extention).WriteAllText(value);
					Cache[name] = value;
				}
				else
				{
					Folder.CombinePath(name + Extention).DeleteFile();
					Cache.Remove(name);
				}
			}
		}
	}
}
