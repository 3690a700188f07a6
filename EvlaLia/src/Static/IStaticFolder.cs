/*
 * Read-only folder tree: a name plus arrays of child folders and files.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvlaLia.Static {
    public interface IStaticFolder {
        string Name { get; }
        IStaticFolder[] Folders { get; }
        IStaticFile[] Files { get; }
    }
}
