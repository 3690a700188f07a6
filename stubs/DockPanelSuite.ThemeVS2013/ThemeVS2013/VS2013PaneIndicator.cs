// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the cross of drop targets shown over a pane while a window is dragged.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Five drop targets in a cross: the centre docks the window as a tab of the pane, the arms
    /// dock it beside the pane. The target under the mouse is lit.
    /// </summary>
    public class VS2013PaneIndicator : PictureBox, DockPanel.IPaneIndicator
    {
        private readonly ThemeBase theme;
        private DockStyle status = DockStyle.None;

        /// <summary>
        /// Creates the cross with the glyphs of the theme's image service.
        /// </summary>
        public VS2013PaneIndicator(ThemeBase theme)
        {
            this.theme = theme;
            Image = theme.ImageService.Dockindicator_PaneDiamond;
            Size = Image.Size;
        }

        private int Cell => Width / 3;

        public DockStyle Status
        {
            get { return status; }
            set
            {
                if (status == value)
                    return;
                status = value;
                Image = value == DockStyle.Fill ? theme.ImageService.Dockindicator_PaneDiamond_Fill : theme.ImageService.Dockindicator_PaneDiamond;
                Invalidate();
            }
        }

        /// <summary>
        /// The five cells of the cross, in the indicator's own coordinates.
        /// </summary>
        public GraphicsPath DisplayingGraphicsPath
        {
            get
            {
                var path = new GraphicsPath(FillMode.Winding);
                path.AddRectangle(new Rectangle(Cell, 0, Cell, 3 * Cell));
                path.AddRectangle(new Rectangle(0, Cell, 3 * Cell, Cell));
                return path;
            }
        }

        /// <summary>
        /// The target under a screen point, or None outside the cross.
        /// </summary>
        public DockStyle HitTest(Point pt)
        {
            if (!Visible)
                return DockStyle.None;
            var p = PointToClient(pt);
            if (!ClientRectangle.Contains(p))
                return DockStyle.None;
            int column = p.X / Cell, row = p.Y / Cell;
            if (row == 1)
                return column == 0 ? DockStyle.Left : column == 1 ? DockStyle.Fill : DockStyle.Right;
            if (column == 1)
                return row == 0 ? DockStyle.Top : DockStyle.Bottom;
            return DockStyle.None;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            var cell = status == DockStyle.Left ? new Point(0, 1) : status == DockStyle.Right ? new Point(2, 1) : status == DockStyle.Top ? new Point(1, 0) : status == DockStyle.Bottom ? new Point(1, 2) : Point.Empty;
            if (cell != Point.Empty)
                pe.Graphics.DrawImage(theme.ImageService.Dockindicator_PaneDiamond_Hotspot, cell.X * Cell, cell.Y * Cell, Cell, Cell);
        }
    }
}
