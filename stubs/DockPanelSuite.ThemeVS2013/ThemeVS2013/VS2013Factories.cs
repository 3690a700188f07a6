// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the parts a dock panel asks its theme to build.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Builds the pane strips, captions, auto-hide strip, splitters, drag indicators and outline
    /// of the VS2013 themes. One instance serves every factory slot of an extender.
    /// </summary>
    public class VS2013Factories :
        DockPanelExtender.IDockPaneStripFactory,
        DockPanelExtender.IDockPaneCaptionFactory,
        DockPanelExtender.IAutoHideStripFactory,
        DockPanelExtender.IAutoHideWindowFactory,
        DockPanelExtender.IDockPaneSplitterControlFactory,
        DockPanelExtender.IWindowSplitterControlFactory,
        DockPanelExtender.IDockWindowFactory,
        DockPanelExtender.IDockIndicatorFactory,
        DockPanelExtender.IDockOutlineFactory,
        DockPanelExtender.IPaneIndicatorFactory,
        DockPanelExtender.IPanelIndicatorFactory
    {
        /// <summary>
        /// Puts one set of factories into every slot of the extender that the themes fill.
        /// </summary>
        public static void Install(DockPanelExtender extender)
        {
            var factories = new VS2013Factories();
            extender.DockPaneStripFactory = factories;
            extender.DockPaneCaptionFactory = factories;
            extender.AutoHideStripFactory = factories;
            extender.AutoHideWindowFactory = factories;
            extender.DockPaneSplitterControlFactory = factories;
            extender.WindowSplitterControlFactory = factories;
            extender.DockWindowFactory = factories;
            extender.DockIndicatorFactory = factories;
            extender.DockOutlineFactory = factories;
            extender.PaneIndicatorFactory = factories;
            extender.PanelIndicatorFactory = factories;
        }

        public DockPaneStripBase CreateDockPaneStrip(DockPane pane) => new VS2013DockPaneStrip(pane);

        public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) => new VS2013DockPaneCaption(pane);

        public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) => new VS2013AutoHideStrip(panel);

        public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) => new DockPanel.AutoHideWindowControl(panel);

        /// <summary>
        /// The splitter between nested panes, in the panel's background colour.
        /// </summary>
        public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane)
        {
            return new DockPane.SplitterControlBase(pane) { BackColor = pane.DockPanel.Theme.ColorPalette.MainWindowActive.Background };
        }

        public SplitterBase CreateSplitterControl(ISplitterHost host) => new VS2013WindowSplitter(host);

        public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) => new VS2013DockWindow(dockPanel, dockState);

        public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler) => new DockPanel.DockDragHandler.DockIndicator(dockDragHandler);

        public DockOutlineBase CreateDockOutline() => new VS2013DockOutline();

        public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) => new VS2013PaneIndicator(theme);

        public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) => new VS2013PanelIndicator(style, theme);
    }
}
