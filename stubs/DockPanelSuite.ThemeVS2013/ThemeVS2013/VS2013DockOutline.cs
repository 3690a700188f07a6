// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the outline that shows where a dragged window will land.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A half transparent form over the place a dragged window would take: the floating bounds,
    /// a pane (or one half of it) or one edge of the panel.
    /// </summary>
    public class VS2013DockOutline : DockOutlineBase
    {
        private DragForm form;

        protected override void OnShow()
        {
            if (form == null || form.IsDisposed)
                form = new DragForm { BackColor = Color.FromArgb(0x00, 0x7A, 0xCC), Opacity = 0.5 };
            form.Bounds = GetOutline();
            form.Show(false);
        }

        protected override void OnClose()
        {
            form?.Close();
        }

        private Rectangle GetOutline()
        {
            if (DockTo is DockPane pane)
                return Part(pane.RectangleToScreen(pane.ClientRectangle), Dock, 0.5);
            if (DockTo is DockPanel panel)
            {
                var area = panel.RectangleToScreen(FlagFullEdge ? panel.ClientRectangle : panel.DocumentWindowBounds);
                var portion = Dock == DockStyle.Left ? panel.DockLeftPortion : Dock == DockStyle.Right ? panel.DockRightPortion : Dock == DockStyle.Top ? panel.DockTopPortion : panel.DockBottomPortion;
                // Portions above 1 are pixels, as for the panel itself.
                var size = Dock == DockStyle.Left || Dock == DockStyle.Right ? area.Width : area.Height;
                return Part(area, Dock, portion > 1 ? portion / size : portion);
            }
            return FloatWindowBounds;
        }

        private static Rectangle Part(Rectangle area, DockStyle dock, double portion)
        {
            int width = (int)(area.Width * portion), height = (int)(area.Height * portion);
            switch (dock)
            {
                case DockStyle.Left: return new Rectangle(area.Left, area.Top, width, area.Height);
                case DockStyle.Right: return new Rectangle(area.Right - width, area.Top, width, area.Height);
                case DockStyle.Top: return new Rectangle(area.Left, area.Top, area.Width, height);
                case DockStyle.Bottom: return new Rectangle(area.Left, area.Bottom - height, area.Width, height);
                default: return area;
            }
        }
    }
}
