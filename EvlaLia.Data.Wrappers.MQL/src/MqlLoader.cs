/*
 * Compiles C# source text at run time into an in-memory assembly and finds the type that carries
 * an attribute named MqlIndicatorAttribute. Each read of Indicator or Expert creates a fresh
 * instance of that type. Load reads a file and hands its text to LoadCode. LoadCode keeps one
 * loader per exact source string under a lock, so identical code is compiled once per process, and
 * failed compilations are cached too. Assembly references are derived from the source's own using
 * lines. Compiler messages, or an empty-source error, are stored in Errors.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using System.Reflection;
using EvlaLia.Reflection;

namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlLoader
    {
        /// <summary>
        /// Keyed by the full source text; entries are never removed.
        /// </summary>
        static private readonly Dictionary<string, MqlLoader> Cache = new Dictionary<string, MqlLoader>();
        
        private readonly CompilerResults Compilation;
        private readonly Type CompiledType;
        /// <summary>
        /// Starts empty so that HasErrors is false after a successful compile.
        /// </summary>
        public readonly CompilerError[] Errors = new CompilerError[0];

        public MqlLoader(string code)
        {
            // Don't try to compile an empty code
            if (code.DefaultValue("").Trim().HasValue() == false)
            {
                // Compilation and CompiledType stay null on this path.
                Errors = new[] { new CompilerError("", 0, 0, "0", "Empty file") };
                return;
            }

            // Compile the code
            using (var provider = new CSharpCodeProvider(new Dictionary<string, string>() { { "CompilerVersion", "v4.0" } }))
            {
                // Temporary files go to a EvlaLiaCode folder under the system temp path and
                // are not kept.
                var parameters = new CompilerParameters
                {
                    GenerateInMemory = true,
                    IncludeDebugInformation = true,
                    TempFiles = new TempFileCollection(Path.GetTempPath().CombinePath("EvlaLiaCode").CreateDirectory(), false),
                    GenerateExecutable = false,
                };

                // Reference used dlls; the program's own dlls are taken from its folder, whatever
                // the current folder is
                foreach (string line in code.SplitWithoutEmptyEntries("\n", StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
                    if (line.ToLower().StartsWith("using ") && line.Contains("(") == false)
                    {
                        // A line such as "using System.Xml;" becomes System.Xml.dll. Lines
                        // containing "(" were skipped above, so using statements are not treated
                        // as references.
                        var dll = line.Replace("using ", "").Replace(";", "").Trim() + ".dll";
                        var local = Path.GetDirectoryName(GetType().Assembly.Location).CombinePath(dll);
                        // A copy in the program's own folder is preferred; otherwise the bare file
                        // name is left for the compiler to resolve.
                        parameters.ReferencedAssemblies.Add(local.FileExists() ? local : dll);
                    }

                Compilation = provider.CompileAssemblyFromSource(parameters, code);
            }

            // Check for errors
            if (Compilation.Errors.HasErrors)
            {
                // The whole collection is copied, so warnings are stored alongside the errors that
                // triggered this branch.
                Errors = Compilation.Errors.Cast<CompilerError>().ToArray();
            }
            else
            {
                // Find the indicators data types and store their attribute data
                foreach (TypeInfo info in Compilation.CompiledAssembly.DefinedTypes)
                {
                    var wrapper = TypeWrapper.Get(info);
                    // The attribute is matched by type name, not by type identity.
                    var attribute = wrapper.Attributes.FirstOrDefault(x => x.GetType().Name == "MqlIndicatorAttribute");
                    if (attribute == null)
                        continue;

                    var atr = new ObjectWrapper(attribute);
                    // Version is read by member name through ObjectWrapper.
                    this.Version = (string)(object)atr["Version"];

                    // A type with the same full name in this loader's own assembly takes
                    // precedence over the compiled one. If several types carry the attribute, the
                    // last one seen wins.
                    var type = this.GetType().Assembly.GetType(info.FullName);
                    this.CompiledType = type ?? info;
                }
            }
        }

        public Boolean HasErrors { get { return Errors.Length > 0; } }
        /// <summary>
        /// Indicator and Expert both create a new instance on every read through the parameterless
        /// constructor, and return null when no attributed type was found.
        /// </summary>
        public Object Indicator { get { return CompiledType == null ? null : Activator.CreateInstance(CompiledType); } }
        public Object Expert { get { return CompiledType == null ? null : Activator.CreateInstance(CompiledType); } }
        public string Version { get; private set; }
        public string TempSourcePath
        {
            get
            {
                // Lower-cases only the first character of the temp base path, such as a drive
                // letter, and appends ".0.cs".
                var path = Compilation.TempFiles.BasePath.Substring(0, 1).ToLower() + Compilation.TempFiles.BasePath.Substring(1);
                return path + ".0.cs";
            }
        }

        static public MqlLoader Load(string filePath)
        {
            // A null or empty path, or a missing file, gives null rather than a loader.
            if (filePath.HasValue() == false || filePath.FileExists() == false)
                return null;

            var code = filePath.ReadAllText();
            return LoadCode(code);
        }
        static public MqlLoader LoadCode(string code)
        {
            // The lock makes the lookup and insert atomic. Compilation runs while the lock is
            // held, so concurrent loads of other code wait for it.
            lock (Cache)
            {
                MqlLoader result;
                if (Cache.TryGetValue(code, out result) == false)
                    result = Cache[code] = new MqlLoader(code);
                return result;
            }
        }
    }
}
