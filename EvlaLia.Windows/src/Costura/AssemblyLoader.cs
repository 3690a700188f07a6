/*
 * Resolves assembly loads that the runtime cannot satisfy, either by returning an already loaded
 * assembly with the same name and culture or by loading one from this assembly's embedded manifest
 * resources. Attach hooks ResolveAssembly onto the current AppDomain's AssemblyResolve event once.
 * The static constructor fills two maps from lower-case short names to resource names, one for
 * assemblies and one for symbol files. Resources ending in .compressed are inflated with Deflate
 * into memory before their bytes are read. Names that found nothing are remembered in nullCache,
 * so later requests for them return null straight away.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    internal static class AssemblyLoader
    {
        /// <summary>
        /// Every read and write of nullCache happens under this lock.
        /// </summary>
        private static object nullCacheLock = new object();
        /// <summary>
        /// Keys are full requested names as given in ResolveEventArgs.Name. Only the presence of a
        /// key matters, and every stored value is true.
        /// </summary>
        private static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Temp", Justification = "Not exposed to callers")]
        private static string CultureToString(CultureInfo culture)
        {
            // A missing culture maps to the empty string, so it compares equal to a culture whose
            // Name is empty.
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }

        private static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var loadedAssembly in loadedAssemblies)
            {
                var loadedAssemblyName = loadedAssembly.GetName();
                // Only the short name and the culture are compared, both ignoring case. Version
                // and public key token are not checked, so any loaded assembly with a matching
                // name is returned.
                if (string.Equals(loadedAssemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(CultureToString(loadedAssemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase)
                    )
                    return loadedAssembly;
            }

            // A null result sends ResolveAssembly on to the embedded resources.
            return null;
        }

        private static void CopyTo(Stream source, Stream destination)
        {
            // Copies in 81920-byte chunks until Read returns 0 at the end of the stream.
            var buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Is cleaned up by consumer")]
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Fody does not handle this well")]
        private static Stream LoadStream(string fullName)
        {
            var thisAssembly = Assembly.GetExecutingAssembly();

            // Compressed resources are inflated fully into a MemoryStream, which gives ReadStream
            // a stream with a known Length.
            if (fullName.EndsWith(".compressed"))
            {
                using (var compressedStream = thisAssembly.GetManifestResourceStream(fullName))
                using (var deflateStream = new DeflateStream(compressedStream, CompressionMode.Decompress))
                {
                    var memoryStream = new MemoryStream();
                    CopyTo(deflateStream, memoryStream);
                    // Rewinds so the caller reads from the start. The using blocks dispose the
                    // resource and deflate streams, but the returned MemoryStream stays open for
                    // the caller to dispose.
                    memoryStream.Position = 0;

                    return memoryStream;
                }
            }

            // Uncompressed resources are returned as they are. GetManifestResourceStream returns
            // null when no resource has that name.
            return thisAssembly.GetManifestResourceStream(fullName);
        }

        /// <summary>
        /// Keys are lower-case short names, with a culture name and a dot in front when a culture
        /// is given. Values are manifest resource names.
        /// </summary>
        private static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        private static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        static AssemblyLoader()
        {
            // Every key in symbolNames is also a key in assemblyNames. Some assemblies, such as
            // costura and system.codedom, have only a dll entry.
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            assemblyNames.Add("cyotek.windows.forms.colorpicker", "costura.cyotek.windows.forms.colorpicker.dll.compressed");
            assemblyNames.Add("evlalia.common", "costura.evlalia.common.dll.compressed");
            symbolNames.Add("evlalia.common", "costura.evlalia.common.pdb.compressed");
            assemblyNames.Add("evlalia.data.quotes", "costura.evlalia.data.quotes.dll.compressed");
            symbolNames.Add("evlalia.data.quotes", "costura.evlalia.data.quotes.pdb.compressed");
            assemblyNames.Add("evlalia.data.simulations", "costura.evlalia.data.simulations.dll.compressed");
            symbolNames.Add("evlalia.data.simulations", "costura.evlalia.data.simulations.pdb.compressed");
            assemblyNames.Add("evlalia.data.wrappers.mql", "costura.evlalia.data.wrappers.mql.dll.compressed");
            symbolNames.Add("evlalia.data.wrappers.mql", "costura.evlalia.data.wrappers.mql.pdb.compressed");
            assemblyNames.Add("metroframework.design", "costura.metroframework.design.dll.compressed");
            symbolNames.Add("metroframework.design", "costura.metroframework.design.pdb.compressed");
            assemblyNames.Add("metroframework", "costura.metroframework.dll.compressed");
            assemblyNames.Add("metroframework.fonts", "costura.metroframework.fonts.dll.compressed");
            symbolNames.Add("metroframework.fonts", "costura.metroframework.fonts.pdb.compressed");
            symbolNames.Add("metroframework", "costura.metroframework.pdb.compressed");
            assemblyNames.Add("scriban", "costura.scriban.dll.compressed");
            symbolNames.Add("scriban", "costura.scriban.pdb.compressed");
            assemblyNames.Add("system.codedom", "costura.system.codedom.dll.compressed");
            assemblyNames.Add("system.runtime.compilerservices.unsafe", "costura.system.runtime.compilerservices.unsafe.dll.compressed");
            assemblyNames.Add("system.threading.tasks.extensions", "costura.system.threading.tasks.extensions.dll.compressed");
            assemblyNames.Add("weifenluo.winformsui.docking", "costura.weifenluo.winformsui.docking.dll.compressed");
            assemblyNames.Add("weifenluo.winformsui.docking.themevs2013", "costura.weifenluo.winformsui.docking.themevs2013.dll.compressed");
        }

        private static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            // A name with no entry returns null, which callers treat as not embedded.
            if (resourceNames.TryGetValue(name, out var resourceName))
            {
                return LoadStream(resourceName);
            }

            return null;
        }

        private static byte[] ReadStream(Stream stream)
        {
            // The buffer is sized from Length, so the stream must report its length.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Is cleanbed up by caller")]
        private static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // For example, a request for Scriban with culture de gives the key de.scriban, and
            // with no culture it gives scriban. With the entries registered above, only requests
            // without a culture can match.
            var assemblyShortName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyShortName = requestedAssemblyName.CultureInfo.Name + "." + assemblyShortName;
            }

            byte[] assemblyData;
            // Each stream is disposed once its bytes are copied out, because Assembly.Load works
            // from byte arrays.
            using (var stream = LoadStream(assemblyNames, assemblyShortName))
            {
                // When no assembly is embedded under this name, null is returned without looking
                // for symbols.
                if (stream == null)
                    return null;

                assemblyData = ReadStream(stream);
            }

            // Symbols are optional. When they are present, they are loaded together with the
            // assembly image.
            using (var stream = LoadStream(symbolNames, assemblyShortName))
            {
                if (stream != null)
                {
                    var symbolData = ReadStream(stream);
                    return Assembly.Load(assemblyData, symbolData);
                }
            }

            return Assembly.Load(assemblyData);
        }

        /// <summary>
        /// This flag is 0 until the first Attach call sets it to 1.
        /// </summary>
        private static int isAttached;

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            // Names already known to be missing return at once, which skips the loaded-assembly
            // scan and the resource lookup.
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name)) return null;
            }

            // Parses the display name into its short name, culture and flags.
            var requestedAssemblyName = new AssemblyName(e.Name);

            // An assembly already loaded in the AppDomain takes priority over an embedded copy.
            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null) return existingAssembly;

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);

            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    // The name is recorded before the Retargetable fallback below, so later
                    // requests for the same full name stop at the nullCache check.
                    nullCache[e.Name] = true;
                }
                // Only names flagged Retargetable go back to Assembly.Load. For any other name,
                // null is returned.
                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    assembly = Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom", Justification = "Need it for what we're doing")]
        public static void Attach()
        {
            // Check if attach has already been called.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                // Exchange sets the flag and returns its old value in one atomic step, so only the
                // first caller goes on to subscribe.
                return;
            }

            // From here on, every load that the AppDomain cannot resolve on its own calls
            // ResolveAssembly.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}
