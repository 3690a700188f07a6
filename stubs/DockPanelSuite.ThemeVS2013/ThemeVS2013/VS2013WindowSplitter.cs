// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the splitter between a dock window and the rest of the panel.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Drags the edge of a dock window: a press starts the panel's splitter drag for the window.
    /// </summary>
    public class VS2013WindowSplitter : SplitterBase
    {
        private readonly ISplitterHost host;

        /// <summary>
        /// Creates the splitter of a dock window.
        /// </summary>
        public VS2013WindowSplitter(ISplitterHost host)
        {
            this.host = host;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override int SplitterSize => host.DockPanel.Theme.Measures.SplitterSize;

        protected override void StartDrag()
        {
            host.DockPanel.BeginDrag(host, Parent.RectangleToScreen(Bounds));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var brush = new SolidBrush(host.DockPanel.Theme.ColorPalette.MainWindowActive.Background))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }
}
