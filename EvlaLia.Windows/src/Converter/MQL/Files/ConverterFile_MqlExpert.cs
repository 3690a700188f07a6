/*
 * Handles an MQL expert source file whose status lives in marker files under the user's converted
 * experts folder: a .cs copy means published, and .error, .wait and .hide files hold messages or a
 * flag. Compile runs the external compiler to produce a debug .cs and possibly a debug .error
 * file. Publish then copies that debug output into the converted folder. Setting either message
 * unpublishes first. Helpers copy files to MetaTrader or Visual Studio, open them in a viewer, and
 * list unimplemented functions found by loading the compiled expert on a chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Windows.Charts.Experts;
using EvlaLia.Windows.Common;
using System.Diagnostics;
using System.IO;

namespace EvlaLia.Windows.Converter.MQL.Files
{
    public class ConverterFile_MqlExpert : ConverterFile
    {
        public ConverterFile_MqlExpert(ConverterFile file) : base(file.Folder, file.Name) { }

        /// <summary>
        /// Every converted and debug path mirrors the source's relative path with the extension
        /// swapped, e.g. "Trend/a.mq4" maps to "Trend/a.cs" and "Trend/a.error" under the matching
        /// folder.
        /// </summary>
        public string Mql_Converted_FilePath => User.Experts_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".cs");
        public string Mql_Converted_Error_FilePath => User.Experts_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".error");
        public string Mql_Converted_Wait_FilePath => User.Experts_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".wait");
        public string Mql_Converted_Hide_FilePath => User.Experts_Mql_Converted_Folder.CombinePath(RelativePath).ReplaceExtention(".hide");

        public string Mql_Debug_FilePath => User.Experts_Mql_Debug_Folder.CombinePath(RelativePath).ReplaceExtention(".cs");
        public string Mql_Error_FilePath => User.Experts_Mql_Debug_Folder.CombinePath(RelativePath).ReplaceExtention(".error");

        public override string CompilationError => Mql_Error_FilePath.ReadAllText();
        /// <summary>
        /// True once any outcome marker exists, whether the file is published, rejected, waiting or
        /// hidden.
        /// </summary>
        public bool IsProcessed => Mql_Converted_FilePath.FileExists()
                                || Mql_Converted_Error_FilePath.FileExists()
                                || Mql_Converted_Wait_FilePath.FileExists()
                                || Mql_Converted_Hide_FilePath.FileExists()
                                ;

        public override bool IsPublished => Mql_Converted_FilePath.FileExists();
        /// <summary>
        /// Requires a successful compile and throws when the debug output is absent. The copy
        /// overwrites any earlier published version, and removing the error, wait and hide markers
        /// lets the status read as published after Update.
        /// </summary>
        public override void Publish()
        {
            if (!Mql_Debug_FilePath.FileExists()) throw new FileNotFoundException(Mql_Converted_FilePath);
            Mql_Debug_FilePath.CopyFile(Mql_Converted_FilePath, true);
            Mql_Converted_Error_FilePath.DeleteFile();
            Mql_Converted_Wait_FilePath.DeleteFile();
            Mql_Converted_Hide_FilePath.DeleteFile();
        }
        /// <summary>
        /// Removes the published copy and both message files, and clearing IsHidden deletes the
        /// hide marker, so no status marker remains.
        /// </summary>
        public void Unpublish()
        {
            Mql_Converted_FilePath.DeleteFile();
            Mql_Converted_Error_FilePath.DeleteFile();
            Mql_Converted_Wait_FilePath.DeleteFile();
            IsHidden = false;
        }

        /// <summary>
        /// Setting any value, even an empty one, first unpublishes, which also clears the wait and
        /// hide markers; only a non-empty value is then written to the error file.
        /// </summary>
        public override string ErrorMessage
        {
            get => Mql_Converted_Error_FilePath.ReadAllText();
            set
            {
                Unpublish();
                if (value.HasValue()) Mql_Converted_Error_FilePath.CreatePath().WriteAllText(value);
                else Mql_Converted_Error_FilePath.DeleteFile();
            }
        }

        /// <summary>
        /// Mirrors ErrorMessage: setting it unpublishes and deletes the error file, so after either
        /// setter at most one of the two message files exists.
        /// </summary>
        public override string WaitMessage
        {
            get => Mql_Converted_Wait_FilePath.ReadAllText();
            set
            {
                Unpublish();
                if (value.HasValue()) Mql_Converted_Wait_FilePath.CreatePath().WriteAllText(value);
                else Mql_Converted_Wait_FilePath.DeleteFile();
            }
        }

        /// <summary>
        /// Only the marker's existence is checked; its content does not matter.
        /// </summary>
        public override bool IsHidden
        {
            get => Mql_Converted_Hide_FilePath.FileExists();
            set
            {
                if (value) Mql_Converted_Hide_FilePath.CreatePath().WriteAllText("true");
                else Mql_Converted_Hide_FilePath.DeleteFile();
            }
        }

        public override bool IsCompiled => Mql_Debug_FilePath.FileExists();
        public override bool FailedToCompile => Mql_Error_FilePath.FileExists();
        /// <summary>
        /// Deleting the published copy and earlier debug and error output first means a new compile
        /// also unpublishes, and stale output cannot be mistaken for the result of this run.
        /// </summary>
        public override bool Compile(int timeout = 10000, bool showWindow = true)
        {
            Mql_Converted_FilePath.DeleteFile();
            Mql_Debug_FilePath.DeleteFile();
            Mql_Error_FilePath.DeleteFile();

            var timedOut = false;
            var process = new Process()
            {
                StartInfo = new ProcessStartInfo(Converter.CompilerFilePath, $"{AbsolutePath.ToCompilerFilePath()} {Mql_Debug_FilePath.ToCompilerFilePath()}")
            };
            using (process)
            {
                // Shell execute must be disabled for CreateNoWindow to take effect.
                if (!showWindow)
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                }
                process.Start();
                // On timeout the process is killed and given up to the same timeout again to exit
                // before it is disposed.
                if (!process.WaitForExit(timeout))
                {
                    timedOut = true;
                    process.Kill();
                    process.WaitForExit(timeout);
                }
            }
            // Runs only when the compiler produced output, so a failed or killed run leaves
            // nothing to patch.
            if (Mql_Debug_FilePath.FileExists())
            {
                Mql_Debug_FilePath.WriteAllText(Mql_Debug_FilePath.ReadAllText().Replace("1.0.0.0", Converter.MinVersion));
            }
            // Clears the cached State and StateColor so they reflect the new files.
            Update();
            // Success means the compiler finished in time and no compile error file exists.
            return !timedOut && !FailedToCompile;
        }

        /// <summary>
        /// Copies the raw source, not the converted output, into the MetaTrader experts debug
        /// folder under the same name.
        /// </summary>
        public void AddToMetaTrader() => AbsolutePath.CopyFile(Converter.MetaTraderExpertsDebugFolder.CombinePath(Name), true);
        public void AddToVisualStudio() => Mql_Debug_FilePath.CopyFile(Converter.VisualStudioExpertDebugFilePath, true);
        /// <summary>
        /// Removes the source copy together with the .ex4 and .ex5 files that share its name.
        /// </summary>
        public void DeleteFromMetaTrader()
        {
            Converter.MetaTraderExpertsDebugFolder.CombinePath(Name).DeleteFile();
            Converter.MetaTraderExpertsDebugFolder.CombinePath(Name.ReplaceExtention(".ex4")).DeleteFile();
            Converter.MetaTraderExpertsDebugFolder.CombinePath(Name.ReplaceExtention(".ex5")).DeleteFile();
        }
        public void ViewSource() => Process.Start(Converter.ViewerFilePath, $"\"{AbsolutePath}\"");
        public void ViewCompiled() => Process.Start(Converter.ViewerFilePath, $"\"{Mql_Debug_FilePath}\"");
        public void ViewReleased() => Process.Start(Converter.ViewerFilePath, $"\"{Mql_Converted_FilePath}\"");
        public void ViewUnimplementedFunctions() => Unimplemented.Join("\r\n").WarningDialog();
        /// <summary>
        /// Shared by all instances and keyed by the full text of the compiled file, so identical
        /// output is analysed once and any change to the output misses the cache.
        /// </summary>
        private static readonly Dictionary<String, string[]> UnimplementedFunctions = new();

        /// <summary>
        /// Only compiled files are analysed. On a cache miss the expert is loaded against a newly
        /// shown EURUSD bar chart from the active quotes data set to get its wrapper. A null
        /// wrapper is not cached, so the next read tries again, and the null left by TryGetValue is
        /// returned as an empty array.
        /// </summary>
        public override string[] Unimplemented
        {
            get
            {
                var result = new string[] { };
                if (IsCompiled)
                {
                    var file = Mql_Debug_FilePath.ReadAllText();
                    if (!UnimplementedFunctions.TryGetValue(file, out result))
                    {
                        var wrapper = new Expert_MQL() { FilePath = Mql_Debug_FilePath }.GetWrapper(Extentions.ShowBarChart(Program.DataManager.ActiveQuotesDataSet.Quotes["EURUSD"], true, true, true).Chart.MainChart);
                        if (wrapper != null)
                        {
                            result = UnimplementedFunctions[file] = wrapper.UnimplementedFunctions.ToArray();
                        }
                    }
                    return result ?? new string[] { };
                }
                return result;
            }
        }

        public override string Icon => "Buy";
    }
}
