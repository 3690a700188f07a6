// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    /// <summary>
    /// Direction a Metro scroll bar moves in.
    /// </summary>
    public enum MetroScrollOrientation
    {
        Horizontal,
        Vertical
    }
}
