/*
 * Read-only view of a file: its name, its whole content as bytes, and its last-modified time.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvlaLia.Static {
    public interface IStaticFile {
        string Name { get; }
        byte[] Content { get; }
        System.DateTime LastModified { get; }
    }
}
