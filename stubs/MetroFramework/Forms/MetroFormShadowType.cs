// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Forms
{
    /// <summary>
    /// Shadow drawn around a Metro form; the program asks for none.
    /// </summary>
    public enum MetroFormShadowType
    {
        None
    }
}
