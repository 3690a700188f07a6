// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the drop targets at the edges of the dock panel.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The drop target for one edge of the dock panel (or its middle), framed while the mouse
    /// is over it.
    /// </summary>
    public class VS2013PanelIndicator : PictureBox, DockPanel.IPanelIndicator
    {
        private readonly DockStyle dockStyle;
        private DockStyle status = DockStyle.None;

        /// <summary>
        /// Creates the target for an edge with the glyph of the theme's image service.
        /// </summary>
        public VS2013PanelIndicator(DockStyle dockStyle, ThemeBase theme)
        {
            this.dockStyle = dockStyle;
            var images = theme.ImageService;
            Image = dockStyle == DockStyle.Left ? images.DockIndicator_PanelLeft
                : dockStyle == DockStyle.Right ? images.DockIndicator_PanelRight
                : dockStyle == DockStyle.Top ? images.DockIndicator_PanelTop
                : dockStyle == DockStyle.Bottom ? images.DockIndicator_PanelBottom
                : images.DockIndicator_PanelFill;
            Size = Image.Size;
            BackColor = theme.ColorPalette.DockTarget.Background;
        }

        public DockStyle Status
        {
            get { return status; }
            set
            {
                if (value != dockStyle && value != DockStyle.None)
                    value = DockStyle.None;
                if (status == value)
                    return;
                status = value;
                Invalidate();
            }
        }

        /// <summary>
        /// This target's edge while the screen point is over it, else None.
        /// </summary>
        public DockStyle HitTest(Point pt)
        {
            return Visible && ClientRectangle.Contains(PointToClient(pt)) ? dockStyle : DockStyle.None;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (status != DockStyle.None)
                using (var pen = new Pen(Color.FromArgb(0x00, 0x7A, 0xCC), 2))
                    pe.Graphics.DrawRectangle(pen, 1, 1, Width - 2, Height - 2);
        }
    }
}
