/*
 * Tracks one MQL indicator source file through conversion. Compile runs an external converter that
 * writes a debug .cs file and possibly an .error file; Publish then copies that output into the
 * converted folder. All status is kept as files on disk: a converted .cs file means published, and
 * sibling .error, .wait and .hide files hold the error text, wait text and hidden flag. Each
 * status property is a file existence check. Setting an error or wait message unpublishes first.
 * Unimplemented functions are found by loading the compiled indicator into a chart and are cached
 * by file text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using EvlaLia.Data.Quotes;
using EvlaLia.Windows.Charts;
using EvlaLia.Windows.Charts.Indicators;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Converter.MQL.Files
{
	public class ConverterFile_MqlIndicator : ConverterFile
	{
		/// <summary>
		/// Cache keyed by the full text of a compiled file, so identical output reuses one list.
		/// The dictionary is static, shared by all instances, and has no eviction.
		/// </summary>
		private static readonly Dictionary<string, string[]> UnimplementedFunctions = new Dictionary<string, string[]>();

		public ConverterFile_MqlIndicator(ConverterFile file) : base(file.Folder, file.Name) { }

		/// <summary>
		/// The six paths mirror RelativePath under the converted or debug folder and differ only in
		/// the extension passed.
		/// </summary>
		public string Mql_Converted_FilePath => User.Indicators_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".cs");
		public string Mql_Converted_Error_FilePath => User.Indicators_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".error");
		public string Mql_Converted_Wait_FilePath => User.Indicators_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".wait");
		public string Mql_Converted_Hide_FilePath => User.Indicators_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".hide");
		public string Mql_Debug_FilePath => User.Indicators_Mql_Debug_Folder.CombinePath(RelativePath).ReplaceExtention(".cs");
		public string Mql_Error_FilePath => User.Indicators_Mql_Debug_Folder.CombinePath(RelativePath).ReplaceExtention(".error");

		public override string CompilationError => Mql_Error_FilePath.ReadAllText();

		/// <summary>
		/// A file counts as processed once any marker exists: published, failed, waiting or hidden.
		/// </summary>
		public bool IsProcessed => Mql_Converted_FilePath.FileExists() || Mql_Converted_Error_FilePath.FileExists() || Mql_Converted_Wait_FilePath.FileExists() || Mql_Converted_Hide_FilePath.FileExists();

		public override bool IsPublished => Mql_Converted_FilePath.FileExists();

		public override void Publish()
		{
			// Publishing requires output from an earlier compile.
			if (Mql_Debug_FilePath.FileExists() == false)
			{
				throw new FileNotFoundException(Mql_Converted_FilePath);
			}

			// Overwrites any earlier published copy, then deletes the error, wait and hide markers
			// so that published is the only status left.
			Mql_Debug_FilePath.CopyFile(Mql_Converted_FilePath, true);
			Mql_Converted_Error_FilePath.DeleteFile();
			Mql_Converted_Wait_FilePath.DeleteFile();
			Mql_Converted_Hide_FilePath.DeleteFile();
			Update();
		}

		public void Unpublish()
		{
			// The debug output stays, so the file can be published again without recompiling.
			Mql_Converted_FilePath.DeleteFile();
			Mql_Converted_Error_FilePath.DeleteFile();
			Mql_Converted_Wait_FilePath.DeleteFile();
			IsHidden = false;
			Update();
		}

		public override string ErrorMessage
		{
			get => Mql_Converted_Error_FilePath.ReadAllText();
			set
			{
				// Unpublishes first, so a file with a message is never also published. A value for
				// which HasValue is false leaves no error file.
				Unpublish();

				if (value.HasValue())
				{
					Mql_Converted_Error_FilePath.CreatePath().WriteAllText(value);
				}
				else
				{
					Mql_Converted_Error_FilePath.DeleteFile();
				}
			}
		}

		public override string WaitMessage
		{
			get => Mql_Converted_Wait_FilePath.ReadAllText();
			set
			{
				Unpublish();

				if (value.HasValue())
				{
					Mql_Converted_Wait_FilePath.CreatePath().WriteAllText(value);
				}
				else
				{
					Mql_Converted_Wait_FilePath.DeleteFile();
				}
			}
		}
		public override bool IsHidden
		{
			get => Mql_Converted_Hide_FilePath.FileExists();
			set
			{
				if (value)
				{
					Mql_Converted_Hide_FilePath.CreatePath().WriteAllText("true");
				}
				else
				{
					Mql_Converted_Hide_FilePath.DeleteFile();
				}
			}
		}

		public override bool IsCompiled => Mql_Debug_FilePath.FileExists();
		public override bool FailedToCompile => Mql_Error_FilePath.FileExists();

		public override bool Compile(int timeout = 10000, bool showWindow = true)
		{
			// Old outputs are deleted first so the existence checks afterwards reflect only this
			// run.
			Mql_Converted_FilePath.DeleteFile();
			Mql_Debug_FilePath.DeleteFile();
			Mql_Error_FilePath.DeleteFile();

			// The converter takes the source path and the output path as its two arguments.
			using (var process = new Process { StartInfo = new ProcessStartInfo(Converter.CompilerFilePath, AbsolutePath.ToCompilerFilePath() + " " + Mql_Debug_FilePath.ToCompilerFilePath()) })
			{
				if (showWindow == false)
				{
					// CreateNoWindow only takes effect when UseShellExecute is false.
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.CreateNoWindow = true;
				}

				process.Start();
				// The timeout is in milliseconds. A converter still running after it is killed,
				// and the code waits up to the timeout again for it to exit.
				if (process.WaitForExit(timeout) == false)
				{
					process.Kill();
					process.WaitForExit(timeout);
				}
			}

			if (Mql_Debug_FilePath.FileExists())
			{
				Mql_Debug_FilePath.WriteAllText(Mql_Debug_FilePath.ReadAllText().Replace("1.0.0.0", Converter.MinVersion));
			}

			Update();
			// This returns true when a compiled file exists and no compiler error file exists.
			return IsCompiled && FailedToCompile == false;
		}

		public void AddToMetaTrader()
		{
			AbsolutePath.CopyFile(Converter.MetaTraderIndicatorsDebugFolder.CombinePath(Name), true);
		}

		public void AddToVisualStudio()
		{
			Mql_Debug_FilePath.CopyFile(Converter.VisualStudioIndicatorDebugFilePath, true);
		}

		public void DeleteFromMetaTrader()
		{
			Converter.MetaTraderIndicatorsDebugFolder.CombinePath(Name).DeleteFile();
			// Also removes any .ex4 or .ex5 files sitting next to the copied source.
			Converter.MetaTraderIndicatorsDebugFolder.CombinePath(Name.ReplaceExtention(".ex4")).DeleteFile();
			Converter.MetaTraderIndicatorsDebugFolder.CombinePath(Name.ReplaceExtention(".ex5")).DeleteFile();
		}

		public void ViewSource()
		{
			Process.Start(Converter.ViewerFilePath, "\"" + AbsolutePath + "\"");
		}

		public void ViewCompiled()
		{
			Process.Start(Converter.ViewerFilePath, "\"" + Mql_Debug_FilePath);
		}

		public void ViewReleased()
		{
			Process.Start(Converter.ViewerFilePath, "\"" + Mql_Converted_FilePath + "\"");
		}

		public void ViewUnimplementedFunctions()
		{
			Win.WarningDialog(Unimplemented.Join("\r\n"), null, null);
		}

		public override string[] Unimplemented
		{
			get
			{
				// A file that is not compiled yields an empty list.
				var unimplementedFunctions = new string[0];

				if (IsCompiled)
				{
					var text = Mql_Debug_FilePath.ReadAllText();

					if (UnimplementedFunctions.TryGetValue(text, out unimplementedFunctions) == false)
					{
						unimplementedFunctions = new string[0];
						var chart = new Indicator_MQL { FilePath = Mql_Debug_FilePath };
						// Opens a bar chart on the active data set's EURUSD quotes to host the
						// indicator. When no wrapper comes back, the empty result is not cached,
						// so the next call tries again.
						var settings = Extentions.ShowBarChart(Program.DataManager.ActiveQuotesDataSet.Quotes["EURUSD"], true, true, true);
						var mqlWrapper = chart.GetWrapper(settings.Chart.MainChart);

						if (mqlWrapper != null)
						{
							unimplementedFunctions = UnimplementedFunctions[text] = mqlWrapper.UnimplementedFunctions.ToArray();
						}
					}

					return unimplementedFunctions;
				}

				return unimplementedFunctions;
			}
		}

		public override string Icon => "Indicators";
	}
}
