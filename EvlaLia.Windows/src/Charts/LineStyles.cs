/*
 * Enumerates four line styles, from Solid through DashDot.
 */
using System.Reflection;

namespace EvlaLia.Windows.Charts
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum LineStyles
    {
        Solid,
        Dot,
        Dash,
        DashDot,
    }
}
