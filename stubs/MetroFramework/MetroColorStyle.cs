// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework
{
    /// <summary>
    /// Accent colour of a Metro form or control; MetroColors holds the colour of each.
    /// </summary>
    public enum MetroColorStyle
    {
        Blue,
        Black,
        Purple
    }
}
