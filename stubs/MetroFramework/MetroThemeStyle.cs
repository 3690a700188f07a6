// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework
{
    /// <summary>
    /// Light or dark colouring of a Metro form or control.
    /// </summary>
    public enum MetroThemeStyle
    {
        Light,
        Dark
    }
}
