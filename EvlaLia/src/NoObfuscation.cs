using System.Reflection;

namespace EvlaLia {
    /// <summary>
    /// Base of classes whose members are read by name at run time (for example by report
    /// templates), so an obfuscator must keep their names.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class NoObfuscation {
    }
}
