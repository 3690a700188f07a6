// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework
{
    /// <summary>
    /// Font size of a Metro text box: Small is 12 pixels, Medium 14.
    /// </summary>
    public enum MetroTextBoxSize
    {
        Small,
        Medium
    }
}
