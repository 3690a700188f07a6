/*
 * Compiles the text of a user's C# indicator file in memory and finds the class to instantiate.
 * The constructor turns each `using` line into an assembly reference, compiles, and either keeps
 * the compiler errors or picks the first type carrying an attribute named IndicatorAttribute.
 * CreateWrapper then instantiates that type for charting. Load caches loaders by file content, so
 * identical source text is compiled only once per process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using EvlaLia.Reflection;

namespace EvlaLia.Windows.Charts.Indicators.Custom
{
	public class CustomIndicatorLoader
	{
		/// <summary>
		/// Stays null when the source is blank, so TempSourcePath is only meaningful when HasErrors
		/// is false.
		/// </summary>
		private readonly CompilerResults Compilation;
		private readonly Type IndicatorType;

		/// <summary>
		/// Empty means success; a blank file or any compiler error leaves at least one entry, which
		/// is what HasErrors tests.
		/// </summary>
		public readonly CompilerError[] Errors = new CompilerError[0];

		public CustomIndicatorLoader(String code)
		{
			// Whitespace-only or missing source is reported as a single synthetic error without
			// invoking the compiler.
			if (!code.DefaultValue("").Trim().HasValue())
			{
				Errors = new[] { new CompilerError("", 0, 0, "0", "Empty file") };
				return;
			}

			using (var provider = new Microsoft.CSharp.CSharpCodeProvider(new Dictionary<String,String> { { "CompilerVersion", "v4.0" } }))
			{
				var p = new CompilerParameters
						{
							GenerateInMemory = true,
							IncludeDebugInformation = true,
							TempFiles = new TempFileCollection(Program.Settings.TempFolder, false),
							GenerateExecutable = false
						};

				// Add used namespaces from using statements
				foreach (var x in code.SplitWithoutEmptyEntries("\n").Select(x => x.Trim()))
					if (x.ToLower().StartsWith("using ") && !x.Contains("("))
					{
						// Lines containing "(" were skipped above, so `using (var x = ...)` blocks
						// are not mistaken for namespace imports.
						var reference = FindReference(x.Replace("using ", "").Replace(";", "").Trim());
						if (reference != null && !p.ReferencedAssemblies.Contains(reference))
							p.ReferencedAssemblies.Add(reference);
					}

				// Using lines were already added as references where an assembly was found, e.g.
				// "using System.Drawing;" adds System.Drawing.dll.
				Compilation = provider.CompileAssemblyFromSource(p, code);
			}

			// Warnings alone do not stop loading; only real errors are copied out.
			if (Compilation.Errors.HasErrors)
			{
				Errors = Compilation.Errors.Cast<CompilerError>().ToArray();
				return;
			}

			foreach (var type in Compilation.CompiledAssembly.DefinedTypes)
			{
				// Matched by simple type name, so any attribute class named IndicatorAttribute
				// qualifies whatever its namespace; the first matching type wins, and with none
				// IndicatorType stays null.
				var indicatorAttribute = TypeWrapper.Get(type).Attributes.FirstOrDefault(x => x.GetType().Name == "IndicatorAttribute");
				if (indicatorAttribute != null)
				{
					IndicatorType = type;
					break;
				}
			}
		}

		/// <summary>
		/// Returns a bare file name when the DLL sits in the runtime directory or the working
		/// directory, otherwise the full path of an already loaded assembly (other than the core
		/// library) that defines a type in the namespace, or null when neither is found.
		/// </summary>
		private static String FindReference(String ns)
		{
			var name = ns + ".dll";
			if (System.IO.File.Exists(System.IO.Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), name)) || System.IO.File.Exists(name))
				return name;
			var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a != typeof(Object).Assembly && !String.IsNullOrEmpty(a.Location) && a.GetTypes().Any(t => t.Namespace == ns));
			return assembly == null ? null : assembly.Location;
		}

		public Boolean HasErrors { get { return Errors.Length > 0; } }
		/// <summary>
		/// Rebuilds the path of the first source file the compiler wrote, with the first character
		/// lowercased; Indicator_Custom searches stack traces for this exact string.
		/// </summary>
		public String TempSourcePath { get { return Compilation.TempFiles.BasePath.Substring(0, 1).ToLower() + Compilation.TempFiles.BasePath.Substring(1) + ".0.cs"; } }

		public CustomIndicatorWrapper CreateWrapper()
		{
			return new CustomIndicatorWrapper(new ObjectWrapper(Activator.CreateInstance(IndicatorType)));
		}

		private static readonly Dictionary<String, CustomIndicatorLoader> Cache = new Dictionary<String, CustomIndicatorLoader>();

		public static CustomIndicatorLoader Load(String filePath)
		{
			if (!filePath.HasValue())
				return null;

			var code = filePath.ReadAllText(null);
			// The lock serialises lookups and the compile itself, so two charts opening the same
			// file share one loader.
			lock (Cache)
			{
				CustomIndicatorLoader indicatorLoader;
				if (Cache.TryGetValue(code, out indicatorLoader))
					return indicatorLoader;
				return Cache[code] = new CustomIndicatorLoader(code);
			}
		}
	}
}
