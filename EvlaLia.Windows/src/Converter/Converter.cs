/*
 * Drives a conversion cycle over one root folder. It runs a script to fetch uploaded archives,
 * unpacks each user's encrypted MQL sources into per-user folders and compiles every file not yet
 * compiled. It then publishes clean results or marks the rest as failed, and finally packs
 * converted output and runs another script to send it back. Users come from subfolders of Users,
 * and Files walks each user's indicator and expert source trees lazily, so every enumeration reads
 * the disk again. PublishCompiled and PackAndUploadConvertedFiles work on what
 * DownloadAndUnpackSourceFiles unpacked and compiled, so that method comes first in a cycle.
 */
using EvlaLia.Misc;
using EvlaLia.Windows.Common;
using EvlaLia.Windows.Converter.MQL.Files;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ConverterFile = EvlaLia.Windows.Converter.MQL.Files.ConverterFile;

namespace EvlaLia.Windows.Converter
{
	public class Converter
	{
		/// <summary>
		/// Root for the .temp, FTP and Users folders and the MinVersion file; every derived path
		/// below is built from it.
		/// </summary>
		private readonly string Folder;
		public string PrivateKeyFilePath = @"c:\Secure\EvlaLia.private.key";
		public string CompilerFilePath = @"C:\Projects\EvlaLia\Data\Compiler\build\EvlaLia.Data.Compiler.exe";
		public string VisualStudioDebugFolder = @"C:\Projects\EvlaLia\Data\Wrappers\MQL\Debug";
		public string _MetaTraderIndicatorsDebugFolder = @"C:\Users\developer\AppData\Roaming\MetaQuotes\Terminal\287469DEA9630EA94D0715D755974F1B\MQL4\Indicators\Debug";
		public string MetaTraderExpertsDebugFolder = @"C:\Users\developer\AppData\Roaming\MetaQuotes\Terminal\287469DEA9630EA94D0715D755974F1B\MQL4\Experts\Debug";
		public string ViewerFilePath = @"C:\Program Files\Notepad++\notepad++.exe";
		public string DownloadScriptFilePath = @"C:\Projects\EvlaLia\Assets\cwrsync\rsync.EvlaLia.Upload.bat";
		public string UploadScriptFilePath = @"C:\Projects\EvlaLia\Assets\cwrsync\rsync.EvlaLia.Download.bat";

		public Converter(string folder)
		{
			Folder = folder;
		}

		private string TempFolder => Folder.CombinePath(".temp");
		private string FtpFolder => Folder.CombinePath("FTP");
		/// <summary>
		/// The getter creates the directory on each read, so callers can list or write into it
		/// without checking that it exists.
		/// </summary>
		public string FtpUploadFolder => FtpFolder.CombinePath("EvlaLia.Upload").CreateDirectory();
		public string FtpDownloadFolder => FtpFolder.CombinePath("EvlaLia.Download").CreateDirectory();

		public string UsersFolder => Folder.CombinePath("Users").CreateDirectory();

		public string MetaTraderIndicatorsDebugFolder => _MetaTraderIndicatorsDebugFolder.CreateDirectory();

		public string VisualStudioIndicatorDebugFilePath => VisualStudioDebugFolder.CombinePath("Indicator.cs");

		public string VisualStudioExpertDebugFilePath => VisualStudioDebugFolder.CombinePath("Expert.cs");

		/// <summary>
		/// Read from disk on every access, so a change to PrivateKeyFilePath takes effect at once.
		/// </summary>
		public string PrivateKey => PrivateKeyFilePath.ReadAllText();

		public IEnumerable<ConverterUser> Users
		{
			get
			{
				// Each subfolder name becomes a user ID, and a fresh ConverterUser is built on
				// every enumeration.
				foreach (var folder in Directory.GetDirectories(UsersFolder))
					yield return new ConverterUser(this, folder.FileName());
			}
		}

		public IEnumerable<ConverterFile> Files
		{
			get
			{
				// All users' indicators come first, then all experts; entries for which
				// AsMqlIndicator or AsMqlExpert returns null are dropped.
				foreach (var file in Users.SelectMany(user => user.MqlIndicatorsSourceFolder.AllFiles.Select(x => x.AsMqlIndicator).Where(x => x != null)))
					yield return file;

				foreach (var file in Users.SelectMany(user => user.MqlExpertsSourceFolder.AllFiles.Select(x => x.AsMqlExpert).Where(x => x != null)))
					yield return file;
			}
		}

		public void DownloadAndUnpackSourceFiles(bool silent = false)
		{
			// Without the private key no user's encryption key can be decrypted, so the run stops
			// with an error dialog before any script runs.
			if (!PrivateKey.HasValue())
			{
				Win.ErrorDialog($"{PrivateKeyFilePath} not found");
				return;
			}

			TempFolder.CreateDirectory();

			using (var p = new Process())
			{
				p.StartInfo = new ProcessStartInfo(DownloadScriptFilePath);
				if (silent)
				{
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.CreateNoWindow = true;
				}
				p.Start();
				// Blocks until the script exits, so the .key files and archives it brings in are
				// present before unpacking starts.
				p.WaitForExit();
			}

			// Each .key file names one user by its file name without extension, e.g. "42.key"
			// gives ID "42", and both that user's indicators and experts are unpacked.
			foreach (var file in Directory.GetFiles(FtpUploadFolder, "*.key"))
			{
				new ConverterUser(this, file.FileNameWithoutExtention()).UnpackIndicators_Mql_Source_Folder();
				new ConverterUser(this, file.FileNameWithoutExtention()).UnpackExperts_Mql_Source_Folder();
			}

			// A non-numeric name is replaced by the highest numeric name plus one, with
			// non-numeric names counting as 0. With names "3", "7" and "abc", "abc" becomes "8".
			// Users is enumerated again inside Max, so each rename is seen by the next one and two
			// such users get distinct numbers.
			foreach (var user in Users)
				if (!Format.IsInt32(user.Name))
					user.Name = (Users.Max(x => Format.ToInt32(x.Name, 0)) + 1).ToString();

			using (var progress = new Progress())
			{
				// Materialised into an array so Total is known up front and the parallel loop does
				// not enumerate the disk again.
				var files = Files.Where(x => !x.IsCompiled).ToArray();
				progress.Total = files.Length;
				progress.Text = "Compiling...";
				// Up to 20 files compile at once, and the counter advances as each one finishes.
				progress.Run(() => Parallel.ForEach(files, new ParallelOptions() { MaxDegreeOfParallelism = 20 }, file =>
				{
					file.Compile(10_000, false);
					progress.Current++;
				}));
			}
		}

		public void PackAndUploadConvertedFiles(bool silent = false)
		{
			// Archives are packed before the upload script runs, so the script sends the current
			// output.
			foreach (var user in Users)
			{
				user.PackIndicators_Mql_Converted_Folder();
				user.PackExperts_Mql_Converted_Folder();
			}

			using (var p = new Process())
			{
				p.StartInfo = new ProcessStartInfo(UploadScriptFilePath);
				if (silent)
				{
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.CreateNoWindow = true;
				}
				p.Start();
				p.WaitForExit();
			}
		}

		public string MinVersion
		{
			get => Folder.CombinePath("MinVersion").ReadAllText("1.0.0.0");
			set { Folder.CombinePath("MinVersion").WriteAllText(value); }
		}

		public void PublishCompiled()
		{
			// Only files that are compiled, unpublished, and free of compilation error, error
			// message, wait message, hidden flag and failure flag are published.
			foreach (var file in this.Files
						          .Where(x => x.IsCompiled)
						          .Where(x => !x.IsPublished)
						          .Where(x => !x.CompilationError.HasValue())
						          .Where(x => !x.ErrorMessage.HasValue())
						          .Where(x => !x.WaitMessage.HasValue())
						          .Where(x => !x.IsHidden)
						          .Where(x => !x.FailedToCompile)
				         )
				file.Publish();

			// Files is enumerated again after publishing, so files just published drop out. Every
			// other unpublished file that has no message and is not hidden gets the generic error,
			// including files not compiled yet.
			foreach (var file in Files
						          .Where(x => !x.IsPublished)
						          .Where(x => !x.ErrorMessage.HasValue())
						          .Where(x => !x.WaitMessage.HasValue())
						          .Where(x => !x.IsHidden)
				         )
				file.ErrorMessage = "Sorry, can't convert";
		}
	}
}
