// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// A track bar on its theme's background.
    /// </summary>
    public class MetroTrackBar : TrackBar
    {
        private MetroThemeStyle theme = MetroThemeStyle.Light;

        /// <summary>
        /// Creates a light track bar without tick marks.
        /// </summary>
        public MetroTrackBar()
        {
            // Hosted on tool strips with a transparent background.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            TickStyle = TickStyle.None;
            BackColor = MetroColors.Back(theme);
        }

        public MetroThemeStyle Theme
        {
            get { return theme; }
            set { theme = value; BackColor = MetroColors.Back(value); ForeColor = MetroColors.Fore(value); }
        }
    }
}
