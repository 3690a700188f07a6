// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the windows at the dock panel's edges and in its middle that hold the panes.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    /// <summary>
    /// A dock window in the panel's background colour.
    /// </summary>
    public class VS2013DockWindow : DockWindow
    {
        /// <summary>
        /// Creates the window for one dock state of a panel.
        /// </summary>
        public VS2013DockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState)
        {
            BackColor = dockPanel.Theme.ColorPalette.MainWindowActive.Background;
        }
    }
}
