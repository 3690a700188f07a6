// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    /// <summary>
    /// Handles a change of a Metro scroll bar's value, given the new value.
    /// </summary>
    public delegate void ScrollValueChangedDelegate(object sender, int newValue);
}
