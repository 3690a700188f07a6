using MetroFramework.Controls;

namespace EvlaLia.Windows.Controls
{
    /// <summary>
    /// A MetroTextBox that tells whether the user is in it, so code that writes computed values
    /// into the box can leave it alone while it is being typed in.
    /// </summary>
    public class MyMetroTextBox : MetroTextBox
    {
        /// <summary>
        /// True while the box or one of its parts (e.g. its button) has the keyboard focus.
        /// </summary>
        public bool IsFocused => ContainsFocus;
    }
}
