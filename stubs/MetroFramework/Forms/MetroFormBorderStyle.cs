// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Forms
{
    /// <summary>
    /// Border of a Metro form: none, or a one pixel line in the form's accent colour.
    /// </summary>
    public enum MetroFormBorderStyle
    {
        None,
        FixedSingle
    }
}
