// A stand-in for the outside library DockPanelSuite.ThemeVS2013, written from the program's calls:
// the tab strip of a dock pane.
namespace WeifenLuo.WinFormsUI.Docking.ThemeVS2013
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Plain text tabs. Document panes show their tabs on top with a close button for the active
    /// document at the right end; tool window panes show tabs at the bottom, and only when they
    /// hold more than one window. When the tabs do not fit, all of them shrink alike, so every
    /// tab stays visible.
    /// </summary>
    public class VS2013DockPaneStrip : DockPaneStripBase
    {
        private const int TextPadding = 8;
        private readonly VS2013Button closeButton;

        /// <summary>
        /// Creates the strip of a pane.
        /// </summary>
        public VS2013DockPaneStrip(DockPane pane) : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            closeButton = new VS2013Button(
                () => (Bitmap)(DockPane.IsActivated ? Theme.ImageService.TabActive_Close : Theme.ImageService.TabInactive_Close),
                () => (Bitmap)(DockPane.IsActivated ? Theme.ImageService.TabHoverActive_Close : Theme.ImageService.TabHoverInactive_Close),
                () => (Bitmap)(DockPane.IsActivated ? Theme.ImageService.TabPressActive_Close : Theme.ImageService.TabPressInactive_Close));
            closeButton.Click += (sender, e) =>
            {
                if (DockPane.ActiveContent != null && DockPane.ActiveContent.DockHandler.CloseButton)
                    DockPane.CloseActiveContent();
            };
            Controls.Add(closeButton);
        }

        private ThemeBase Theme => DockPane.DockPanel.Theme;

        private bool IsDocument => Appearance == DockPane.AppearanceStyle.Document;

        protected override int MeasureHeight()
        {
            if (!IsDocument && Tabs.Count <= 1)
                return 0;
            return Font.Height + 8;
        }

        protected override void OnRefreshChanges()
        {
            PerformLayout();
            Invalidate();
        }

        protected override void EnsureTabVisible(IDockContent content)
        {
            // Tabs shrink to fit, so every tab is visible already; only the selection is redrawn.
            Invalidate();
        }

        protected override int HitTest(Point point)
        {
            var rectangles = GetTabRectangles();
            for (int i = 0; i < rectangles.Length; i++)
                if (rectangles[i].Contains(point))
                    return i;
            return -1;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            int index = Tabs.IndexOf(tab);
            return index < 0 ? Rectangle.Empty : GetTabRectangles()[index];
        }

        /// <summary>
        /// The tab and the pane below it, in screen coordinates, as one outline.
        /// </summary>
        public override GraphicsPath GetOutline(int index)
        {
            var path = new GraphicsPath(FillMode.Winding);
            path.AddRectangle(RectangleToScreen(GetTabRectangles()[index]));
            path.AddRectangle(DockPane.RectangleToScreen(DockPane.ClientRectangle));
            return path;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            var content = DockPane.ActiveContent;
            closeButton.Visible = IsDocument && content != null && content.DockHandler.CloseButtonVisible;
            int size = Math.Max(Height - 6, 0);
            closeButton.Bounds = new Rectangle(Width - size - 3, 3, size, size);
            base.OnLayout(levent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var palette = Theme.ColorPalette;
            var g = e.Graphics;
            using (var back = new SolidBrush(IsDocument ? palette.MainWindowActive.Background : palette.ToolWindowTabUnselected.Background))
                g.FillRectangle(back, ClientRectangle);

            var rectangles = GetTabRectangles();
            for (int i = 0; i < rectangles.Length; i++)
            {
                var content = Tabs[i].Content;
                bool selected = content == DockPane.ActiveContent;
                Color background, text;
                if (IsDocument)
                {
                    var tab = !selected ? palette.TabUnselected.Background : DockPane.IsActivated ? palette.TabSelectedActive.Background : palette.TabSelectedInactive.Background;
                    background = tab;
                    text = !selected ? palette.TabUnselected.Text : DockPane.IsActivated ? palette.TabSelectedActive.Text : palette.TabSelectedInactive.Text;
                }
                else
                {
                    background = !selected ? palette.ToolWindowTabUnselected.Background : DockPane.IsActivated ? palette.ToolWindowTabSelectedActive.Background : palette.ToolWindowTabSelectedInactive.Background;
                    text = !selected ? palette.ToolWindowTabUnselected.Text : DockPane.IsActivated ? palette.ToolWindowTabSelectedActive.Text : palette.ToolWindowTabSelectedInactive.Text;
                }
                using (var brush = new SolidBrush(background))
                    g.FillRectangle(brush, rectangles[i]);
                TextRenderer.DrawText(g, content.DockHandler.TabText, Font, rectangles[i], text,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            }

            // Documents sit on a line in the colour of the selected tab; tool windows have a
            // separator between the pane and the tabs.
            var line = IsDocument ? (DockPane.IsActivated ? palette.TabSelectedActive.Background : palette.TabSelectedInactive.Background) : palette.ToolWindowSeparator;
            using (var pen = new Pen(line, IsDocument ? 2 : 1))
            {
                int y = IsDocument ? Height - 1 : 0;
                g.DrawLine(pen, 0, y, Width, y);
            }
        }

        /// <summary>
        /// Tab rectangles in tab order: each as wide as its text, all scaled down alike when they
        /// would pass the right end (or the close button).
        /// </summary>
        private Rectangle[] GetTabRectangles()
        {
            var rectangles = new Rectangle[Tabs.Count];
            if (rectangles.Length == 0 || Height == 0)
                return rectangles;
            var widths = new int[rectangles.Length];
            int total = 0;
            for (int i = 0; i < widths.Length; i++)
            {
                widths[i] = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? "", Font).Width + 2 * TextPadding;
                total += widths[i];
            }
            int available = Width - (IsDocument ? Height + 2 : 0);
            double scale = total > available && total > 0 ? Math.Max(available, 0) / (double)total : 1;
            int x = 0;
            int top = IsDocument ? 0 : 1;
            int height = IsDocument ? Height - 2 : Height - 1;
            for (int i = 0; i < widths.Length; i++)
            {
                int width = (int)(widths[i] * scale);
                rectangles[i] = new Rectangle(x, top, width, height);
                x += width;
            }
            return rectangles;
        }
    }
}
