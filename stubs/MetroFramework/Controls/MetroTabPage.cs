// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// A tab page with the settings of its Metro scroll bars (bar colour, highlight on
    /// wheel, thickness). Bars show only with AutoScroll, which the program leaves off, so the
    /// stand-in keeps the native bars and holds the settings.
    /// </summary>
    public class MetroTabPage : TabPage
    {
        /// <summary>
        /// Accent colour of the scroll bars when their bar colour is on.
        /// </summary>
        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;

        public bool HorizontalScrollbarBarColor { get; set; } = true;

        public bool HorizontalScrollbarHighlightOnWheel { get; set; }

        public int HorizontalScrollbarSize { get; set; } = 10;

        public bool VerticalScrollbarBarColor { get; set; } = true;

        public bool VerticalScrollbarHighlightOnWheel { get; set; }

        public int VerticalScrollbarSize { get; set; } = 10;
    }
}
