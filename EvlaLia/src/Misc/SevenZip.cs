/*
 * Runs the 7-Zip command-line program at a given path to list or extract archives, chosen by file
 * extension. ListContent is an iterator: the process only runs once enumeration begins, its
 * standard output is collected line by line, and the technical listing is parsed into one
 * CompressedFileInfo per entry. Extract unpacks an archive into a folder. Both throw
 * NotSupportedException on a non-zero exit code and do nothing for files that fail IsArchive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace EvlaLia.Misc
{
	public class SevenZip
	{
		readonly string CommandLinePath;

		public SevenZip(string commandLinePath)
		{
			CommandLinePath = commandLinePath;
		}
		public bool IsArchive(string filePath)
		{
			var extention = filePath.FileExtention();
			return extention == ".zip" || extention == ".rar" || extention == ".7z";
		}
		public IEnumerable<CompressedFileInfo> ListContent(string archivePath)
		{
			if(!IsArchive(archivePath)) yield break;

			var output = new StringBuilder();

			using(var process = new Process())
			{
				// -slt prints each entry as a block of "Key = Value" lines, which the loop below
				// turns into fields.
				process.StartInfo = new ProcessStartInfo
				{
					FileName = CommandLinePath,
					Arguments = "l -ba -slt \"{0}\"".R(archivePath),
					WindowStyle = ProcessWindowStyle.Hidden,
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true
				};
				process.OutputDataReceived += (sender, args) =>
				{
					if(args.Data != null) output.AppendLine(args.Data);
				};
				process.Start();
				process.BeginOutputReadLine();
				// The parameterless WaitForExit also waits for the asynchronous output handlers to
				// finish, so output is complete before it is parsed.
				process.WaitForExit();
				if(process.ExitCode != 0) throw new NotSupportedException("Invalid exit code: " + process.ExitCode);
			}

			var lines = output.ToString().SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();

			var info = new CompressedFileInfo();
			foreach(var line in lines)
			{
				// A line that held only a carriage return, as in \r\n output, trims to empty here
				// and ends the current block.
				if(!line.HasValue())
				{
					if(info.Path.HasValue()) yield return info;
					info = new CompressedFileInfo();
					continue;
				}

				// Splitting into at most two parts keeps any '=' that appears inside a value, such
				// as in a path.
				var keyValue = line.Split(new[] { '=' }, 2);
				if(keyValue.Length == 2)
				{
					keyValue[0] = keyValue[0].Trim();
					keyValue[1] = keyValue[1].Trim();
					switch (keyValue[0])
					{
						case "Path":
							// A new Path also starts a block, since the empty lines that end blocks
							// are dropped by the split where lines end in "\n" alone.
							if(info.Path.HasValue()) yield return info;
							info = new CompressedFileInfo { Path = keyValue[1] };
							break;
						case "Size": info.Size = Format.ToInt64(keyValue[1], 0L); break;
						// 7-Zip marks folders with "+".
						case "Folder": info.IsFolder = keyValue[1] == "+"; break;
						case "Packed Size": info.PackedSize = Format.ToInt64(keyValue[1], 0L); break;
						case "Modified": info.Modified = Format.ToDateTime(keyValue[1], DateTime.MinValue); break;
					}
				}
			}
			// The last block has no separator after it, so it is emitted here.
			if(info.Path.HasValue()) yield return info;
		}
		public void Extract(string inputPath, string outputPath)
		{
			if(!IsArchive(inputPath)) return;

			var output = new StringBuilder();

			using(var process = new Process())
			{
				// x extracts with full paths, -aoa overwrites existing files without asking, and
				// -o sets the target folder.
				process.StartInfo = new ProcessStartInfo
				{
					FileName = CommandLinePath,
					Arguments = "x -aoa \"{0}\" -o\"{1}\"".R(inputPath, outputPath),
					WindowStyle = ProcessWindowStyle.Hidden,
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true
				};
				process.OutputDataReceived += (sender, args) =>
				{
					if(args.Data != null) output.AppendLine(args.Data);
				};
				process.Start();
				process.BeginOutputReadLine();
				process.WaitForExit();
				if(process.ExitCode != 0) throw new NotSupportedException("Invalid exit code: " + process.ExitCode);
			}
		}
		public class CompressedFileInfo
		{
			public bool IsFolder;
			public DateTime Modified;
			public long PackedSize;
			public string Path;
			public long Size;
			public override string ToString()
			{
				return Path + "|" + Format.FormatFileSize(Size) + "|" + Modified;
			}
		}
	}
}
