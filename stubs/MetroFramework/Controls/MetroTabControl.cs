// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// A tab control whose focus can be turned off.
    /// </summary>
    public class MetroTabControl : TabControl
    {
        /// <summary>
        /// Whether the tab control takes the focus.
        /// </summary>
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }
}
