// A stand-in for the outside library MetroFramework (MetroModernUI), written from the program's calls.
namespace MetroFramework.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// A progress bar coloured by its theme, the bar in the Metro blue.
    /// </summary>
    public class MetroProgressBar : ProgressBar
    {
        private MetroThemeStyle theme = MetroThemeStyle.Light;

        /// <summary>
        /// Creates a light progress bar.
        /// </summary>
        public MetroProgressBar()
        {
            ForeColor = MetroColors.Blue;
            BackColor = MetroColors.Back(theme);
        }

        public MetroThemeStyle Theme
        {
            get { return theme; }
            set { theme = value; BackColor = MetroColors.Back(value); }
        }
    }
}
