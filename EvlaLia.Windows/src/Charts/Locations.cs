/*
 * Enumerates six named positions: Middle, Above, Below, Left, Right and RightBelow.
 */
using System.Reflection;

namespace EvlaLia.Windows.Charts
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum Locations
    {
        Middle,
        Above,
        Below,
        Left,
        Right,
        RightBelow,
    }
}
